using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using BrightIdeasSoftware;

namespace PerformanceWindow
{
    public partial class MainForm : Form
    {
        private const uint ID_HELP = 151055; // Help key id.

        private PerformanceData _data;
        private ViewLevel _viewLevel;   // Left-hand view. Defines the scope of the data to see on the right-hand view.
        private bool _viewLevelChanged; // Whether or not the left-hand view has changed (in which case the columns need to be updated).

        /// <summary>
        /// P/Invoke binds on first call. A missing or unloadable DLL therefore throws only when F1
        /// is pressed, not when the form loads.
        /// </summary>
        [DllImport("PerformanceMonitor.dll", EntryPoint = "ClientDisplayHelpURL")]
        private static extern void ClientDisplayHelpURL(UInt32 nMapid, int nCmd); 

        public MainForm()
        {
            InitializeComponent();
            InitializeLevels();
            InitializeTreeList();
            InitializeTreeListStripMenu();

            UpdateTreeListColumns();
        }

        #region Initialization

        private void InitializeLevels()
        {
            List<DisplayLevel> levels = new List<DisplayLevel>();
            
            // Most detailed view by default.
            _viewLevel = ViewLevel.Desktop;

            DisplayLevel desktopLevel = new DisplayLevel(ViewLevel.Desktop);
            levels.Add(desktopLevel);
            
            DisplayLevel workspaceLevel = new DisplayLevel(ViewLevel.Workspace);
            levels.Add(workspaceLevel);
            
            DisplayLevel chartingLevel = new DisplayLevel(ViewLevel.Charting);
            levels.Add(chartingLevel);
            
            DisplayLevel analysisTechniqueLevel = new DisplayLevel(ViewLevel.AnalysisTechnique);
            levels.Add(analysisTechniqueLevel);

            ListViewLevels.SetObjects(levels);
            // The list index is cast straight to and from ViewLevel, here and in
            // ListViewLevels_SelectedIndexChanged. The order of the levels list must therefore
            // match the numeric order of ViewLevel.
            ListViewLevels.SelectedIndex = (int)_viewLevel;
            // Forces the first UpdateTreeListColumns call in the constructor to lay out the
            // columns for the default level.
            _viewLevelChanged = true;

            ListViewLevels.HighlightForegroundColor = Color.White;
            ListViewLevels.HighlightBackgroundColor = Color.FromArgb(0, 0, 128);
            ListViewLevels.UnfocusedHighlightForegroundColor = Color.White;
            ListViewLevels.UnfocusedHighlightBackgroundColor = Color.FromArgb(0, 0, 128);
            ListViewLevels.FullRowSelect = true;
        }

