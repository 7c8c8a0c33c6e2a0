namespace PerformanceWindow
{
    partial class MainForm
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainForm));
            this.readDataTimer = new System.Windows.Forms.Timer(this.components);
            this.panel1 = new System.Windows.Forms.Panel();
            this.ListViewLevels = new BrightIdeasSoftware.ObjectListView();
            this.cLevel = ((BrightIdeasSoftware.OLVColumn)(new BrightIdeasSoftware.OLVColumn()));
            this.panel2 = new System.Windows.Forms.Panel();
            this.treeView = new BrightIdeasSoftware.TreeListView();
            this.cName = ((BrightIdeasSoftware.OLVColumn)(new BrightIdeasSoftware.OLVColumn()));
            this.cDesktop = ((BrightIdeasSoftware.OLVColumn)(new BrightIdeasSoftware.OLVColumn()));
            this.cWorkspace = ((BrightIdeasSoftware.OLVColumn)(new BrightIdeasSoftware.OLVColumn()));
            this.cCharting = ((BrightIdeasSoftware.OLVColumn)(new BrightIdeasSoftware.OLVColumn()));
            this.cPercent = ((BrightIdeasSoftware.OLVColumn)(new BrightIdeasSoftware.OLVColumn()));
            this.cLoad = ((BrightIdeasSoftware.OLVColumn)(new BrightIdeasSoftware.OLVColumn()));
            this.cAvgExecTime = ((BrightIdeasSoftware.OLVColumn)(new BrightIdeasSoftware.OLVColumn()));
            this.cMaxExecTime = ((BrightIdeasSoftware.OLVColumn)(new BrightIdeasSoftware.OLVColumn()));
            this.cTotalExecTime = ((BrightIdeasSoftware.OLVColumn)(new BrightIdeasSoftware.OLVColumn()));
            this.cAvgCalls = ((BrightIdeasSoftware.OLVColumn)(new BrightIdeasSoftware.OLVColumn()));
            this.cMaxCalls = ((BrightIdeasSoftware.OLVColumn)(new BrightIdeasSoftware.OLVColumn()));
            this.cTotalCalls = ((BrightIdeasSoftware.OLVColumn)(new BrightIdeasSoftware.OLVColumn()));
            this.contextMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.columnsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.preferencesToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.alwaysOnTopToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.expandAllToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.panel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.ListViewLevels)).BeginInit();
            this.panel2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.treeView)).BeginInit();
            this.contextMenu.SuspendLayout();
            this.SuspendLayout();
            // 
            // readDataTimer
            // 
            this.readDataTimer.Enabled = true;
            this.readDataTimer.Interval = 1000;
            this.readDataTimer.Tick += new System.EventHandler(this.readDataTimer_Tick);
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.ListViewLevels);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Left;
            this.panel1.Location = new System.Drawing.Point(0, 0);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(112, 419);
            this.panel1.TabIndex = 4;
            // 
            // ListViewLevels
            // 
            this.ListViewLevels.AllColumns.Add(this.cLevel);
            this.ListViewLevels.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.cLevel});
            this.ListViewLevels.Dock = System.Windows.Forms.DockStyle.Fill;
            this.ListViewLevels.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
            this.ListViewLevels.HideSelection = false;
            this.ListViewLevels.HighlightBackgroundColor = System.Drawing.SystemColors.Window;
            this.ListViewLevels.HighlightForegroundColor = System.Drawing.SystemColors.WindowText;
            this.ListViewLevels.Location = new System.Drawing.Point(0, 0);
            this.ListViewLevels.MultiSelect = false;
            this.ListViewLevels.Name = "ListViewLevels";
            this.ListViewLevels.OwnerDraw = true;
            this.ListViewLevels.OwnerDrawnHeader = true;
            this.ListViewLevels.Scrollable = false;
            this.ListViewLevels.ShowGroups = false;
            this.ListViewLevels.ShowSortIndicators = false;
            this.ListViewLevels.Size = new System.Drawing.Size(112, 419);
            this.ListViewLevels.SortGroupItemsByPrimaryColumn = false;
            this.ListViewLevels.TabIndex = 0;
            this.ListViewLevels.UseCompatibleStateImageBehavior = false;
            this.ListViewLevels.View = System.Windows.Forms.View.Details;
            this.ListViewLevels.SelectedIndexChanged += new System.EventHandler(this.ListViewLevels_SelectedIndexChanged);
            // 
            // cLevel
            // 
            this.cLevel.AspectName = "Level";
            this.cLevel.HeaderTextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this.cLevel.IsEditable = false;
            this.cLevel.MaximumWidth = 105;
            this.cLevel.MinimumWidth = 105;
            this.cLevel.Text = "            View";
            this.cLevel.Width = 105;
            this.cLevel.WordWrap = true;
            // 
            // panel2
            // 
            this.panel2.Controls.Add(this.treeView);
            this.panel2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel2.Location = new System.Drawing.Point(112, 0);
            this.panel2.Name = "panel2";
            this.panel2.Size = new System.Drawing.Size(750, 419);
            this.panel2.TabIndex = 4;
            // 
            // treeView
            // 
            this.treeView.AllColumns.Add(this.cName);
            this.treeView.AllColumns.Add(this.cDesktop);
            this.treeView.AllColumns.Add(this.cWorkspace);
            this.treeView.AllColumns.Add(this.cCharting);
            this.treeView.AllColumns.Add(this.cPercent);
            this.treeView.AllColumns.Add(this.cLoad);
            this.treeView.AllColumns.Add(this.cAvgExecTime);
            this.treeView.AllColumns.Add(this.cMaxExecTime);
            this.treeView.AllColumns.Add(this.cTotalExecTime);
            this.treeView.AllColumns.Add(this.cAvgCalls);
            this.treeView.AllColumns.Add(this.cMaxCalls);
            this.treeView.AllColumns.Add(this.cTotalCalls);
            this.treeView.AllowColumnReorder = true;
            this.treeView.AlternateRowBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(192)))), ((int)(((byte)(192)))), ((int)(((byte)(255)))));
            this.treeView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.cName,
            this.cDesktop,
            this.cWorkspace,
            this.cCharting,
            this.cPercent,
            this.cAvgExecTime,
            this.cMaxExecTime,
            this.cTotalExecTime,
            this.cAvgCalls,
            this.cMaxCalls,
            this.cTotalCalls});
            this.treeView.ContextMenuStrip = this.contextMenu;
            this.treeView.Dock = System.Windows.Forms.DockStyle.Fill;
            this.treeView.FullRowSelect = true;
            this.treeView.Location = new System.Drawing.Point(0, 0);
            this.treeView.Name = "treeView";
            this.treeView.OwnerDraw = true;
            this.treeView.OwnerDrawnHeader = true;
            this.treeView.SelectColumnsMenuStaysOpen = false;
            this.treeView.SelectColumnsOnRightClick = false;
            this.treeView.ShowGroups = false;
            this.treeView.Size = new System.Drawing.Size(750, 419);
            this.treeView.TabIndex = 4;
            this.treeView.UseCompatibleStateImageBehavior = false;
            this.treeView.View = System.Windows.Forms.View.Details;
            this.treeView.VirtualMode = true;
            this.treeView.CellToolTipShowing += new System.EventHandler<BrightIdeasSoftware.ToolTipShowingEventArgs>(this.treeView_CellToolTipShowing);
            this.treeView.FormatRow += new System.EventHandler<BrightIdeasSoftware.FormatRowEventArgs>(this.treeView_FormatRow);
            this.treeView.HeaderToolTipShowing += new System.EventHandler<BrightIdeasSoftware.ToolTipShowingEventArgs>(this.treeView_HeaderToolTipShowing);
            // 
            // cName
            // 
            this.cName.AspectName = "Name";
            this.cName.HeaderTextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this.cName.IsEditable = false;
            this.cName.Text = "Name";
            this.cName.Width = 120;
            // 
            // cDesktop
            // 
            this.cDesktop.AspectName = "Desktop";
            this.cDesktop.HeaderTextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this.cDesktop.IsEditable = false;
            this.cDesktop.Text = "Desktop";
            this.cDesktop.Width = 100;
            // 
            // cWorkspace
            // 
            this.cWorkspace.AspectName = "Workspace";
            this.cWorkspace.HeaderTextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this.cWorkspace.IsEditable = false;
            this.cWorkspace.Text = "Workspace";
            this.cWorkspace.Width = 100;
            // 
            // cCharting
            // 
            this.cCharting.AspectName = "App";
            this.cCharting.HeaderTextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this.cCharting.IsEditable = false;
            this.cCharting.Text = "Chart";
            this.cCharting.Width = 100;
            // 
            // cPercent
            // 
            this.cPercent.AspectName = "Percent";
            this.cPercent.AspectToStringFormat = "{0:P}";
            this.cPercent.HeaderTextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this.cPercent.IsEditable = false;
            this.cPercent.Text = "Calc Distribution";
            this.cPercent.Width = 100;
            // 
            // cLoad
            // 
            this.cLoad.AspectName = "Load";
            this.cLoad.AspectToStringFormat = "{0:P}";
            this.cLoad.DisplayIndex = 5;
            this.cLoad.HeaderTextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this.cLoad.IsEditable = false;
            this.cLoad.IsVisible = false;
            this.cLoad.Text = "Load";
            // 
            // cAvgExecTime
            // 
            this.cAvgExecTime.AspectName = "AvgExecTime";
            this.cAvgExecTime.HeaderTextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this.cAvgExecTime.IsEditable = false;
            this.cAvgExecTime.Text = "Avg Exec Time (microsec)";
            this.cAvgExecTime.Width = 100;
            // 
            // cMaxExecTime
            // 
            this.cMaxExecTime.AspectName = "MaxExecTime";
            this.cMaxExecTime.HeaderTextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this.cMaxExecTime.IsEditable = false;
            this.cMaxExecTime.Text = "Max Exec Time (microsec)";
            this.cMaxExecTime.Width = 100;
            // 
            // cTotalExecTime
            // 
            this.cTotalExecTime.AspectName = "TotalExecTime";
            this.cTotalExecTime.HeaderTextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this.cTotalExecTime.IsEditable = false;
            this.cTotalExecTime.Text = "Total Exec Time";
            this.cTotalExecTime.Width = 100;
            // 
            // cAvgCalls
            // 
            this.cAvgCalls.AspectName = "AvgCalls";
            this.cAvgCalls.HeaderTextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this.cAvgCalls.IsEditable = false;
            this.cAvgCalls.Text = "Avg Calls (per sec)";
            this.cAvgCalls.Width = 70;
            // 
            // cMaxCalls
            // 
            this.cMaxCalls.AspectName = "MaxCalls";
            this.cMaxCalls.HeaderTextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this.cMaxCalls.IsEditable = false;
            this.cMaxCalls.Text = "Max Calls (per sec)";
            this.cMaxCalls.Width = 70;
            // 
            // cTotalCalls
            // 
            this.cTotalCalls.AspectName = "TotalCalls";
            this.cTotalCalls.HeaderTextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this.cTotalCalls.IsEditable = false;
            this.cTotalCalls.Text = "Total Calls";
            this.cTotalCalls.Width = 70;
            // 
            // contextMenu
            // 
            this.contextMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.columnsToolStripMenuItem,
            this.preferencesToolStripMenuItem,
            this.expandAllToolStripMenuItem});
            this.contextMenu.Name = "contextMenu";
            this.contextMenu.Size = new System.Drawing.Size(153, 92);
            // 
            // columnsToolStripMenuItem
            // 
            this.columnsToolStripMenuItem.Name = "columnsToolStripMenuItem";
            this.columnsToolStripMenuItem.Size = new System.Drawing.Size(152, 22);
            this.columnsToolStripMenuItem.Text = "Columns";
            // 
            // preferencesToolStripMenuItem
            // 
            this.preferencesToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.alwaysOnTopToolStripMenuItem});
            this.preferencesToolStripMenuItem.Name = "preferencesToolStripMenuItem";
            this.preferencesToolStripMenuItem.Size = new System.Drawing.Size(152, 22);
            this.preferencesToolStripMenuItem.Text = "Preferences";
            // 
            // alwaysOnTopToolStripMenuItem
            // 
            this.alwaysOnTopToolStripMenuItem.Checked = true;
            this.alwaysOnTopToolStripMenuItem.CheckOnClick = true;
            this.alwaysOnTopToolStripMenuItem.CheckState = System.Windows.Forms.CheckState.Checked;
            this.alwaysOnTopToolStripMenuItem.Name = "alwaysOnTopToolStripMenuItem";
            this.alwaysOnTopToolStripMenuItem.Size = new System.Drawing.Size(149, 22);
            this.alwaysOnTopToolStripMenuItem.Text = "Always on top";
            this.alwaysOnTopToolStripMenuItem.CheckedChanged += new System.EventHandler(this.alwaysOnTopToolStripMenuItem_CheckedChanged);
            // 
            // expandAllToolStripMenuItem
            // 
            this.expandAllToolStripMenuItem.Name = "expandAllToolStripMenuItem";
            this.expandAllToolStripMenuItem.Size = new System.Drawing.Size(152, 22);
            this.expandAllToolStripMenuItem.Tag = "1";
            this.expandAllToolStripMenuItem.Text = "Expand all";
            this.expandAllToolStripMenuItem.Click += new System.EventHandler(this.expandAllToolStripMenuItem_Click);
            // 
            // MainForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(862, 419);
            this.Controls.Add(this.panel2);
            this.Controls.Add(this.panel1);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.KeyPreview = true;
            this.Name = "MainForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Text = "QuadaRo EasyLanguage Utilization Monitor";
            this.TopMost = true;
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.MainForm_FormClosing);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.MainForm_KeyDown);
            this.panel1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.ListViewLevels)).EndInit();
            this.panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.treeView)).EndInit();
            this.contextMenu.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion

        private System.Windows.Forms.Timer readDataTimer;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Panel panel2;
        private BrightIdeasSoftware.TreeListView treeView;
        private BrightIdeasSoftware.OLVColumn cName;
        private BrightIdeasSoftware.OLVColumn cAvgExecTime;
        private BrightIdeasSoftware.OLVColumn cMaxExecTime;
        private BrightIdeasSoftware.OLVColumn cTotalExecTime;
        private BrightIdeasSoftware.OLVColumn cAvgCalls;
        private BrightIdeasSoftware.OLVColumn cMaxCalls;
        private BrightIdeasSoftware.OLVColumn cTotalCalls;
        private BrightIdeasSoftware.OLVColumn cWorkspace;
        private BrightIdeasSoftware.OLVColumn cCharting;
        private BrightIdeasSoftware.OLVColumn cLoad;
        private BrightIdeasSoftware.OLVColumn cDesktop;
        private BrightIdeasSoftware.OLVColumn cPercent;
        private System.Windows.Forms.ContextMenuStrip contextMenu;
        private System.Windows.Forms.ToolStripMenuItem columnsToolStripMenuItem;
        private BrightIdeasSoftware.ObjectListView ListViewLevels;
        private BrightIdeasSoftware.OLVColumn cLevel;
        private System.Windows.Forms.ToolStripMenuItem preferencesToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem alwaysOnTopToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem expandAllToolStripMenuItem;
    }
}
