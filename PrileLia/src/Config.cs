/*
 * Offers two stores behind one section/name string interface. One is an INI file beside the
 * executable, accessed through the Windows profile-string API. The other is a registry tree under
 * HKEY_LOCAL_MACHINE, where each section is a subkey. Both are exposed as static instances, and in
 * both an absent value reads back as an empty string. Deleting a field in either store writes an
 * empty string rather than removing the entry.
 */
using System;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using Microsoft.Win32;

namespace PrileLia
{
    public abstract class Config
    {
        /// <summary>
        /// Both instances are built during static initialization; RegConfig's path is a const, so
        /// it is already available even though it is declared after this field.
        /// </summary>
        public static readonly Config IniConfig = new IniConfig(AssemblyDirectory + @"/conf.ini");
        public static readonly Config RegConfig = new RegConfig(ConfigRegistryPath);
        private const string ConfigRegistryPath = @"SOFTWARE\PrileLia";

        public static string AssemblyDirectory
        {
            get
            {
                // CodeBase is a file URI; taking its path and unescaping it turns, for example,
                // %20 back into a space before the directory part is extracted.
                UriBuilder uri = new UriBuilder(Assembly.GetExecutingAssembly().CodeBase);
                return Path.GetDirectoryName(Uri.UnescapeDataString(uri.Path));
            }
        }

        // 读取字段
        public abstract string ReadValue(string section, string name);

        // 写入字段
        public abstract void WriteValue(string section, string name, string strVal);

        // 删除指定字段
        public abstract void DeleteValue(string section, string name);
    }


    public class IniConfig : Config
    {
        private string _mFileName = "";

        public string FileName
        {
            get => _mFileName;
            set => _mFileName = value;
        }

        public IniConfig(string aFileName)
        {
            _mFileName = aFileName;
        }

        [DllImport("kernel32.dll", EntryPoint = "GetPrivateProfileInt")]
        private static extern int GetPrivateProfileInt(
            string lpAppName, // 段落
            string lpKeyName, // 键
            int nDefault, // 当读不到时的默认值
            string lpFileName // ini文件路径
        );

        [DllImport("kernel32.dll", EntryPoint = "GetPrivateProfileString")]
        private static extern int GetPrivateProfileString(
            string lpAppName, // 段落
            string lpKeyName, // 键
            string lpDefault, // 当读不到时的默认值
            StringBuilder lpReturnedString, // 读到时的返回值
            int nSize, // 缓冲区大小
            string lpFileName // ini文件路径
        );

        [DllImport("kernel32", EntryPoint = "WritePrivateProfileString")]
        private static extern int WritePrivateProfileString(
            string lpApplicationName, // 段落
            string lpKeyName, //键
            string lpString, // 要写入的值
            string lpFileName // ini文件路径
        );

        // 读取字段
        public override string ReadValue(string section, string name)
        {
            // A missing key or file yields the empty default; a value longer than the
            // 2048-character buffer comes back truncated by the API.
            var temp = new StringBuilder(2048);
            GetPrivateProfileString(section, name, "", temp, 2048, this._mFileName);
            return temp.ToString();
        }

        // 写入字段
        public override void WriteValue(string section, string name, string strVal)
        {
            WritePrivateProfileString(section, name, strVal, this._mFileName);
        }

        // 删除指定字段
        public override void DeleteValue(string section, string name)
        {
            WriteValue(section, name, "");
        }

        // 删除指定段落
        public void DeleteSection(string section)
        {
            // A null key name tells WritePrivateProfileString to delete the whole section together
            // with all its keys.
            WritePrivateProfileString(section, null, null, this._mFileName);
        }

        // 删除所有段落
        public void DeleteAllSection()
        {
            WritePrivateProfileString(null, null, null, this._mFileName);
        }
    }


    public class RegConfig : Config
    {
        private readonly string RootConfigRegistryPath;

        internal RegConfig(string registryPath)
        {
            RootConfigRegistryPath = registryPath;
        }

        // 读取字段
        public override string ReadValue(string section, string name)
        {
            var reg = Registry.LocalMachine;
            // CreateSubKey opens the section key and creates it if absent, so even a read can add
            // an empty subkey and needs write access to HKEY_LOCAL_MACHINE.
            var portsKey = reg.CreateSubKey(RootConfigRegistryPath + "\\" + section);
            if (portsKey == null)
            {
                return "";
            }

            var value = portsKey.GetValue(name);
            portsKey.Close();
            reg.Close();
            // A stored non-string value is returned through ToString, and a missing value becomes
            // an empty string.
            return value?.ToString() ?? "";
        }

        // 写入字段
        public override void WriteValue(string section, string name, string strVal)
        {
            var reg = Registry.LocalMachine;
            var portsKey = reg.CreateSubKey(RootConfigRegistryPath + "\\" + section);
            if (portsKey == null)
            {
                return;
            }

            // Values are stored as strings, so flags written as "1" or "0" read back exactly and
            // compare with string equality.
            portsKey.SetValue(name, strVal);
            portsKey.Close();
            reg.Close();
        }

        // 删除指定字段
        public override void DeleteValue(string section, string name)
        {
            WriteValue(section, name, "");
        }
    }
}