        /// <summary>
        /// Assigns a delegate to nodes of the tree list view (CanExpandGetter + ChildrenGetter), and styles the various cell.
        /// NOTE: In the code, the word "Children" is used in the context of donwloaded performance items.
        ///       However, in the UI, the word "Children" refers to the branches of the treeview.
        /// </summary>
        public void InitializeTreeList()
        {
            treeView.CanExpandGetter = delegate(object x)
            {
                // Analysis technique items are leaves; only these three types can expand.
                return (x is DesktopPerformanceItem || x is WorkspacePerformanceItem || x is AppPerformanceItem);
            };

            treeView.ChildrenGetter = delegate(object x)
            {
                if (x != null)
                {
                    if (x is DesktopPerformanceItem)
                    {
                        DesktopPerformanceItem model = (DesktopPerformanceItem)x;
                        return model.Workspaces;
                    }
                    else if (x is WorkspacePerformanceItem)
                    {
                        WorkspacePerformanceItem model = (WorkspacePerformanceItem)x;
                        return model.Apps;
                    }
                    else if (x is AppPerformanceItem)
                    {
                        AppPerformanceItem model = (AppPerformanceItem)x;
                        return model.Ats;
                    }
                }
                // Anything other than the three parent types has no children.
                return null;
            };

            // Time values are expressed in microseconds; a tick is 10e-7 s.
            cTotalExecTime.AspectToStringConverter = delegate(object x)
            {
                long microSec = (long)x;
                // One tick is 100 ns, so one microsecond is 10 ticks. For example, 3,723,004,000
                // becomes 37,230,040,000 ticks, which is 1 h 2 min 3 s 4 ms and shows as
                // "1:2:3:4". The parts are not zero-padded.
                TimeSpan timeSpan = new TimeSpan(microSec * 10); // Microseconds to ticks.
                return String.Format("{0}:{1}:{2}:{3}", timeSpan.Hours, timeSpan.Minutes, timeSpan.Seconds, timeSpan.Milliseconds);
            };

            cPercent.ToolTipText = "Percentage of the total EasyLanguage resources currently being used to\ncarry-out real-time calculations.";
            cAvgExecTime.ToolTipText = "Average time (in microseconds) that Chart Analysis has spent executing\ncalls to EasyLanguage, over the last 10 seconds.";
            cMaxExecTime.ToolTipText = "Longest time (in microseconds) that Chart Analysis spent executing calls\nto EasyLanguage, since the analysis technique has been running.";
            cTotalExecTime.ToolTipText = "Total time spent by Chart Analysis executing calls to EasyLanguage, since\nthe analysis technique has been running (HH:MM:SS:mm).";
            cAvgCalls.ToolTipText = "Average number of times per second that EasyLanguage is being called by\nChart Analysis, over the last 10 seconds.";
            cMaxCalls.ToolTipText = "Maximum number of calls to EasyLanguage that Chart Analysis has made\nin one second, since the analysis technique has been running.";
            cTotalCalls.ToolTipText = "Total number of calls to EasyLanguage that Chart Analysis has made since\nthe analysis technique has been running.";

            treeView.HighlightForegroundColor = Color.White;
            treeView.HighlightBackgroundColor = Color.FromArgb(0, 0, 128);
        }

        private void treeView_HeaderToolTipShowing(object sender, ToolTipShowingEventArgs e)
        {
            // Needed to make the tooltips stay for a while.
            e.AutoPopDelay = 30000; // 30 seconds.
        }

        #endregion

        /// <summary>
        /// Sets where to get the Performance Data from.
        /// </summary>
        public void SetPerformanceData(PerformanceData data)
        {
            // While no data source is set, each timer tick does nothing.
            _data = data;
        }

        /// <summary>
        /// An object that is referenced in the treeview both as a child and a root node will display two times.
        /// So if an object is both child and root, it should not be considered a real first branch, and "isFirstBranch" needs to be set to false.
        /// In this context, a "root" can also be said to be a "first branch".
        /// </summary>
        private void RemoveIsFirst(object model)
        {
            TreeListView.Branch branch = treeView.TreeModel.GetBranch(model);
            if (branch != null)
            {
                branch.IsFirstBranch = false;
            }
        }

