/*
 * Starts the tray service. When the process is not an administrator, it relaunches itself elevated
 * and exits. It then sends trace output to a named listener and keeps a single running instance.
 * An "uninstall" first argument kills every instance, this one included. Otherwise, if another
 * copy is found, the user either cancels or has the older copies killed, and a MainWindow is then
 * created and sent straight to the notification area.
 */
using LockerAdapter;
using System;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Security.Principal;
using System.Windows;

namespace PrileLia
{
    public partial class App : Application
    {
        private void CheckAdministrator()
        {
            var allow = new WindowsPrincipal(WindowsIdentity.GetCurrent()).IsInRole(WindowsBuiltInRole.Administrator);
            if (allow)
            {
                return;
            }

            // Not an administrator: ask the shell to start this same executable with the runas
            // verb, then exit this unelevated copy whether or not that launch worked, for example
            // when the prompt is declined and Process.Start throws.
            var exePath = Assembly.GetExecutingAssembly().CodeBase;
            var startInfo = new ProcessStartInfo(exePath)
            {
                UseShellExecute = true,
                Verb = "runas"
            };

            try
            {
                Process.Start(startInfo);
            }
            catch (Exception e)
            {
                Trace.WriteLine(e.Message);
            }

            Environment.Exit(0);
        }

        protected override void OnStartup(StartupEventArgs e)
        {
            CheckAdministrator();
            var args = e.Args;
            Trace.Listeners.Clear();
            Trace.Listeners.Add(new MyTraceListener("prilelia"));

            var current = Process.GetCurrentProcess();
            // Includes the current process, since it shares the executable's name, so a count
            // above one means another copy is already running.
            var processes = Process.GetProcessesByName(current.ProcessName).ToList();
            if (args.Length > 0 && args[0].Equals("uninstall"))
            {
                processes.ForEach(process =>
                {
                    if (process.Id != current.Id)
                    {
                        process.Kill();
                    }
                });
                current.Kill();
                return; // 直接退出
            }

            if (processes.Count > 1)
            {
                var r = MessageBox.Show("当前已经运行了一个服务组件了\n点 确定 退出旧的启动新的\n点 取消 取消启动", "",
                    MessageBoxButton.OKCancel, MessageBoxImage.Exclamation);
                if (r != MessageBoxResult.OK)
                {
                    Shutdown();
                    return;
                }

                processes.ForEach(process =>
                {
                    if (process.Id != current.Id)
                    {
                        process.Kill();
                    }
                });
            }

            var mainWindow = new MainWindow();
            mainWindow.ShowInNotifyArea();
        }
    }
}
