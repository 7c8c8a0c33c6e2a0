namespace TalsaNia
{
    partial class MainForm
    {
        private System.ComponentModel.IContainer components = null;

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
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainForm));
            this.contextMenuShowNotifications = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.showNotificationsDialogToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.contextMenuStripTray = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.launchLogWindowToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.launchDashboardToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.exitToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.notifyIconTray = new System.Windows.Forms.NotifyIcon(this.components);
            this.contextMenuShowNotifications.SuspendLayout();
            this.contextMenuStripTray.SuspendLayout();
            this.SuspendLayout();
            // 
            // contextMenuShowNotifications
            // 
            this.contextMenuShowNotifications.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.showNotificationsDialogToolStripMenuItem});
            this.contextMenuShowNotifications.Name = "contextMenuShowNotifications";
            this.contextMenuShowNotifications.Size = new System.Drawing.Size(212, 26);
            // 
            // showNotificationsDialogToolStripMenuItem
            // 
            this.showNotificationsDialogToolStripMenuItem.Name = "showNotificationsDialogToolStripMenuItem";
            this.showNotificationsDialogToolStripMenuItem.Size = new System.Drawing.Size(211, 22);
            this.showNotificationsDialogToolStripMenuItem.Text = "Show Notifications Dialog";
            // 
            // contextMenuStripTray
            // 
            this.contextMenuStripTray.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.launchLogWindowToolStripMenuItem,
            this.launchDashboardToolStripMenuItem,
            this.exitToolStripMenuItem});
            this.contextMenuStripTray.Name = "contextMenuStripTray";
            this.contextMenuStripTray.Size = new System.Drawing.Size(184, 70);
            // 
            // launchLogWindowToolStripMenuItem
            // 
            this.launchLogWindowToolStripMenuItem.Name = "launchLogWindowToolStripMenuItem";
            this.launchLogWindowToolStripMenuItem.Size = new System.Drawing.Size(183, 22);
            this.launchLogWindowToolStripMenuItem.Text = "Launch Log Window";
            this.launchLogWindowToolStripMenuItem.Visible = false;
            this.launchLogWindowToolStripMenuItem.Click += new System.EventHandler(this.launchLogWindowToolStripMenuItem_Click);
            // 
            // launchDashboardToolStripMenuItem
            // 
            this.launchDashboardToolStripMenuItem.Name = "launchDashboardToolStripMenuItem";
            this.launchDashboardToolStripMenuItem.Size = new System.Drawing.Size(183, 22);
            this.launchDashboardToolStripMenuItem.Text = "Launch Dashboard";
            this.launchDashboardToolStripMenuItem.Click += new System.EventHandler(this.launchDashboardToolStripMenuItem_Click);
            // 
            // exitToolStripMenuItem
            // 
            this.exitToolStripMenuItem.Name = "exitToolStripMenuItem";
            this.exitToolStripMenuItem.Size = new System.Drawing.Size(183, 22);
            this.exitToolStripMenuItem.Text = "Exit";
            this.exitToolStripMenuItem.Click += new System.EventHandler(this.exitToolStripMenuItem_Click);
            // 
            // notifyIconTray
            // 
            this.notifyIconTray.ContextMenuStrip = this.contextMenuStripTray;
            this.notifyIconTray.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.notifyIconTray.Text = "Strategy Network Services";
            this.notifyIconTray.Visible = true;
            this.notifyIconTray.BalloonTipClicked += new System.EventHandler(this.notifyIconTray_BalloonTipClicked);
            this.notifyIconTray.DoubleClick += new System.EventHandler(this.notifyIconTray_DoubleClick);
            // 
            // MainForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(0, 0);
            this.ContextMenuStrip = this.contextMenuShowNotifications;
            this.ControlBox = false;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "MainForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Text = "Strategy Network Services";
            this.WindowState = System.Windows.Forms.FormWindowState.Minimized;
            this.Load += new System.EventHandler(this.MainForm_Load);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.MainForm_FormClosing);
            this.contextMenuShowNotifications.ResumeLayout(false);
            this.contextMenuStripTray.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        private System.Windows.Forms.ContextMenuStrip contextMenuShowNotifications;
        private System.Windows.Forms.ToolStripMenuItem showNotificationsDialogToolStripMenuItem;
        private System.Windows.Forms.ContextMenuStrip contextMenuStripTray;
        private System.Windows.Forms.ToolStripMenuItem launchDashboardToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem launchLogWindowToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem exitToolStripMenuItem;
        private System.Windows.Forms.NotifyIcon notifyIconTray;
    }
}