        private void RefreshObjects(ArrayList model)
        {
            // Any failure while refreshing is swallowed, so the tick still goes on to rebuild the
            // list.
            try
            {
                switch (_viewLevel)
                {
                    case ViewLevel.Desktop:
                        // Every entry must be of the item type for the current level. A mismatched
                        // entry throws on the cast, and the catch below silently ends the whole
                        // refresh.
                        foreach (DesktopPerformanceItem desktop in model)
                        {
                            treeView.RefreshObject(desktop);

                            foreach (WorkspacePerformanceItem workspace in desktop.Workspaces)
                            {
                                // Nested items are also reachable as children of the node above.
                                // Clearing the flag keeps them from being treated as roots.
                                RemoveIsFirst(workspace);
                                treeView.RefreshObject(workspace);

                                foreach (AppPerformanceItem app in workspace.Apps)
                                {
                                    RemoveIsFirst(app);
                                    treeView.RefreshObject(app);

                                    foreach (ATPerformanceItem at in app.Ats)
                                    {
                                        RemoveIsFirst(at);
                                    }
                                }
                            }
                        }
                        break;

                    case ViewLevel.Workspace:
                        foreach (WorkspacePerformanceItem workspace in model)
                        {
                            treeView.RefreshObject(workspace);

                            foreach (AppPerformanceItem app in workspace.Apps)
                            {
                                RemoveIsFirst(app);
                                treeView.RefreshObject(app);

                                foreach (ATPerformanceItem at in app.Ats)
                                {
                                    RemoveIsFirst(at);
                                }
                            }
                        }
                        break;

                    case ViewLevel.Charting:
                        foreach (AppPerformanceItem app in model)
                        {
                            treeView.RefreshObject(app);

                            foreach (ATPerformanceItem at in app.Ats)
                            {
                                RemoveIsFirst(at);
                            }
                        }
                        break;

                    case ViewLevel.AnalysisTechnique:
                        foreach (ATPerformanceItem at in model)
                        {
                            treeView.RefreshObject(at);
                        }
                        break;
                }
            }
            catch (Exception)
            {
                // Do nothing
            }
        }

        //
        // Queries the performance data from the performance monitor each second.
        //
        private void readDataTimer_Tick(object sender, EventArgs e)
        {
            // Any failure skips this tick only; the next tick tries again a second later.
            try
            {
                if (_data != null)
                {
                    ArrayList model = _data.GetModel(_viewLevel);

                    // On a null model, nothing is redrawn and the previous display stays as it is.
                    if (model != null)
                    {
                        treeView.BeginUpdate();

                        // The selection is read before Roots is replaced and restored after
                        // BuildList, so a selected row can survive the per-second reload.
                        object selectedObject = treeView.GetSelectedObject();

                        treeView.Roots = model;

                        // Column changes are applied before the rows are refreshed and rebuilt, so
                        // the rebuild uses the new columns.
                        UpdateTreeListColumns();
                        
                        RefreshObjects(model);
                        
                        treeView.BuildList(true);
                        treeView.SelectObject(selectedObject);

                        treeView.EndUpdate();
                    }
                }
            }
            catch (Exception)
            {
                // Do nothing
            }
        }

        private delegate void SetVisibleDelegate(bool value);

        /// <summary>
        /// Sets whether the window should be displayed or not.
        /// </summary>
        public void SetVisible(bool bValue)
        {
            if (InvokeRequired)
            {
                SetVisibleDelegate d = new SetVisibleDelegate(SetVisible);
                // BeginInvoke returns at once, so the change happens later on the UI thread.
                BeginInvoke(d, new object[] { bValue });
                return;
            }

            if (bValue == true && this.Visible == false)
            {
                this.Show();
            }
            else if (bValue == false && this.Visible == true)
            {
                this.Hide();
            }

            // Polling runs only while the window is meant to be shown.
            readDataTimer.Enabled = bValue;
        }

        private delegate void SetLocationDelegate(Point loc);

        /// <summary>
        /// Sets the location of the window.
        /// </summary>
        public void SetLocation(Point loc)
        {
            if (InvokeRequired)
            {
                SetLocationDelegate d = new SetLocationDelegate(SetLocation);
                BeginInvoke(d, new object[] { loc });
            }
            else
            {
                // loc only picks the target screen. The window itself is never moved to loc.
                Screen screen = Screen.FromPoint(loc);
                Screen oldScreen = Screen.FromPoint(Location);

                // While minimized, Location does not hold the normal position, so the screen is
                // taken from RestoreBounds instead.
                if (WindowState == FormWindowState.Minimized)
                {
                    Rectangle bounds = RestoreBounds;
                    oldScreen = Screen.FromPoint(bounds.Location);
                }

                // If the position is (0,0) then the window hasn't been placed yet, so place it.
                // Otherwise, if the screen is the same, don't need to change the location.
                if (Location.Equals(new Point(0, 0)) || !screen.WorkingArea.Location.Equals(oldScreen.WorkingArea.Location))
                {
                    // The location only changes when the window hasn't been placed yet, or when
                    // the last position was on another screen. So set the window at an offset position.

                    Point position = screen.WorkingArea.Location;
                    // The window is placed 200 px right and down from the working area's corner. A
                    // working area at (1920, 0) gives (2120, 200).
                    position.X += 200;
                    position.Y += 200;
                    this.Location = position;
                }
            }
        }

