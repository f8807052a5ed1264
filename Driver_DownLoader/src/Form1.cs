/*
 * Shows, for the product category picked by radio button, a driver list fetched as JSON from a
 * file server, and downloads and unpacks the driver the user double-clicks. Reload_Table builds
 * each row from the remote list and compares it with version marker files on disk. A double-click
 * may end the running MELREVIO-Tools process, clears the driver's local folder, stores the job in
 * curFile and starts an async download. wc_DownloadFileCompleted then extracts the zip into the
 * program directory, refreshes the table and offers to relaunch the tool. curFile is the shared
 * state between these steps, and the completion handler is only attached in Form1_Load.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Windows.Forms;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Driver_DownLoader
{
    public partial class Form1 : Form
    {
        /// <summary>
        /// Process name used both to find and end running instances and to build the relaunch path.
        /// </summary>
        private const string MelrevioLocker = "MELREVIO-Tools";
        /// <summary>
        /// Each product type string names the remote JSON list and the local subfolder that holds
        /// that type's drivers.
        /// </summary>
        private const string IdReader = "IDReader";
        private const string LockReader = "LockReader";
        private const string MemberReader = "MemberReader";
        private const string MainProgram = "MainProgram";
        private const string PoliceConnect = "PoliceConnect";
        private const string KeKongConnect = "KeKong";
        
        /// <summary>
        /// One client for all downloads, so IsBusy limits the form to a single download at a time.
        /// </summary>
        private readonly WebClient MyWebClient = new WebClient();
        private readonly string tempPath = Application.StartupPath + "\\logs\\";
        /// <summary>
        /// The pending download; it is set before StartDown and cleared as soon as the completion
        /// event arrives.
        /// </summary>
        private FileDown curFile;

        public Form1()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Expects curFile to be set; returns at once because the download runs in the background.
        /// </summary>
        private void StartDown()
        {
            if (!Directory.Exists(tempPath))
            {
                Directory.CreateDirectory(tempPath);
            }

            curFile.Status = FileDown.FileDownStatus.Doing;
            curFile.BeginTime = DateTime.Now;
            MyWebClient.DownloadFileAsync(new Uri(curFile.Url), tempPath + curFile.Id + ".tmp");
        }

        private void wc_DownloadFileCompleted(object sender, AsyncCompletedEventArgs e)
        {
            // Taking and clearing curFile first means a completion with no pending job returns
            // early.
            var fileDown = curFile;
            curFile = null;
            if (fileDown == null)
            {
                return;
            }

            if (e.Cancelled)
            {                
                return;
            }

            // Marking the job Error makes the Doing check below skip extraction.
            if (e.Error != null)
            {
                fileDown.Status = FileDown.FileDownStatus.Error;
                fileDown.ErrorCount++;
                fileDown.ErrorMsg = e.Error.Message;
                File.Delete(tempPath + fileDown.Id + ".tmp");
                MessageBox.Show("下载失败: " + fileDown.ErrorMsg, "下载失败");
            }

            if (fileDown.Status != FileDown.FileDownStatus.Doing)
            {
                return;
            }

            var zipFilePath = tempPath + fileDown.Id + ".tmp";
            var unZipPath = Application.StartupPath;

            // The zip is extracted into the program directory for every product type, not into the
            // product subfolder.
            Utils.ExtractZipToDirectory(zipFilePath, unZipPath, true);
            File.Delete(zipFilePath);
            fileDown.EndTime = DateTime.Now;
            fileDown.UseTime = DateTime.Now - fileDown.BeginTime;
            fileDown.Status = FileDown.FileDownStatus.Finish;
            Reload_Table();
            // Choosing Cancel keeps the new files but neither ends nor restarts the tool.
            if (MessageBox.Show("更新成功, 点击 确定 后将自动启动鹅暖石", "更新成功", MessageBoxButtons.OKCancel, MessageBoxIcon.Asterisk) != DialogResult.OK) return;
            Process.GetProcessesByName(MelrevioLocker).ToList().ForEach(process => process.Kill());
            Process.Start(Application.StartupPath + "/MELREVIO-Tools.exe");
            Thread.Sleep(100);
        }
        
        private void Reload_Table()
        {
            var productType = GetCurrentProductType();
            // The timestamp in the query string gives each request its own URL.
            var url = string.Format("http://file.example/cloudpms_driver/{0}.json?now={1}", productType,
                DateTime.UtcNow);

            using var http = new HttpClient();
            JArray jArray;
            try
            {
                // Waiting on .Result blocks the UI thread until the list arrives; the body's
                // top-level "data" must be a JSON array.
                jArray = JsonConvert.DeserializeObject<Hashtable>(http.GetStringAsync(url).Result)["data"] as JArray;
            }
            catch (Exception ex)
            {
                listView1.Items.Clear();
                MessageBox.Show("获取驱动列表失败: " + ex.GetBaseException().Message, "获取驱动列表失败");
                return;
            }
            // If "data" is not an array, the old rows stay.
            if (jArray == null) return;
            listView1.Items.Clear();
            foreach (var item in jArray)
            {
                var id = $"{item["id"]}";
                var driverProducer = $"{item["driverProducer"]}";
                var driverId = $"{item["driverId"]}";
                var version = $"{item["version"]}";
                var downLoadUrl = $"{item["downLoadUrl"]}";
                // Seven values fill six columns; the seventh, the download URL, stays hidden and
                // is read back as the last sub-item on double-click.
                listView1.Items.Add(new ListViewItem(new[] {id, driverProducer, driverId, GetCurrentVersion(productType, driverId), version, GetState(productType, driverId, version), downLoadUrl}));
            }
        }

        /// <summary>
        /// Checks run in this fixed order, and LockReader is returned when nothing is checked.
        /// </summary>
        private string GetCurrentProductType()
        {
            if (身份证阅读器.Checked) return IdReader;
            if (门锁.Checked) return LockReader;
            if (会员卡阅读器.Checked) return MemberReader;
            if (鹅暖石主程序.Checked) return MainProgram;
            if (公安对接.Checked) return PoliceConnect;
            if (客控对接.Checked) return KeKongConnect;
            return LockReader;
        }

        /// <summary>
        /// The version comes from the single file matching "*.*.txt", e.g. "1.2.txt" gives "1.2";
        /// no folder gives "", zero or several matches give the unknown text.
        /// </summary>
        private string GetCurrentVersion(string productType, string driverId)
        {
            string dir = Application.StartupPath;
            if (!鹅暖石主程序.Checked)
            {
                dir = Application.StartupPath + $"\\{productType}\\{driverId}";
            }
            
            if (!Directory.Exists(dir)) return "";
            
            var d = new DirectoryInfo(dir);
            var fileInfos = d.GetFiles("*.*.txt");
            if (fileInfos.Length != 1) return "未知版本号";
            var fileName = fileInfos[0].Name;
            return fileName.Substring(0, fileName.Length - ".txt".Length);
        }

        /// <summary>
        /// For version 1.1, a folder holding only "1.0.txt" gives the update state, and a missing
        /// folder gives not downloaded.
        /// </summary>
        private string GetState(string productType, string driverId, string version)
        {
            string dir = Application.StartupPath;
            if (!鹅暖石主程序.Checked)
            {
                dir = Application.StartupPath + $"\\{productType}\\{driverId}";
            }
            
            if (!Directory.Exists(dir)) return "未下载";
            
            if (!File.Exists(dir + $"\\{version}.txt")) return "有更新";

            return "已经是最新版";
        }

        private void Form1_Load(object sender, EventArgs e)
        {
            // PerformClick checks the lock radio and raises its Click, so the first table is
            // loaded before the handler is attached.
            门锁.PerformClick();
            MyWebClient.DownloadFileCompleted += wc_DownloadFileCompleted;
        }

        private void listView1_DoubleClick(object sender, EventArgs e)
        {
            var listView = (ListView) sender;
            if (listView.SelectedItems.Count <= 0) return;
            if (MyWebClient.IsBusy)
            {
                MessageBox.Show("当前正在下载其他文件");
                return;
            }

            // Any running instance is ended, after confirmation, before the driver's files are
            // replaced.
            var runningList = Process.GetProcessesByName(MelrevioLocker).ToList();
            if (runningList.Count > 0)
            {
                if (MessageBox.Show("检测到鹅暖石正在运行中, 直接更新驱动可能会失败\n点击 确定 后将自动退出鹅暖石\n点击 取消 后将取消更新","下载确认",MessageBoxButtons.OKCancel,MessageBoxIcon.Asterisk) == DialogResult.Cancel)
                {
                    return;
                }
                
                runningList.ForEach(p=> p.Kill());
                
                string appRootDir = Application.StartupPath;
                if (Directory.Exists(appRootDir))
                {
                    // Removes the marker files in the program directory, clearing ReadOnly first
                    // because File.Delete throws on read-only files; this happens before the
                    // download confirmation below.
                    foreach (var item in Directory.GetFileSystemEntries(appRootDir, "*.*.txt"))
                    {
                        if (File.Exists(item))
                        {
                            var fileInfo = new FileInfo(item);
                            if (fileInfo.Attributes.ToString().IndexOf("ReadOnly", StringComparison.Ordinal) != -1)
                                fileInfo.Attributes = FileAttributes.Normal;
                            File.Delete(item);
                        }
                    }
                }
            }
                
            var selectedItem = listView.SelectedItems[0];
            // Sub-item 2 is the model column (driverId), which names the driver folder and the
            // temp file.
            var id = selectedItem.SubItems[2].Text;
            if (MessageBox.Show("确定要下载 " + id + " 吗", "下载确认", MessageBoxButtons.OKCancel,MessageBoxIcon.Asterisk) == DialogResult.Cancel)
            {
                return;
            }

            var productType = GetCurrentProductType();
            // The main program has no per-driver folder to clear.
            if (!鹅暖石主程序.Checked)
            {
                //删除对应文件夹
                string dirPath = Application.StartupPath + $"\\{productType}\\{id}";
                try
                {
                    Utils.DeleteFolder(dirPath);
                }
                catch (Exception)
                {
                    MessageBox.Show("文件被占用，无法更新，请重启鹅暖石后再试");
                    return;
                }
            }
            curFile = new FileDown {Url = selectedItem.SubItems[selectedItem.SubItems.Count - 1].Text, Id = id};
            StartDown();
        }

        private void RadioButtonClick(object sender, EventArgs e)
        {
            Reload_Table();
        }

        private void listView1_ColumnWidthChanging(object sender, ColumnWidthChangingEventArgs e)
        {
            // Cancelling and restoring the old width keeps every column at its designer width.
            e.Cancel = true;
            e.NewWidth = this.listView1.Columns[e.ColumnIndex].Width;
        }
    }
}
