using System.IO;
using System.IO.Compression;

namespace Driver_DownLoader
{
    public static class Utils
    {
        // 解压到指定目录, 保留压缩包内的目录结构
        public static void ExtractZipToDirectory(string zipPath, string dir, bool overwrite)
        {
            using (var archive = ZipFile.OpenRead(zipPath))
            {
                foreach (var entry in archive.Entries)
                {
                    var path = Path.Combine(dir, entry.FullName);
                    // An entry with an empty Name is a directory entry. It only creates the
                    // folder.
                    if (entry.Name.Length == 0)
                    {
                        Directory.CreateDirectory(path);
                        continue;
                    }

                    // Parent folders are created first because ExtractToFile does not create them.
                    Directory.CreateDirectory(Path.GetDirectoryName(path));
                    entry.ExtractToFile(path, overwrite);
                }
            }
        }

        // 删除文件夹及其内容, 文件被占用时抛出异常
        public static void DeleteFolder(string path)
        {
            if (Directory.Exists(path))
            {
                Directory.Delete(path, true);
            }
        }
    }
}
