/*
 * Exercises the performance model by writing unmanaged counter blocks the way the host lays them
 * out, then reading the results back through GetModel at each view level, through Remove, and
 * through the window that shows them. Register allocates and zeroes a block and hands it to the
 * shared PerformanceData. Feed adds calls and time to a block and raises its change counter, and
 * the load test calls GetModel once after each round of feeding.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using PerformanceWindow;
using Xunit;

namespace Tests
{
    public class PerformanceWindowTests : IDisposable
    {
        // One tick a microsecond, so the time sums below are microseconds.
        private readonly PerformanceData data = new PerformanceData(1000000);
        /// <summary>
        /// Every block Register allocates, kept for Dispose to free; xUnit makes a new instance for
        /// each test, so this list and the data start empty each time.
        /// </summary>
        private readonly List<IntPtr> counters = new List<IntPtr>();

        // Counters as the host lays them out: change counter at 0, time sum at 4, call sum at 12.
        private IntPtr Register(string desktopTitle, string workspacePath, string chart, int chartHandle, string technique)
        {
            // Twenty bytes hold an int at 0 and two longs at 4 and 12. AllocHGlobal does not clear
            // memory, so the loop writes zero in five 4-byte steps to start both sums and the
            // change counter at zero.
            IntPtr counter = Marshal.AllocHGlobal(20);
            for (int offset = 0; offset < 20; offset += 4)
            {
                Marshal.WriteInt32(counter, offset, 0);
            }
            counters.Add(counter);
            data.Add(desktopTitle, workspacePath, chart, new IntPtr(chartHandle), technique, "", counter);
            return counter;
        }

        private static void Feed(IntPtr counter, long calls, long microseconds)
        {
            Marshal.WriteInt64(counter, 12, Marshal.ReadInt64(counter, 12) + calls);
            Marshal.WriteInt64(counter, 4, Marshal.ReadInt64(counter, 4) + microseconds);
            Marshal.WriteInt32(counter, 0, Marshal.ReadInt32(counter, 0) + 1);
        }

        /// <summary>
        /// MovAvg and RSI share chart handle 11 on desktop 1, and MACD sits alone on desktop 2; the
        /// counters come back in that order, so at[0] is MovAvg, at[1] RSI and at[2] MACD.
        /// </summary>
        private IntPtr[] RegisterTwoDesktops()
        {
            return new[]
            {
                Register("QuadaRo - Desktop 1 - Futures.wsp", @"C:\Work\Futures.wsp", "@ES 5 min", 11, "MovAvg"),
                Register("QuadaRo - Desktop 1 - Futures.wsp", @"C:\Work\Futures.wsp", "@ES 5 min", 11, "RSI"),
                Register("QuadaRo - Desktop 2 - Forex.wsp", @"C:\Work\Forex.wsp", "EURUSD", 22, "MACD"),
            };
        }

        public void Dispose()
        {
            counters.ForEach(Marshal.FreeHGlobal);
        }

        [Fact]
        public void GetModelBuildsTheTreeOfEachViewLevelFromTheWindowTitles()
        {
            RegisterTwoDesktops();

            ArrayList desktops = data.GetModel(ViewLevel.Desktop);
            Assert.Equal(new[] { "Desktop 1", "Desktop 2" }, desktops.Cast<DesktopPerformanceItem>().Select(d => d.Name));
            // Single fails unless both techniques of desktop 1 fell under one workspace and one
            // chart, as they share a path and handle 11.
            WorkspacePerformanceItem futures = (WorkspacePerformanceItem)((DesktopPerformanceItem)desktops[0]).Workspaces.Cast<object>().Single();
            AppPerformanceItem chart = (AppPerformanceItem)futures.Apps.Cast<object>().Single();
            Assert.Equal("Futures.wsp", futures.Name);
            Assert.Equal("@ES 5 min", chart.Name);
            Assert.Equal(new[] { "MovAvg", "RSI" }, chart.Ats.Cast<ATPerformanceItem>().Select(a => a.Name));

            Assert.Equal(new[] { "Futures.wsp", "Forex.wsp" }, data.GetModel(ViewLevel.Workspace).Cast<WorkspacePerformanceItem>().Select(w => w.Name));
            Assert.Equal(new[] { "@ES 5 min", "EURUSD" }, data.GetModel(ViewLevel.Charting).Cast<AppPerformanceItem>().Select(a => a.Name));
            ATPerformanceItem macd = data.GetModel(ViewLevel.AnalysisTechnique).Cast<ATPerformanceItem>().Last();
            Assert.Equal(new[] { "MACD", "Desktop 2", "Forex.wsp", "EURUSD" }, new[] { macd.Name, macd.Desktop, macd.Workspace, macd.App });
        }

        [Fact]
        public void LoadIsAveragedOverTheLastTenSamplesAndSharedOutInPercent()
        {
            IntPtr[] at = RegisterTwoDesktops();
            // A first sample far above the rest (1000 microseconds a call), which drops out once
            // ten more follow.
            Feed(at[0], 1000, 1000000);
            // This first read takes in the 1000-microsecond sample; the loop then gives each
            // counter ten more, with a read after each round.
            ArrayList desktops = data.GetModel(ViewLevel.Desktop);
            for (int sample = 0; sample < 10; sample++)
            {
                // MovAvg alternates 50 and 150 microseconds a call over 100 and 300 calls; RSI
                // takes 100 over 200 calls and MACD 300 over 50.
                Feed(at[0], sample % 2 == 0 ? 100 : 300, sample % 2 == 0 ? 5000 : 45000);
                Feed(at[1], 200, 20000);
                Feed(at[2], 50, 15000);
                desktops = data.GetModel(ViewLevel.Desktop);
            }

            DesktopPerformanceItem desktop1 = (DesktopPerformanceItem)desktops[0];
            ATPerformanceItem movAvg = (ATPerformanceItem)((AppPerformanceItem)((WorkspacePerformanceItem)desktop1.Workspaces[0]).Apps[0]).Ats[0];
            // MovAvg's ten samples alternate 50 and 150 microseconds a call over 100 and 300
            // calls, so the averages are 100 and 200; a maximum of 150 shows the first 1000 no
            // longer counts.
            Assert.Equal(100, movAvg.AvgExecTime);
            Assert.Equal(200, movAvg.AvgCalls);
            Assert.Equal(150, movAvg.MaxExecTime);
            // Loads: MovAvg 0.02, RSI 0.02, MACD 0.015.
            Assert.Equal(0.02, movAvg.Load, 9);
            // Load is average time times average calls, in seconds: MovAvg 100 × 200 = 20000
            // microseconds = 0.02, RSI 100 × 200 = 0.02, MACD 300 × 50 = 0.015; Percent divides by
            // their sum, 0.055.
            Assert.Equal(0.02 / 0.055, movAvg.Percent, 9);
            Assert.Equal(0.04, desktop1.Load, 9);
            Assert.Equal(0.04 / 0.055, desktop1.Percent, 9);
        }

        [Fact]
        public void RemovedCountersLeaveTheModelWithTheirEmptiedParents()
        {
            IntPtr[] at = RegisterTwoDesktops();
            data.GetModel(ViewLevel.Desktop);

            data.Remove(at[1]);
            data.Remove(at[2]);

            // RSI goes but MovAvg keeps desktop 1 in the model; MACD was desktop 2's only
            // technique, and the test expects desktop 2 to drop out with it.
            ArrayList desktops = data.GetModel(ViewLevel.Desktop);
            Assert.Equal("Desktop 1", ((DesktopPerformanceItem)desktops.Cast<object>().Single()).Name);
            Assert.Equal(new[] { "MovAvg" }, data.GetModel(ViewLevel.AnalysisTechnique).Cast<ATPerformanceItem>().Select(a => a.Name));
        }

        [Fact]
        public void TheWindowShowsTheRowsOfTheChosenViewLevel()
        {
            RegisterTwoDesktops();
            using (MainForm form = new MainForm())
            {
                form.SetPerformanceData(data);
                form.SetVisible(true);
                ListView tree = (ListView)form.Controls.Find("treeView", true).Single();
                ListView levels = (ListView)form.Controls.Find("ListViewLevels", true).Single();

                WaitForRows(tree, 2);
                Assert.Equal("Desktop 1", tree.Items[0].Text);

                // Items of the level list are in ViewLevel order, so the enum value is the index;
                // selecting one switches the tree to that level at its next refresh.
                levels.Items[(int)ViewLevel.AnalysisTechnique].Selected = true;
                WaitForRows(tree, 3);
                Assert.Equal(new[] { "MovAvg", "Desktop 1", "Futures.wsp", "@ES 5 min" },
                    tree.Items[0].SubItems.Cast<ListViewItem.ListViewSubItem>().Take(4).Select(s => s.Text));
                form.SetVisible(false);
            }
        }

        // The window reads the model once a second.
        private static void WaitForRows(ListView list, int count)
        {
            DateTime end = DateTime.Now.AddSeconds(5);
            while (list.Items.Count != count && DateTime.Now < end)
            {
                // DoEvents lets the form handle its pending messages on this thread while the test
                // waits; the assert after the loop reports the count reached if time ran out.
                Application.DoEvents();
                System.Threading.Thread.Sleep(20);
            }
            Assert.Equal(count, list.Items.Count);
        }
    }
}
