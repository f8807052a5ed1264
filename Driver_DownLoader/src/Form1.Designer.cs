namespace Driver_DownLoader
{
    using System.ComponentModel;
    using System.Windows.Forms;

    partial class Form1
    {
        private IContainer components = null;
        private ListView listView1;
        private ColumnHeader 厂家;
        private ColumnHeader 序号;
        private ColumnHeader 型号;
        private ColumnHeader 当前版本;
        private ColumnHeader 最新版本;
        private ColumnHeader 状态;
        private RadioButton 门锁;
        private RadioButton 身份证阅读器;
        private RadioButton 会员卡阅读器;
        private RadioButton 公安对接;
        private RadioButton 客控对接;
        private Label 提示信息;
        private RadioButton 鹅暖石主程序;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            var listViewItem1 = new ListViewItem(new []
            {
                "1",
                "八百",
                "6850",
                "1.0",
                "1.0",
                "已经是最新版",
            }, -1);
            
            this.listView1 = new System.Windows.Forms.ListView();
            this.序号 = new System.Windows.Forms.ColumnHeader();
            this.厂家 = new System.Windows.Forms.ColumnHeader();
            this.型号 = new System.Windows.Forms.ColumnHeader();
            this.当前版本 = new System.Windows.Forms.ColumnHeader();
            this.最新版本 = new System.Windows.Forms.ColumnHeader();
            this.状态 = new System.Windows.Forms.ColumnHeader();
            this.门锁 = new System.Windows.Forms.RadioButton();
            this.身份证阅读器 = new System.Windows.Forms.RadioButton();
            this.公安对接 = new System.Windows.Forms.RadioButton();
            this.客控对接 = new System.Windows.Forms.RadioButton();
            this.会员卡阅读器 = new System.Windows.Forms.RadioButton();
            this.鹅暖石主程序 = new System.Windows.Forms.RadioButton();
            this.提示信息 = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // listView1
            // 
            this.listView1.Columns.AddRange(new ColumnHeader[]
            {
                this.序号,
                this.厂家,
                this.型号,
                this.当前版本,
                this.最新版本,
                this.状态
            });
            this.listView1.FullRowSelect = true;
            this.listView1.GridLines = true;
            this.listView1.HeaderStyle = ColumnHeaderStyle.Nonclickable;
            this.listView1.Items.AddRange(new ListViewItem[]{
                listViewItem1
            });
            this.listView1.Location = new System.Drawing.Point(14, 34);
            this.listView1.Name = "listView1";
            this.listView1.Size = new System.Drawing.Size(774, 392);
            this.listView1.TabIndex = 0;
            this.listView1.UseCompatibleStateImageBehavior = false;
            this.listView1.View = System.Windows.Forms.View.Details;
            this.listView1.DoubleClick += new System.EventHandler(this.listView1_DoubleClick);
            this.listView1.ColumnWidthChanging += new System.Windows.Forms.ColumnWidthChangingEventHandler(this.listView1_ColumnWidthChanging);
            // 
            // 序号
            // 
            this.序号.Text = "序号";
            this.序号.Width = 50;
            // 
            // 厂家
            // 
            this.厂家.Text = "厂家";
            this.厂家.Width = 170;
            // 
            // 型号
            // 
            this.型号.Text = "型号";
            this.型号.Width = 190;
            // 
            // 当前版本
            // 
            this.当前版本.Text = "当前版本";
            this.当前版本.Width = 90;
            // 
            // 最新版本
            // 
            this.最新版本.Text = "最新版本";
            this.最新版本.Width = 90;
            // 
            // 状态
            // 
            this.状态.Text = "状态";
            this.状态.Width = 140;
            // 
            // 门锁
            // 
            this.门锁.AutoSize = true;
            this.门锁.Location = new System.Drawing.Point(14, 12);
            this.门锁.Name = "门锁";
            this.门锁.Size = new System.Drawing.Size(47, 16);
            this.门锁.TabIndex = 5;
            this.门锁.TabStop = true;
            this.门锁.Text = "门锁";
            this.门锁.UseVisualStyleBackColor = true;
            this.门锁.Click += new System.EventHandler(this.RadioButtonClick);
            // 
            // 身份证阅读器
            // 
            this.身份证阅读器.AutoSize = true;
            this.身份证阅读器.Location = new System.Drawing.Point(67, 12);
            this.身份证阅读器.Name = "身份证阅读器";
            this.身份证阅读器.Size = new System.Drawing.Size(95, 16);
            this.身份证阅读器.TabIndex = 6;
            this.身份证阅读器.TabStop = true;
            this.身份证阅读器.Text = "身份证阅读器";
            this.身份证阅读器.UseVisualStyleBackColor = true;
            this.身份证阅读器.Click += new System.EventHandler(this.RadioButtonClick);
            // 
            // 公安对接
            // 
            this.公安对接.AutoSize = true;
            this.公安对接.Location = new System.Drawing.Point(346, 12);
            this.公安对接.Name = "公安对接";
            this.公安对接.Size = new System.Drawing.Size(71, 16);
            this.公安对接.TabIndex = 7;
            this.公安对接.TabStop = true;
            this.公安对接.Text = "公安对接";
            this.公安对接.UseVisualStyleBackColor = true;
            this.公安对接.Click += new System.EventHandler(this.RadioButtonClick);
            // 
            // 客控对接
            // 
            this.客控对接.AutoSize = true;
            this.客控对接.Location = new System.Drawing.Point(269, 12);
            this.客控对接.Name = "客控对接";
            this.客控对接.Size = new System.Drawing.Size(71, 16);
            this.客控对接.TabIndex = 7;
            this.客控对接.TabStop = true;
            this.客控对接.Text = "客控对接";
            this.客控对接.UseVisualStyleBackColor = true;
            this.客控对接.Click += new System.EventHandler(this.RadioButtonClick);
            // 
            // 会员卡阅读器
            // 
            this.会员卡阅读器.AutoSize = true;
            this.会员卡阅读器.Location = new System.Drawing.Point(168, 12);
            this.会员卡阅读器.Name = "会员卡阅读器";
            this.会员卡阅读器.Size = new System.Drawing.Size(95, 16);
            this.会员卡阅读器.TabIndex = 8;
            this.会员卡阅读器.TabStop = true;
            this.会员卡阅读器.Text = "会员卡阅读器";
            this.会员卡阅读器.UseVisualStyleBackColor = true;
            this.会员卡阅读器.Click += new System.EventHandler(this.RadioButtonClick);
            // 
            // 鹅暖石主程序
            // 
            this.鹅暖石主程序.AutoSize = true;
            this.鹅暖石主程序.Location = new System.Drawing.Point(423, 12);
            this.鹅暖石主程序.Name = "鹅暖石主程序";
            this.鹅暖石主程序.Size = new System.Drawing.Size(95, 16);
            this.鹅暖石主程序.TabIndex = 10;
            this.鹅暖石主程序.TabStop = true;
            this.鹅暖石主程序.Text = "鹅暖石主程序";
            this.鹅暖石主程序.UseVisualStyleBackColor = true;
            this.鹅暖石主程序.Click += new System.EventHandler(this.RadioButtonClick);
            // 
            // 提示信息
            // 
            this.提示信息.AutoSize = true;
            this.提示信息.Location = new System.Drawing.Point(12, 429);
            this.提示信息.Name = "提示信息";
            this.提示信息.Size = new System.Drawing.Size(197, 12);
            this.提示信息.TabIndex = 9;
            this.提示信息.Text = "提示：选中要下载的驱动，双击即可下载";
            // 
            // Form1
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(800, 450);
            this.Controls.Add(this.鹅暖石主程序);
            this.Controls.Add(this.提示信息);
            this.Controls.Add(this.会员卡阅读器);
            this.Controls.Add(this.公安对接);
            this.Controls.Add(this.身份证阅读器);
            this.Controls.Add(this.门锁);
            this.Controls.Add(this.客控对接);
            this.Controls.Add(this.listView1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.Name = "Form1";
            this.Text = "金天鹅硬件对接驱动更新程序";
            this.Load += new System.EventHandler(this.Form1_Load);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
    }
}
