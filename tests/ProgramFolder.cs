using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Windows.Forms;
using Driver_DownLoader;
using Xunit;

namespace Tests
{
    // The driver updater works in Application.StartupPath, which under Mono is the folder of the program that runs.
    // A test of it therefore runs again in a child process, `mono Tests.exe TestName`, from a new folder that holds
    // 驱动更新下载.exe, with http_proxy pointed at the stand-in file server as the README starts it.
    // A test that must see a crash runs there too: the test host lets a thread's unhandled exception pass.
    public static class ProgramFolder
    {
        private static bool _inChild;

        public static int Main(string[] args)
        {
            _inChild = true;
            try
            {
                var type = new[] {typeof(DriverUpdaterTests), typeof(HardwareComponentTests)}.First(t => t.GetMethod(args[0]) != null);
                type.GetMethod(args[0]).Invoke(Activator.CreateInstance(type, new object[] {null}), null);
                return 0;
            }
            catch (TargetInvocationException e)
            {
                Console.WriteLine(e.InnerException);
                return 1;
            }
        }

        public static void Run(Action<Form1> test, string testName, int proxyPort)
        {
            if (_inChild)
            {
                var ui = new Thread(() => typeof(Form1).Assembly.EntryPoint.Invoke(null, null)) {IsBackground = true};
                ui.SetApartmentState(ApartmentState.STA);
                ui.Start();
                var form = WaitFor(() => Application.OpenForms.Count == 1 ? Application.OpenForms[0] as Form1 : null);
                WaitFor(() => form.InvokeRequired ? form : null);
                // Form1_Load is done once the designer's sample row (six columns) gives way to the listing (seven).
                var list = (ListView) form.Controls["listView1"];
                WaitFor(() => form.Invoke((Func<object>) (() => list.Items[0].SubItems.Count == 7 ? list : null)));
                test(form);
                // The window closes before the process ends: Mono aborts a thread that still runs at exit, and Windows
                // Forms reports an abort that lands while a control paints, which fails the run.
                while (!ui.Join(100))
                {
                    try
                    {
                        form.BeginInvoke((Action) form.Close);
                    }
                    catch (InvalidOperationException)
                    {
                        // The window is gone already and its thread is ending.
                    }
                }

                return;
            }

            Run(testName, proxyPort);
        }

        public static void Run(Action test, [CallerMemberName] string testName = null)
        {
            if (_inChild)
            {
                test();
                return;
            }

            Run(testName, 0);
        }

        private static void Run(string testName, int proxyPort)
        {
            var dir = Path.Combine(Path.GetTempPath(), "driver-updater-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            try
            {
                foreach (var file in Directory.GetFiles(AppDomain.CurrentDomain.BaseDirectory))
                {
                    File.Copy(file, Path.Combine(dir, Path.GetFileName(file)));
                }

                var start = new ProcessStartInfo("mono", $"Tests.exe {testName}")
                {
                    WorkingDirectory = dir, UseShellExecute = false, RedirectStandardOutput = true
                };
                start.EnvironmentVariables["http_proxy"] = "http://127.0.0.1:" + proxyPort;
                start.EnvironmentVariables["MONO_IOMAP"] = "all";
                using (var child = Process.Start(start))
                {
                    var output = child.StandardOutput.ReadToEndAsync();
                    if (!child.WaitForExit(60000))
                    {
                        child.Kill();
                    }

                    child.WaitForExit();
                    Assert.True(child.ExitCode == 0, output.Result);
                }
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }

        public static T WaitFor<T>(Func<T> found) where T : class
        {
            for (var i = 0; i < 300; i++)
            {
                var value = found();
                if (value != null) return value;
                Thread.Sleep(100);
            }

            throw new TimeoutException();
        }

        // Answers the message box with this caption once the driver updater shows it.
        public static void Answer(Form1 form, string caption, DialogResult result)
        {
            var box = WaitFor(() => (Form) form.Invoke((Func<Form>) (() => Application.OpenForms.Cast<Form>()
                .FirstOrDefault(f => !(f is Form1) && f.Text == caption && f.IsHandleCreated))));
            box.Invoke((Action) (() => box.DialogResult = result));
        }
    }

    // The stand-in file server of stubs/fileserver, on a free port of this machine.
    public sealed class FileServer : IDisposable
    {
        private readonly Process _server;

        public FileServer()
        {
            var listener = new TcpListener(System.Net.IPAddress.Loopback, 0);
            listener.Start();
            Port = ((System.Net.IPEndPoint) listener.LocalEndpoint).Port;
            listener.Stop();
            var root = AppDomain.CurrentDomain.BaseDirectory;
            while (!Directory.Exists(Path.Combine(root, "stubs"))) root = Path.GetDirectoryName(root);
            _server = Process.Start(new ProcessStartInfo("python3",
                $"\"{Path.Combine(root, "stubs", "fileserver", "server.py")}\" {Port}") {UseShellExecute = false});
            ProgramFolder.WaitFor(() =>
            {
                try
                {
                    using (new TcpClient("127.0.0.1", Port)) return "";
                }
                catch (SocketException)
                {
                    return null;
                }
            });
        }

        public int Port { get; }

        public void Dispose()
        {
            _server.Kill();
        }
    }
}
