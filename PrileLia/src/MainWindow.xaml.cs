/*
 * Starts the local HTTP server on port 10826 and the message-queue listener before building the
 * window. It then keeps the process alive in the tray: a close request is cancelled and the window
 * is only hidden.
 */
using System.ComponentModel;
using System.Windows;
using Microsoft.Win32;

namespace PrileLia
{
    public partial class MainWindow
    {
        private const string CpmsRegistryKey = "MELREVIO_CPMS_SERVICE";
        /// <summary>
        /// Entries under this Run key in HKEY_LOCAL_MACHINE launch at logon; CpmsRegistryKey names
        /// this program's entry there.
        /// </summary>
        private const string RegistryPath = @"Software\Microsoft\Windows\CurrentVersion\Run";
        private readonly SimpleHttpServer _httpServer;

        public MainWindow()
        {
            _httpServer = new SimpleHttpServer(10826);
            _httpServer.Start();
            MqListener.GetInstance().Start();

            InitializeComponent();
            InitializeNotifyIcon();
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            e.Cancel = true;
            ShowInNotifyArea();
        }

        public void ShowInNotifyArea()
        {
            _notifyIcon1.Visible = true;
            Hide();
            ShowInTaskbar = false;
        }
    }
}