        private delegate void BringToFrontExDelegate();

        /// <summary>
        /// Restores the window if it is minimized.
        /// </summary>
        public void BringToFrontEx()
        {
            if (InvokeRequired)
            {
                BringToFrontExDelegate d = new BringToFrontExDelegate(BringToFrontEx);
                BeginInvoke(d);
            }
            else
            {
                if (WindowState == FormWindowState.Minimized)
                {
                    // This only un-minimizes. A window in Normal or Maximized state is left alone.
                    WindowState = FormWindowState.Normal;
                }
            }
        }

        /// <summary>
        /// Updates which view level to use to query and display the performance data.
        /// </summary>
        private void ListViewLevels_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The index is -1 when the selection is cleared. The previous level is then kept.
            if (-1 != ListViewLevels.SelectedIndex)
            {
                _viewLevel = (ViewLevel)ListViewLevels.SelectedIndex;
                // The columns are not updated here. The next timer tick picks up the flag, so the
                // change can show up to one second later.
                _viewLevelChanged = true;
            }
        }

        #region Form Events

        /// <summary>
        /// Stops the window from closing, and simply hides it instead. Stops the polling process.
        /// </summary>
        private void MainForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            // The close is cancelled so the form stays alive and can be shown again through
            // SetVisible. Polling stops while it is hidden.
            e.Cancel = true;
            Visible = false;
            readDataTimer.Enabled = false;
        }

        #endregion

        #region Tree List View Context Menu Strip

        /// <summary>
        /// Creates a menu item for the specified column, allowing to toggle its visibility by checking on/off the item.
        /// </summary>
        private ToolStripMenuItem CreateMenuItemFromColumn(OLVColumn column, bool? bChecked)
        {
            // With null, the column starts hidden while its menu item starts checked. cDesktop and
            // cWorkspace are therefore absent at Desktop level, yet appear once a finer level
            // reads the checked item.
            column.IsVisible = bChecked ?? false;

            ToolStripMenuItem item = new ToolStripMenuItem(column.Text);
            item.Checked = bChecked ?? true;
            item.CheckOnClick = true;
            // The handler is attached after Checked is set, so setting the initial state does not
            // fire it.
            item.CheckedChanged += new EventHandler(columnsStripMenuItem_CheckedChanged);
            item.Tag = column;

            return item;
        }

        /// <summary>
        /// Populates the "Columns" menu with items that toggle the visibility of columns.
        /// </summary>
        public void InitializeTreeListStripMenu()
        {
            // The order matters because UpdateTreeListColumns addresses the Desktop and Workspace
            // items by index 0 and 1. cName, cCharting and cLoad get no menu item and are driven
            // by code only.
            columnsToolStripMenuItem.DropDownItems.Add(CreateMenuItemFromColumn(cDesktop, null));
            columnsToolStripMenuItem.DropDownItems.Add(CreateMenuItemFromColumn(cWorkspace, null));
            columnsToolStripMenuItem.DropDownItems.Add(CreateMenuItemFromColumn(cPercent, true));
            columnsToolStripMenuItem.DropDownItems.Add(CreateMenuItemFromColumn(cAvgExecTime, true));
            columnsToolStripMenuItem.DropDownItems.Add(CreateMenuItemFromColumn(cMaxExecTime, true));
            columnsToolStripMenuItem.DropDownItems.Add(CreateMenuItemFromColumn(cTotalExecTime, true));
            columnsToolStripMenuItem.DropDownItems.Add(CreateMenuItemFromColumn(cAvgCalls, true));
            columnsToolStripMenuItem.DropDownItems.Add(CreateMenuItemFromColumn(cMaxCalls, true));
            columnsToolStripMenuItem.DropDownItems.Add(CreateMenuItemFromColumn(cTotalCalls, true));
        }

        /// <summary>
        /// Sets a specific item of the "Columns" drop down menu to be visible or hidden depending on the boolean value.
        /// </summary>
        private void UpdateStripMenuItem(int index, bool bVisible)
        {
            ToolStripMenuItem item = columnsToolStripMenuItem.DropDownItems[index] as ToolStripMenuItem;
            if (item != null)
            {
                item.Visible = bVisible;
            }
        }

        /// <summary>
        /// Gets whether or not a specific item in the "Columns" drop down menu is checked or not.
        /// </summary>
        private bool GetStripMenuItemState(int index)
        {
            ToolStripMenuItem item = columnsToolStripMenuItem.DropDownItems[index] as ToolStripMenuItem;
            // An index that does not hold a ToolStripMenuItem counts as checked.
            return (item == null || item.Checked);
        }

        /// <summary>
        /// Shows or hides a specific column, depending on the corresponding drop down item.
        /// </summary>
        private void columnsStripMenuItem_CheckedChanged(object sender, EventArgs e)
        {
            ToolStripMenuItem item = sender as ToolStripMenuItem;
            if (item.Tag != null)
            {
                OLVColumn column = item.Tag as OLVColumn;
                column.IsVisible = item.Checked;
                // As with a level change, the rebuild waits for the next timer tick.
                _viewLevelChanged = true;
            }
        }

        /// <summary>
        /// Sets the window to be always at the top of the list, or not.
        /// </summary>
        private void alwaysOnTopToolStripMenuItem_CheckedChanged(object sender, EventArgs e)
        {
            ToolStripMenuItem item = sender as ToolStripMenuItem;
            if (item != null)
            {
                // The designer starts this item checked and the form TopMost, so both begin in
                // step.
                this.TopMost = item.Checked;
            }
        }

        /// <summary>
        /// Expands all nodes of the tree, except the root level.
        /// </summary>
        private void expandAllToolStripMenuItem_Click(object sender, EventArgs e)
        {
            ToolStripMenuItem item = sender as ToolStripMenuItem;
            if (item != null)
            {
                // Only null-ness of Tag matters: non-null means the next click expands. The
                // designer starts it as the string "1", and this code later uses the int 1.
                if (item.Tag != null)
                {
                    treeView.ExpandAll();
                    item.Tag = null;
                    item.Text = "Collapse all";
                }
                else
                {
                    treeView.CollapseAll();
                    item.Tag = 1;
                    item.Text = "Expand all";
                }
            }
        }

        #endregion

        #region Tree List View

        /// <summary>
        /// Updates the visibility of the columns depending on the view level.
        /// </summary>
        private void UpdateTreeListColumns()
        {
            // Columns are rebuilt only when the level or a column toggle changed, so a user's
            // column reordering survives the once-a-second ticks in between.
            if (_viewLevelChanged)
            {
                switch(_viewLevel)
                {
                    case ViewLevel.Desktop:
                        cName.Text = "Desktop";
                        // At Desktop level the Name column carries the desktop, so no context
                        // columns are shown. The Desktop and Workspace menu items are hidden too,
                        // as they have no effect here.
                        cDesktop.IsVisible = false;
                        cWorkspace.IsVisible = false;
                        cCharting.IsVisible = false;

                        UpdateStripMenuItem(0, false);
                        UpdateStripMenuItem(1, false);
                        break;

                    case ViewLevel.Workspace:
                        cName.Text = "Workspace";
                        // The coarser-level columns follow their menu item's check state. Columns
                        // for the current level or finer stay hidden.
                        cDesktop.IsVisible = GetStripMenuItemState(0);
                        cWorkspace.IsVisible = false;
                        cCharting.IsVisible = false;

                        UpdateStripMenuItem(0, true);
                        UpdateStripMenuItem(1, false);
                        break;

                    case ViewLevel.Charting:
                        cName.Text = "Chart";
                        cDesktop.IsVisible = GetStripMenuItemState(0);
                        cWorkspace.IsVisible = GetStripMenuItemState(1);
                        cCharting.IsVisible = false;

                        UpdateStripMenuItem(0, true);
                        UpdateStripMenuItem(1, true);
                        break;

                    case ViewLevel.AnalysisTechnique:
                        cName.Text = "Analysis Technique";
                        cDesktop.IsVisible = GetStripMenuItemState(0);
                        cWorkspace.IsVisible = GetStripMenuItemState(1);
                        cCharting.IsVisible = true;

                        UpdateStripMenuItem(0, true);
                        UpdateStripMenuItem(1, true);
                        break;
                }

                // Rebuild first so the new set of visible columns exists before display indexes
                // are assigned. Indexes then run 0..n over visible columns only, in a fixed order
                // that discards any user reordering. At AnalysisTechnique level with every item
                // checked, Name is 0, Desktop 1, Workspace 2, Chart 3, Calc Distribution 4 and
                // Total Calls 10.
                treeView.RebuildColumns();

                // Set display order.
                int displayOrder = 0;
                cName.DisplayIndex = displayOrder++;
                if (cDesktop.IsVisible) { cDesktop.DisplayIndex = displayOrder++; }
                if (cWorkspace.IsVisible) { cWorkspace.DisplayIndex = displayOrder++; }
                if (cCharting.IsVisible) { cCharting.DisplayIndex = displayOrder++; }
                if (cLoad.IsVisible) { cLoad.DisplayIndex = displayOrder++; }
                if (cPercent.IsVisible) { cPercent.DisplayIndex = displayOrder++; }
                if (cAvgExecTime.IsVisible) { cAvgExecTime.DisplayIndex = displayOrder++; }
                if (cMaxExecTime.IsVisible) { cMaxExecTime.DisplayIndex = displayOrder++; }
                if (cTotalExecTime.IsVisible) { cTotalExecTime.DisplayIndex = displayOrder++; }
                if (cAvgCalls.IsVisible) { cAvgCalls.DisplayIndex = displayOrder++; }
                if (cMaxCalls.IsVisible) { cMaxCalls.DisplayIndex = displayOrder++; }
                // No increment is needed because this is the last column.
                if (cTotalCalls.IsVisible) { cTotalCalls.DisplayIndex = displayOrder; }

                _viewLevelChanged = false;
            }
        }

        private void treeView_FormatRow(object sender, FormatRowEventArgs e)
        {
            if (e.Model is DesktopPerformanceItem)
            {
                e.Item.BackColor = Color.FromArgb(40, 40, 40);
                e.Item.ForeColor = Color.White;
            }
            else if (e.Model is WorkspacePerformanceItem)
            {
                e.Item.BackColor = Color.FromArgb(200, 200, 200);
            }
            else if (e.Model is AppPerformanceItem)
            {
                e.Item.BackColor = Color.FromArgb(240, 240, 240);
            }
        }

        private void treeView_CellToolTipShowing(object sender, ToolTipShowingEventArgs e)
        {
            // Show strategy names in tooltip. Only do this for the chart analysis technique data.
            if (e.Model is ATPerformanceItem)
            {
                ATPerformanceItem ati = e.Model as ATPerformanceItem;
                // With no strategy names, the default cell tooltip is kept.
                if (ati.StrategyNames.Length != 0)
                {
                    e.Text = ati.StrategyNames;
                }
            }
        }

        #endregion

        private void MainForm_KeyDown(object sender, KeyEventArgs e)
        {
            // F1 is caught anywhere in the window because KeyPreview is on.
            if (e.KeyCode == Keys.F1)
            {
                // Display help 
                ClientDisplayHelpURL(ID_HELP, 0);

            }
        }
    }
}
