using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Windows;
using Microsoft.Win32;

namespace PrileLia
{
    public partial class MainWindow
    {
        private System.Windows.Forms.NotifyIcon _notifyIcon1;
        private System.Windows.Forms.ToolStripMenuItem _ota对接ToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem _更新驱动ToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem _公安对接ToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem _开机自启ToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem _客控对接ToolStripMenuItem;
        private System.Windows.Forms.ContextMenuStrip _通知栏右键菜单;
        private System.Windows.Forms.ToolStripMenuItem _退出ToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem _显示ToolStripMenuItem;
        
        public void InitializeNotifyIcon()
        {
            _notifyIcon1 = new System.Windows.Forms.NotifyIcon();
            _通知栏右键菜单 = new System.Windows.Forms.ContextMenuStrip();
            _显示ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            _开机自启ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            _更新驱动ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            _退出ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            _公安对接ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            _客控对接ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            _ota对接ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();

            _notifyIcon1.ContextMenuStrip = _通知栏右键菜单;
            _notifyIcon1.Icon = PrileLia.Properties.Resources.melrevio_icon;
            _notifyIcon1.Text = "鹅暖石（硬件对接组件）";
            _notifyIcon1.Visible = true;
            _notifyIcon1.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.notifyIcon1_MouseDoubleClick);
            // 通知栏右键菜单
            _通知栏右键菜单.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
                _显示ToolStripMenuItem,
                _开机自启ToolStripMenuItem,
                _公安对接ToolStripMenuItem,
                _客控对接ToolStripMenuItem,
                _ota对接ToolStripMenuItem,
                _更新驱动ToolStripMenuItem,
                _退出ToolStripMenuItem});
            _通知栏右键菜单.Name = "通知栏右键菜单";
            _通知栏右键菜单.Opening += new System.ComponentModel.CancelEventHandler(this.通知栏右键菜单_Opening);
            // 显示ToolStripMenuItem
            _显示ToolStripMenuItem.Name = "显示ToolStripMenuItem";
            _显示ToolStripMenuItem.Text = "显示";
            _显示ToolStripMenuItem.Click += new EventHandler(this.显示ToolStripMenuItem_Click);
            // 开机自启ToolStripMenuItem
            _开机自启ToolStripMenuItem.Image = PrileLia.Properties.Resources.ss16;
            _开机自启ToolStripMenuItem.Name = "开机自启ToolStripMenuItem";
            _开机自启ToolStripMenuItem.Text = "开机自启";
            _开机自启ToolStripMenuItem.Click += new EventHandler(this.开机自启ToolStripMenuItem_Click);
            // 更新驱动ToolStripMenuItem
            _更新驱动ToolStripMenuItem.Name = "更新驱动ToolStripMenuItem";
            _更新驱动ToolStripMenuItem.Text = "更新驱动";
            _更新驱动ToolStripMenuItem.Click += new System.EventHandler(this.更新驱动ToolStripMenuItem_Click);
            // 退出ToolStripMenuItem
            _退出ToolStripMenuItem.Name = "退出ToolStripMenuItem";
            _退出ToolStripMenuItem.Text = "退出";
            _退出ToolStripMenuItem.Click += new EventHandler(this.退出ToolStripMenuItem_Click);
            // 公安对接ToolStripMenuItem
            _公安对接ToolStripMenuItem.Name = "公安对接ToolStripMenuItem";
            _公安对接ToolStripMenuItem.Text = "公安对接";
            _公安对接ToolStripMenuItem.Click += new EventHandler(this.公安对接ToolStripMenuItem_Click);
            // OTA对接ToolStripMenuItem
            _ota对接ToolStripMenuItem.Name = "OTA对接ToolStripMenuItem";
            _ota对接ToolStripMenuItem.Text = "OTA对接";
            _ota对接ToolStripMenuItem.Click += new EventHandler(this.OTA对接ToolStripMenuItem_Click);
            // 客控对接ToolStripMenuItem
            _客控对接ToolStripMenuItem.Name = "客控对接ToolStripMenuItem";
            _客控对接ToolStripMenuItem.Text = "客控对接";
            _客控对接ToolStripMenuItem.Click += new EventHandler(this.客控对接ToolStripMenuItem_Click);            
            
            // 显示通知
            _notifyIcon1.Visible = true;
        }

        private void OTA对接ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (!Validate.CheckBasicMessage())
            {
                return;
            }

            if (!Validate.GetOtaEnable())
            {
                Validate.SetOtaEnable(true);
                return;
            }

            var r = System.Windows.MessageBox.Show("已经开启 OTA 对接, 确定要关闭吗？", "示例软件", MessageBoxButton.OKCancel,
                MessageBoxImage.Exclamation);
            if (r == MessageBoxResult.OK)
            {
                Validate.SetOtaEnable(false);
            }
        }

        private void 客控对接ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (!Validate.CheckBasicMessage())
            {
                return;
            }

            if (!Validate.GetKeKongEnable())
            {
                Validate.SetKeKongEnable(true);
                return;
            }

            var r = System.Windows.MessageBox.Show("已经开启 客控 对接, 确定要关闭吗？", "示例软件", MessageBoxButton.OKCancel,
                MessageBoxImage.Exclamation);
            if (r == MessageBoxResult.OK)
            {
                Validate.SetKeKongEnable(false);
            }
        }

        private void 公安对接ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (!Validate.CheckBasicMessage())
            {
                return;
            }

            if (!Validate.GetPoliceEnable())
            {
                Validate.SetPoliceEnable(true);
                return;
            }

            var r = System.Windows.MessageBox.Show("已经开启 公安 对接, 确定要关闭吗？", "示例软件", MessageBoxButton.OKCancel,
                MessageBoxImage.Exclamation);
            if (r == MessageBoxResult.OK)
            {
                Validate.SetPoliceEnable(false);
            }
        }

        private void notifyIcon1_MouseDoubleClick(object sender, EventArgs e)
        {
            ReShowWindow();
        }

        private void 显示ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            ReShowWindow();
        }

        private void ReShowWindow()
        {
            Show();
            WindowState = WindowState.Normal;
            ShowInTaskbar = true;
            _notifyIcon1.Visible = true;
            Activate();
        }

        private void 退出ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            var r = System.Windows.MessageBox.Show("退出程序后将无法进行 制房卡、读房卡、读身份证 等操作, 确认退出吗？", "退出",
                MessageBoxButton.OKCancel, MessageBoxImage.Exclamation);
            if (r != MessageBoxResult.OK)
            {
                return;
            }

            var current = Process.GetCurrentProcess();
            Process.GetProcessesByName(current.ProcessName).ToList().ForEach(process =>
            {
                if (process.Id != current.Id)
                {
                    process.Kill();
                }
            });
            _notifyIcon1.Dispose();
            Thread.Sleep(100);
            current.Kill();
        }

        private void 更新驱动ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Process.Start(AppDomain.CurrentDomain.BaseDirectory + "驱动更新下载.exe");
        }

        private void 开机自启ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            var reg = Registry.LocalMachine;
            var runKey = reg.CreateSubKey(RegistryPath);
            if (runKey?.GetValue(CpmsRegistryKey) != null)
            {
                var result =
                    System.Windows.MessageBox.Show(
                        "关闭开机自启后，每次开机都要手动开启程序程序后才能进行 制房卡、读房卡、读身份证 等操作, 强烈建议打开开机自启, 确认要关闭开机自启吗？",
                        "关闭开机自启",
                        MessageBoxButton.OKCancel, MessageBoxImage.Exclamation);
                if (result == MessageBoxResult.OK)
                {
                    runKey?.DeleteValue(CpmsRegistryKey);
                }
            }
            else
            {
                var exePath = Process.GetCurrentProcess().MainModule.FileName;
                runKey?.SetValue(CpmsRegistryKey, exePath);
            }

            runKey?.Close();
            reg.Close();
        }

        private void 通知栏右键菜单_Opening(object sender, EventArgs e)
        {
            var reg = Registry.LocalMachine;
            using var runKey = reg.OpenSubKey(RegistryPath);
            _开机自启ToolStripMenuItem.Image = runKey?.GetValue(CpmsRegistryKey) != null
                ? PrileLia.Properties.Resources.ss16
                : null;
            reg.Close();

            _ota对接ToolStripMenuItem.Image = Validate.GetOtaEnable() ? PrileLia.Properties.Resources.ss16 : null;
            _公安对接ToolStripMenuItem.Image = Validate.GetPoliceEnable() ? PrileLia.Properties.Resources.ss16 : null;
            _客控对接ToolStripMenuItem.Image = Validate.GetKeKongEnable() ? PrileLia.Properties.Resources.ss16 : null;
        }

        protected override void OnClosed(EventArgs e)
        {
            _notifyIcon1.Visible = false;
            base.OnClosed(e);
        }
    }
}
