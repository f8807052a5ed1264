using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using Driver_DownLoader;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Driver updater form tests. They share one FileServer fixture and run in separate program
    /// folders.
    /// </summary>
    public class DriverUpdaterTests : IClassFixture<FileServer>
    {
        private readonly FileServer _server;

        public DriverUpdaterTests(FileServer server)
        {
            _server = server;
        }

        [Fact]
        public void ListsLockDriversOnStart() => Run(form =>
        {
            var rows = Rows(form);
            // Columns 2 to 5 hold driver id, installed version, server version and state. Column 3
            // is empty when nothing is installed.
            Assert.Equal(new[] {"1", "八百", "6850", "", "1.1", "未下载"}, rows[0].Take(6));
            Assert.Equal(new[] {"6850", "HY-5", "PR-9"}, rows.Select(r => r[2]));
        });

        [Fact]
        public void EachTypeListsItsOwnDrivers() => Run(form =>
        {
            var expected = new[]
            {
                ("身份证阅读器", "SS-628"), ("会员卡阅读器", "URF-R330"), ("鹅暖石主程序", "正式版"),
                ("公安对接", "GA-2019"), ("客控对接", "RCU-1"), ("门锁", "6850")
            };
            foreach (var (type, driverId) in expected)
            {
                Choose(form, type);
                Assert.Equal(driverId, Rows(form)[0][2]);
            }
        });

        [Fact]
        public void DownloadsAndUnpacksDriver() => Run(form =>
        {
            Open(form, 0);
            ProgramFolder.Answer(form, "更新成功", DialogResult.Cancel);
            Assert.Equal(new[] {"1.1", "1.1", "已经是最新版"}, Rows(form)[0].Skip(3).Take(3));
            Assert.True(File.Exists(Path.Combine(Application.StartupPath, "LockReader", "6850", "driver.ini")));
        });

        [Fact]
        public void StateColumnComparesInstalledVersion() => Run(form =>
        {
            Install("6850", "1.0");
            Install("HY-5", "2.0");
            // Two version files for one driver make its installed version unknown, and that still
            // counts as up to date.
            Install("PR-9", "1.2", "1.3");
            Choose(form, "门锁");
            var rows = Rows(form).Select(r => r[3] + " " + r[5]);
            Assert.Equal(new[] {"1.0 有更新", "2.0 已经是最新版", "未知版本号 已经是最新版"}, rows);
        });

        [Fact]
        public void UpdateReplacesOlderVersion() => Run(form =>
        {
            Install("6850", "1.0");
            Choose(form, "门锁");
            Open(form, 0);
            ProgramFolder.Answer(form, "更新成功", DialogResult.Cancel);
            Assert.Equal(new[] {"1.1", "1.1", "已经是最新版"}, Rows(form)[0].Skip(3).Take(3));
        });

        [Fact]
        public void FailedDownloadIsReportedAndUnpacksNothing() => Run(form =>
        {
            Open(form, 2);
            ProgramFolder.Answer(form, "下载失败", DialogResult.OK);
            Assert.False(Directory.Exists(Path.Combine(Application.StartupPath, "LockReader", "PR-9")));
            // The download is staged as logs/<id>.tmp, and a failed download must not leave it
            // behind.
            Assert.False(File.Exists(Path.Combine(Application.StartupPath, "logs", "PR-9.tmp")));
        });

        [Fact]
        public void SecondDownloadIsRefusedWhileFirstRuns() => Run(form =>
        {
            Install("HY-5", "2.0");
            // Used as the proxy, this listener accepts connections but never replies, so the first
            // download stays pending while the second is tried.
            var silent = new TcpListener(IPAddress.Loopback, 0);
            silent.Start();
            WebRequest.DefaultWebProxy = new WebProxy("http://127.0.0.1:" + ((IPEndPoint) silent.LocalEndpoint).Port);
            Open(form, 0);
            // The refusal box has an empty caption, not the download confirmation caption.
            Open(form, 1, "");
            Assert.True(File.Exists(Path.Combine(Application.StartupPath, "LockReader", "HY-5", "2.0.txt")));
            var current = typeof(Form1).GetField("curFile", BindingFlags.NonPublic | BindingFlags.Instance);
            // The pending download stays current, and the second one never replaces it.
            Assert.Equal("6850", ((FileDown) form.Invoke((Func<object>) (() => current.GetValue(form)))).Id);
        });

        [Fact]
        public void UnreachableServerIsReported() => Run(form =>
        {
            // Nothing is expected to listen on loopback port 9, so fetching the list fails.
            Environment.SetEnvironmentVariable("http_proxy", "http://127.0.0.1:9");
            form.BeginInvoke((Action) (() => ((RadioButton) form.Controls["身份证阅读器"]).PerformClick()));
            ProgramFolder.Answer(form, "获取驱动列表失败", DialogResult.OK);
            Assert.Empty(Rows(form));
        });

        private void Run(Action<Form1> test, [CallerMemberName] string name = null)
        {
            // Port 0 is passed when no fixture server exists.
            ProgramFolder.Run(test, name, _server?.Port ?? 0);
        }

        private static void Install(string driverId, params string[] versions)
        {
            var dir = Directory.CreateDirectory(Path.Combine(Application.StartupPath, "LockReader", driverId));
            // An installed version is marked by an empty "<version>.txt" file in the driver's
            // folder.
            foreach (var version in versions) File.WriteAllText(Path.Combine(dir.FullName, version + ".txt"), "");
        }

        private static string[][] Rows(Form1 form)
        {
            var list = (ListView) form.Controls["listView1"];
            // List items belong to the UI thread, so they are read through Invoke.
            return (string[][]) form.Invoke((Func<string[][]>) (() => list.Items.Cast<ListViewItem>()
                .Select(i => i.SubItems.Cast<ListViewItem.ListViewSubItem>().Select(s => s.Text).ToArray()).ToArray()));
        }

        private static void Choose(Form1 form, string type)
        {
            form.Invoke((Action) (() => ((RadioButton) form.Controls[type]).PerformClick()));
        }

        // A double-click on the row, and the box it shows answered.
        private static void Open(Form1 form, int row, string caption = "下载确认")
        {
            var list = (ListView) form.Controls["listView1"];
            var doubleClick = typeof(Control).GetMethod("OnDoubleClick", BindingFlags.NonPublic | BindingFlags.Instance);
            // BeginInvoke is used because the double-click opens a modal box, and Invoke would
            // block until it is answered.
            form.BeginInvoke((Action) (() =>
            {
                list.Items[row].Selected = true;
                doubleClick.Invoke(list, new object[] {EventArgs.Empty});
            }));
            ProgramFolder.Answer(form, caption, DialogResult.OK);
            // This empty Invoke returns only after the UI thread has finished the queued click.
            form.Invoke((Action) (() => { }));
        }
    }
}
