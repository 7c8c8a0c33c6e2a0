/*
 * Builds a live performance tree over analysis techniques whose counters sit in native memory
 * blocks. Callers register each technique by its block pointer with PerformanceData.Add, which
 * fills a flat dictionary, and can later call Remove or Update on it; these methods and GetModel
 * all lock that dictionary. Each GetModel call first prunes the desktop, workspace, app and
 * technique tree against the dictionary and inserts new entries. It then calls
 * CalculatePerformanceValues down the tree, where each technique reads its counters and the levels
 * above sum their children, and finally sets each node's Percent as its share of the grand total
 * load. The returned list holds the nodes of the requested view level.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace PerformanceWindow
{
    /// <summary>
    /// One sample of a technique: the average time per call over one sampling interval and the
    /// number of calls in that interval.
    /// </summary>
    public class Item
    {
        private long _execTime = 0;
        private long _execCounter = 0;
        public Item(long execTime, long execCounter)
        {
            _execTime = execTime;
            _execCounter = execCounter;
        }

        public long ExecTime
        {
            get
            {
                return _execTime;
            }

            set
            {
                _execTime = value;
            }
        }

        public long ExecCounter
        {
            get
            {
                return _execCounter;
            }

            set
            {
                _execCounter = value;
            }
        }

    }


    //desktop
    public class DesktopPerformanceItem : PerformanceItem
        {
        /// <summary>
        /// Workspace nodes under this desktop, matched by name; BuildObjectModel fills the list and
        /// RemoveChilds prunes it.
        /// </summary>
        private ArrayList _workspaces;
        public DesktopPerformanceItem(String name)
            : base(name)
        {
            _workspaces = new ArrayList();
        }
        public ArrayList Workspaces
        {
            get
            {
                return _workspaces;
            }
        }

        /// <summary>
        /// Linear search by name; returns the first match, or null when there is none.
        /// </summary>
        private WorkspacePerformanceItem FindWorkspace(String workspace)
        {
            WorkspacePerformanceItem occurence = null;
            foreach (WorkspacePerformanceItem item in _workspaces)
            {
                if (item.Name == workspace)
                {
                    occurence = item;
                    break;
                }
            }
            return occurence;
        }

        /// <summary>
        /// Zeroes this node, then recomputes each workspace and adds its figures in, so the desktop
        /// values are plain sums; even the minimum and maximum are sums of the workspaces' values,
        /// not the smallest or largest single one.
        /// </summary>
        public void CalculatePerformanceValues()
        {
            _avgExecTime = 0;
            _minExecTime = 0;
            _maxExecTime = 0;
            _totalExecTime = 0;
            _avgCalls = 0;
            _minCalls = 0;
            _maxCalls = 0;
            _totalCalls = 0;
            _load = 0;
            foreach (WorkspacePerformanceItem workspace in _workspaces)
            {
                workspace.CalculatePerformanceValues();

                _avgExecTime += workspace.AvgExecTime;
                _minExecTime += workspace.MinExecTime;
                _maxExecTime += workspace.MaxExecTime;
                _totalExecTime += workspace.TotalExecTime;

                _avgCalls += workspace.AvgCalls;
                _minCalls += workspace.MinCalls;
                _maxCalls += workspace.MaxCalls;
                _totalCalls += workspace.TotalCalls;

                _load += workspace.Load;
            }

        }

        /// <summary>
        /// Sets each workspace's Percent as its share of the grand total passed down from
        /// PerformanceData, not of this desktop's own load, then passes the same total on; with a
        /// total of 0 the previous Percent is left unchanged.
        /// </summary>
        public void UpdatePercent(double total)
        {
            foreach (WorkspacePerformanceItem workspace in _workspaces)
            {
                if (0 != total)
                {
                    workspace.Percent = workspace.Load / total;                    
                }
                workspace.UpdatePercent(total);
            }
        }

        /// <summary>
        /// Places one technique under the workspace named by the technique, creating that workspace
        /// the first time it is seen. Name is reassigned on each call, which keeps it equal to the
        /// desktop string the caller matched on.
        /// </summary>
        public void BuildObjectModel(ATPerformanceItem atItem)
        {
            Name = atItem.Desktop;
            WorkspacePerformanceItem item = FindWorkspace(atItem.Workspace);
            if (item == null)
            {
                item = new WorkspacePerformanceItem(atItem.Workspace, atItem.Desktop);
                _workspaces.Add(item);
            }
            item.BuildObjectModel(atItem);
        }

        /// <summary>
        /// Walks backwards so that removing an entry does not shift entries not yet visited. A
        /// workspace is dropped when its own pruning leaves it with no apps, or when no registered
        /// technique carries its name; that name check looks at techniques on any desktop.
        /// </summary>
        internal void RemoveChilds(Dictionary<IntPtr, ATPerformanceItem> data)
        {
            for (int i = _workspaces.Count - 1; i >=0; i--)
            {
                WorkspacePerformanceItem wsItem = _workspaces[i] as WorkspacePerformanceItem;
                wsItem.RemoveChilds(data);
                if (wsItem.Apps.Count == 0 || !IsWorkspaceInData(wsItem.Name,data))
                {
                    _workspaces.Remove(wsItem);
                }
            }
        }

        private bool IsWorkspaceInData(string workspace, Dictionary<IntPtr, ATPerformanceItem> data)
        {
            bool isFound = false;
            foreach (ATPerformanceItem item in data.Values)
            {
                if (item.Workspace == workspace)
                {
                    isFound = true;
                    break;
                }
            }
            return isFound;
        }


     }


    //app item
    public class AppPerformanceItem : PerformanceItem
    {
        private IntPtr _identifier;
        private String _workspace;
        private String _desktop;
        /// <summary>
        /// Technique items belonging to this app; these are the same objects held in the
        /// PerformanceData dictionary.
        /// </summary>
        private ArrayList _ats;
        public AppPerformanceItem(String name, IntPtr identifier, String desktop, String workspace)
            : base(name)
        {
            _identifier = identifier;
            _workspace = workspace;
            _desktop = desktop;
            
            _ats = new ArrayList();
        }

        public IntPtr Identifier
        {
            get
            {
                return _identifier;
            }
        }

        public String Workspace
        {
            get
            {
                return _workspace;
            }
        }

        public String Desktop
        {
            get
            {
                return _desktop;
            }
        }

        public ArrayList Ats
        {
            get
            {
                return _ats;
            }
        }




        /// <summary>
        /// Finds a technique by its native block pointer, comparing addresses only.
        /// </summary>
        private ATPerformanceItem FindAT(IntPtr perInfo)
        {
            ATPerformanceItem occurence = null;
            foreach (ATPerformanceItem item in _ats)
            {
                if (item.PerformanceInfo == perInfo)
                {
                    occurence = item;
                    break;
                }
            }
            return occurence;
        }

        /// <summary>
        /// Same bottom-up summing as at the desktop level, with each technique sampling its native
        /// counters along the way; an app with no techniques ends with every value at 0.
        /// </summary>
        public void CalculatePerformanceValues()
        {
            _avgExecTime = 0;
            _minExecTime = 0;
            _maxExecTime = 0;
            _totalExecTime = 0;
            _avgCalls = 0;
            _minCalls = 0;
            _maxCalls = 0;
            _totalCalls = 0;
            _load = 0;
            foreach (ATPerformanceItem at in _ats)
            {
                at.CalculatePerformanceValues();

                _avgExecTime += at.AvgExecTime;
                _minExecTime += at.MinExecTime;
                _maxExecTime += at.MaxExecTime;
                _totalExecTime += at.TotalExecTime;

                _avgCalls += at.AvgCalls;
                _minCalls += at.MinCalls;
                _maxCalls += at.MaxCalls;
                _totalCalls += at.TotalCalls;

                _load += at.Load;
            }

        }

        /// <summary>
        /// Techniques are leaves, so this only sets their Percent against the grand total and goes
        /// no further down.
        /// </summary>
        public void UpdatePercent(double total)
        {
            foreach (ATPerformanceItem at in _ats)
            {
                if (0 != total)
                {
                    at.Percent = at.Load / total;                    
                }
            }
        }

        /// <summary>
        /// Adds the technique only when no item with the same pointer is present, so repeated
        /// rebuilds do not duplicate it; an existing item with that pointer is kept as it is.
        /// </summary>
        public void BuildObjectModel(ATPerformanceItem atItem)
        {
            ATPerformanceItem item = FindAT(atItem.PerformanceInfo);
            if (item == null)
            {
                _ats.Add(atItem);
            }
        }

        /// <summary>
        /// Drops techniques whose pointer is no longer registered in the shared dictionary, or is
        /// registered again with a new item, which the rebuild then adds.
        /// </summary>
        internal void RemoveChilds(Dictionary<IntPtr, ATPerformanceItem> data)
        {
            // Iterates from the end so that removals keep the indexes still to visit valid.
            for (int i = _ats.Count - 1; i >= 0; i--)
            {
                ATPerformanceItem at = _ats[i] as ATPerformanceItem;
                if (!data.ContainsKey(at.PerformanceInfo) || data[at.PerformanceInfo] != at)
                {
                    _ats.Remove(at);
                }
            }
        }
    }

    /// <summary>
    /// Turns a ViewLevel into a display label: Charting and AnalysisTechnique get spelled-out text,
    /// and the other levels use the enum member name.
    /// </summary>
    internal class DisplayLevel
    {
        ViewLevel _level;
        public DisplayLevel(ViewLevel level)
        {
            _level = level;
        }

        public string Level
        {
            get
            {
                string levelStr = _level.ToString();
                switch (_level)
                {
                    case ViewLevel.Charting:
                        levelStr = "Chart Analysis";
                        break;
                    case ViewLevel.AnalysisTechnique:
                        levelStr = "Analysis Technique";
                        break;
                }
                return levelStr;
            }
        }
    }


    //analysis technique item

    public class ATPerformanceItem : PerformanceItem
    {
        private String _desktop;
        private String _workspace;

        private String _app;
        private IntPtr _appIdentifier;

        private String _strategyNames;
        /// <summary>
        /// Address of the native counter block; it is also the key under which PerformanceData
        /// stores this item.
        /// </summary>
        private IntPtr _performanceInfo;
        /// <summary>
        /// Cumulative totals from the previous sample, used to turn the running counters into
        /// per-interval deltas.
        /// </summary>
        private long _lastCallsValue;
        private long _lastExecTimeValue;
        /// <summary>
        /// Number of samples kept for averaging, and the count that must be reached before min and
        /// max are tracked.
        /// </summary>
        private int _queueSize;
        /// <summary>
        /// freq divided by 1,000,000; dividing a tick sum by it scales ticks by 1,000,000 / freq,
        /// e.g. freq 10,000,000 gives 10, so 50,000 ticks become 5,000.
        /// </summary>
        private double _freq;
        private Queue<Item> _items;


        public ATPerformanceItem(String desktop, String workspace, String app, 
            IntPtr appIdentifier, String name, String strategyNames, IntPtr performanceInfo, long freq)
            : base(name)
        {

            // Workspace must be set before Desktop, because the Desktop setter removes the
            // workspace name from the desktop string.
            Workspace = workspace;
            Desktop = desktop;


            _app = app;
            _appIdentifier = appIdentifier;
            _strategyNames = strategyNames;
            _performanceInfo = performanceInfo;
            _lastCallsValue = 0;
            _lastExecTimeValue = 0;
            _items = new Queue<Item>();
            _freq = freq / 1000000.0;
            _queueSize = 10;
        }


        public String StrategyNames
        {
            get
            {
                return _strategyNames;
            }
        }

        public IntPtr PerformanceInfo
        {
            get
            {
                return _performanceInfo;
            }
        }

        public String App
        {
            get
            {
                return _app;
            }
        }

        public IntPtr AppIdentifier
        {
            get
            {
                return _appIdentifier;
            }
        }

        public String Workspace
        {
            get
            {
                return _workspace;
                
            }
            // Keeps only the text after the last backslash, e.g. a\b\Layout becomes Layout; a
            // value with no backslash is kept whole, since LastIndexOf then returns -1.
            set
            {
                _workspace = value.Substring(value.LastIndexOf("\\") + 1);
            }

        }

        public String Desktop
        {
            get
            {
                return _desktop;
            }
            // Derives the desktop label using the current workspace name, so a later change to
            // Workspace does not recompute it.
            set
            {
                _desktop = GetDesktopName(value, _workspace);
            }
        }


        /// <summary>
        /// Cuts the text from two characters past the first dash, removes the workspace name, cuts
        /// again one character before the last remaining dash, then trims. Example: "App - Main -
        /// Layout" with workspace "Layout" becomes "Main - Layout", then "Main - "; the last dash
        /// sits at index 5, which leaves "Main".
        /// </summary>
        private String GetDesktopName(String desktop, String workspace)
        {
            String deskName = "";
            deskName = desktop.Substring(desktop.IndexOf("-") + 2);
            deskName = deskName.Replace(workspace, "");
            int index = deskName.LastIndexOf("-");
            if (index != -1)
            {
                deskName = deskName.Substring(0, index - 1);
            }
            deskName = deskName.Trim();
            return deskName;
        }

        /// <summary>
        /// Takes one sample from the native block: a 32-bit value at offset 0, a cumulative tick
        /// sum at offset 4 and a cumulative call count at offset 12.
        /// </summary>
        public void CalculatePerformanceValues()
        {
            int counterBefore = 0;
            int counterAfter = 0;
            long execTime = 0;

            long execTimeSum = 0;
            long callsDelta = 0;
            long callsSum = 0;

            _avgExecTime = 0;
            _avgCalls = 0;
            // Any exception while sampling is discarded, and fields updated before it keep their
            // new values.
            try
            {
                // The offset 0 value is read again after the other fields, and the sample is
                // recorded only if both reads match, so a block that changed mid-read is not
                // recorded.
                counterBefore = Marshal.ReadInt32(_performanceInfo, 0);
                callsSum = Marshal.ReadInt64(_performanceInfo, 12);
                // Deltas against the previous sample; the stored last values move forward even
                // when the sample is rejected, so the next interval starts from here.
                callsDelta = callsSum - _lastCallsValue;
                _lastCallsValue = callsSum;
                _totalCalls = callsSum;

                execTimeSum = Marshal.ReadInt64(_performanceInfo, 4);
                _totalExecTime = (long)(execTimeSum / _freq);
                execTime = _totalExecTime - _lastExecTimeValue;
                _lastExecTimeValue = _totalExecTime;
                counterAfter = Marshal.ReadInt32(_performanceInfo, 0);

                if ((callsDelta >=0 ) && (execTime>=0) && (counterBefore == counterAfter)) 
                {
                    // Turns the interval time into time per call by integer division, e.g. 5,000
                    // over 50 calls gives 100; an interval with no calls stores 0.
                    execTime = (callsDelta > 0) ? execTime / callsDelta : 0;
                    
                    Item item = new Item(execTime, callsDelta);
                    _items.Enqueue(item);
                    // Keeps at most _queueSize samples by dropping the oldest one.
                    if (_items.Count > _queueSize)
                    {
                        _items.Dequeue();
                    }

                    // Min and max are tracked only once the queue is full and are never reset
                    // here, so they are extremes over the item's whole life; a minimum of 0 counts
                    // as unset and is replaced by the next value.
                    if (_items.Count == _queueSize)
                    {
                        if (execTime<_minExecTime || _minExecTime==0) 
                        {
                            _minExecTime = execTime;
                        }
                        if (execTime > _maxExecTime)
                        {
                            _maxExecTime = execTime;
                        }

                        if (callsDelta < _minCalls || _minCalls == 0)
                        {
                            _minCalls = callsDelta;
                        }
                        if (callsDelta > _maxCalls)
                        {
                            _maxCalls = callsDelta;
                        }
                    }
                }

                // Averages the per-call time and the calls per sample over the queued samples. If
                // either sum is 0, both averages stay 0; non-zero averages below 1 are raised to
                // 1.
                if (_items.Count != 0)
                {
                    double currExecTime = 0.0;
                    double currCalls = 0.0;

                    foreach (Item q in _items)
                    {
                        currExecTime += q.ExecTime;
                        currCalls += q.ExecCounter;
                    }
                    
                    if ((currCalls != 0.0) && (currExecTime != 0.0))
                    {
                        currExecTime /= _items.Count;
                        currCalls /= _items.Count;

                        _avgExecTime = (currExecTime<1)?1:(long) currExecTime;
                        _avgCalls =(currCalls<1)?1: (long)currCalls;
                    }
                }

                // Load is average time per call times average calls per sample, divided by
                // 1,000,000, e.g. 100 × 50 gives 0.005.
                _load = _avgExecTime * _avgCalls / 1000000.0;
            }
            catch (Exception)
            {
            }
        }
    }


    /// <summary>
    /// Wraps a raw window handle as an IWin32Window so it can be passed to WinForms calls that take
    /// one, such as a dialog owner.
    /// </summary>
    public class Win32Window : IWin32Window
        {
            private IntPtr _handle;
            public Win32Window(IntPtr handle)
            {
                _handle = handle;
            }

            public IntPtr Handle
            {
                get
                {
                    return _handle;
                }

            }
        };



    /// <summary>
    /// Selects which tree level GetModel returns; DisplayLevel maps each level to a label.
    /// </summary>
    public enum ViewLevel
    {
       //strat with 0 for current selector
        Desktop =0,

        Workspace = 1,

        Charting =2,

        AnalysisTechnique =3
    }


    /// <summary>
    /// Owns the registry of techniques and the tree built from it; _data also serves as the lock
    /// object for every public method.
    /// </summary>
    public class PerformanceData
    {

        /// <summary>
        /// Keyed by native block pointer, so each pointer maps to at most one item.
        /// </summary>
        private Dictionary<IntPtr, ATPerformanceItem> _data;
        private ArrayList _desktops;
        /// <summary>
        /// Passed to each new technique for converting its tick sums.
        /// </summary>
        private long _freq;
        
        public PerformanceData(long freq)
        {
            _data = new Dictionary<IntPtr, ATPerformanceItem>();
            _desktops = new ArrayList();
            _freq = freq;
        }


        /// <summary>
        /// Registers a technique and replaces any item already stored under the same pointer, so
        /// the new item starts with an empty sample history. Exceptions are swallowed, and the lock
        /// is released in finally.
        /// </summary>
        public void Add(String desktop, String workspace, String app,
            IntPtr appIdentifier, String analysisTechnique, 
            String strategyNames, IntPtr performanceInfo)
        {
            try
            {
                System.Threading.Monitor.Enter(_data);
                if (_data.ContainsKey(performanceInfo))
                {
                    _data.Remove(performanceInfo);
                }
                
                ATPerformanceItem item = new ATPerformanceItem(desktop, workspace, app,
                    appIdentifier, analysisTechnique, strategyNames, performanceInfo,_freq);

                _data.Add(performanceInfo, item);
            }
            catch (Exception)
            {
            }
            finally
            {
                System.Threading.Monitor.Exit(_data);
            }
        }
        
        /// <summary>
        /// Unregisters a pointer; an unknown pointer is ignored. The tree keeps the item until the
        /// next GetModel prunes it.
        /// </summary>
        public void Remove(IntPtr pPerformanceInfo)
        {
            try
            {
                System.Threading.Monitor.Enter(_data);
                if (_data.ContainsKey(pPerformanceInfo))
                {
                    _data.Remove(pPerformanceInfo);
                }

            }
            catch (Exception)
            {
            }
            finally
            {
                System.Threading.Monitor.Exit(_data);
            }
        }
        
        /// <summary>
        /// Renames the desktop and/or workspace of every technique belonging to one app; a null or
        /// empty argument leaves that part unchanged. Workspace is assigned first because the
        /// Desktop setter reads it.
        /// </summary>
        public void Update(IntPtr appIdentifier, String desktop, String workspace)
        {
            try
            {
                System.Threading.Monitor.Enter(_data);
                foreach (ATPerformanceItem item in _data.Values)
                {
                    if (item.AppIdentifier == appIdentifier)
                    {
                        if (!String.IsNullOrEmpty(workspace))
                        {
                            item.Workspace = workspace;
                        }
                        if (!String.IsNullOrEmpty(desktop))
                        {
                            item.Desktop = desktop;
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                System.Threading.Monitor.Exit(_data);

            }
        }
        /// <summary>
        /// Linear search by name; returns null when no desktop matches.
        /// </summary>
        private DesktopPerformanceItem FindDesktop(String desktop)
        {
            DesktopPerformanceItem occurence = null;
            foreach (DesktopPerformanceItem item in _desktops)
            {
                if (item.Name == desktop)
                {
                    occurence = item;
                    break;
                }
            }
            return occurence;
        }

        /// <summary>
        /// True when any registered technique carries this desktop name.
        /// </summary>
        private bool IsDesktopInData(String desktop)
        {
            bool isFound = false;
            foreach (ATPerformanceItem item in _data.Values)
            {
                if (item.Desktop == desktop)
                {
                    isFound = true;
                    break;
                }
            }
            return isFound;
        }
        /// <summary>
        /// The total is the sum of the desktop loads, each of which sums its workspaces, so the
        /// Percent on every level is a share of one grand total; e.g. desktop loads 0.3 and 0.1
        /// give 0.75 and 0.25. With a total of 0, Percents are left unchanged.
        /// </summary>
        private void UpdatingPercent()
        {
            double total = 0.0;

            foreach (DesktopPerformanceItem item in _desktops)
            {
                total += item.Load;
            }

            foreach (DesktopPerformanceItem item in _desktops)
            {
                if (0 != total)
                {
                    item.Percent = item.Load / total;                    
                }
                item.UpdatePercent(total);
            }
 
        }
         /// <summary>
         /// Called only from GetModel while the lock is held. It prunes stale nodes first, then
         /// hangs every registered technique into the tree, then calculates values bottom-up, and
         /// only after that computes percents, which need the fresh loads. Because each technique
         /// measures deltas since its previous calculation, each call marks one sampling interval.
         /// </summary>
         private void UpdateModel()
        {

             // Runs backwards so that removals keep unvisited indexes valid; a desktop is dropped
             // when its pruning empties it or when no technique still carries its name.
             for (int i = _desktops.Count - 1; i >=0 ; i--)
             {
                 DesktopPerformanceItem desktopItem = _desktops[i] as DesktopPerformanceItem;
                 desktopItem.RemoveChilds(_data);
                 if (desktopItem.Workspaces.Count == 0 || !IsDesktopInData(desktopItem.Name))
                 {
                     _desktops.Remove(desktopItem);
                 }
             }

            DesktopPerformanceItem item;
            foreach (ATPerformanceItem report in _data.Values)
            {
                //desktop
                item = FindDesktop(report.Desktop);
                if (item == null)
                {
                    item = new DesktopPerformanceItem(report.Desktop);
                    _desktops.Add(item);
                }
                item.BuildObjectModel(report);
           }
            foreach (DesktopPerformanceItem desktop in _desktops)
            {
                desktop.CalculatePerformanceValues();
            }
            UpdatingPercent();
        }

        /// <summary>
        /// Flattens the workspaces in desktop order; the list is new, but it holds the live tree
        /// nodes.
        /// </summary>
        private ArrayList GetWorkspaceModel()
        {
            ArrayList ret = new ArrayList();
            foreach (DesktopPerformanceItem desk in _desktops)
            {
                ret.AddRange(desk.Workspaces);
            }
            return ret;
        }

        /// <summary>
        /// Flattens the apps of every workspace in tree order, as live nodes.
        /// </summary>
        private ArrayList GetAppModel()
        {
            ArrayList ret = new ArrayList();

            foreach (DesktopPerformanceItem desk in _desktops)
            {
                foreach (WorkspacePerformanceItem workspace in desk.Workspaces)
                {
                    ret.AddRange(workspace.Apps);
                }
            }
            return ret;
        }

        /// <summary>
        /// Flattens the techniques of every app in tree order; these are the same objects stored in
        /// the dictionary.
        /// </summary>
        private ArrayList GetATModel()
        {
            ArrayList ret = new ArrayList();

            foreach (DesktopPerformanceItem desk in _desktops)
            {
                foreach (WorkspacePerformanceItem workspace in desk.Workspaces)
                {
                    foreach (AppPerformanceItem app in workspace.Apps)
                    {
                        ret.AddRange(app.Ats);
                    }
                }
            }
            return ret;
        }

        /// <summary>
        /// Rebuilds and samples the whole tree under the lock, then returns the requested level.
        /// The Desktop level returns the internal list itself rather than a copy, an unknown level
        /// falls back to desktops, and any exception yields null.
        /// </summary>
        public ArrayList GetModel(ViewLevel viewLevel)
        {
            try
            {
                ArrayList ret = null;
                System.Threading.Monitor.Enter(_data);
                UpdateModel();
                switch (viewLevel)
                {
                    case ViewLevel.Desktop:
                        ret = _desktops;
                        break;
                    case ViewLevel.Workspace:
                        ret = GetWorkspaceModel();
                        break;
                    case ViewLevel.Charting:
                        ret = GetAppModel();
                        break;
                    case ViewLevel.AnalysisTechnique:
                        ret = GetATModel();
                        break;
                    default:
                        ret = _desktops;
                        break;
                }
                return ret;
            }
            catch (Exception)
            {
                return null;
            }
            finally
            {
                System.Threading.Monitor.Exit(_data);
            }
        }

    }
}
