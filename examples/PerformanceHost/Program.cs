// The native host's part for the EasyLanguage utilization monitor (007_PerformanceWindow): it
// allocates the counters of a few analysis techniques on two desktops, registers them with
// PerformanceData, feeds them as running techniques would, and shows the window.
using System;
using System.Diagnostics;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using PerformanceWindow;

namespace PerformanceHost
{
    static class Program
    {
        // The counters of one technique, as the model reads them: a change counter (int) at 0,
        // the execution time in ticks (long) at 4 and the number of calls (long) at 12.
        private const int CounterSize = 20;

        // Desktop window title, workspace file, chart window, technique, strategies, calls per
        // 100 ms, microseconds per call.
        private static readonly object[][] Techniques =
        {
            new object[] { "QuadaRo - Desktop 1 - Futures.wsp", @"C:\Workspaces\Futures.wsp", "@ES 5 min", "MovAvg Cross LE", "MovAvg Cross LE, MovAvg Cross SE", 40, 25 },
            new object[] { "QuadaRo - Desktop 1 - Futures.wsp", @"C:\Workspaces\Futures.wsp", "@ES 5 min", "Bollinger Bands", "", 40, 60 },
            new object[] { "QuadaRo - Desktop 1 - Futures.wsp", @"C:\Workspaces\Futures.wsp", "@NQ 1 min", "Volume Avg", "", 90, 10 },
            new object[] { "QuadaRo - Desktop 1 - Stocks.wsp", @"C:\Workspaces\Stocks.wsp", "MSFT Daily", "RSI", "", 5, 40 },
            new object[] { "QuadaRo - Desktop 2 - Forex.wsp", @"C:\Workspaces\Forex.wsp", "EURUSD 15 min", "Channel Breakout", "Channel Breakout LE, Channel Breakout SE", 20, 120 },
            new object[] { "QuadaRo - Desktop 2 - Forex.wsp", @"C:\Workspaces\Forex.wsp", "USDJPY 15 min", "MACD", "", 20, 30 },
        };

        [STAThread]
        static void Main()
        {
            PerformanceData data = new PerformanceData(Stopwatch.Frequency);
            IntPtr[] counters = new IntPtr[Techniques.Length];
            for (int i = 0; i < Techniques.Length; i++)
            {
                object[] t = Techniques[i];
                counters[i] = Marshal.AllocHGlobal(CounterSize);
                for (int offset = 0; offset < CounterSize; offset += 4)
                {
                    Marshal.WriteInt32(counters[i], offset, 0);
                }
                // A chart window is known by its handle; its name stands in for it here.
                IntPtr chart = new IntPtr(((string)t[2]).GetHashCode());
                data.Add((string)t[0], (string)t[1], (string)t[2], chart, (string)t[3], (string)t[4], counters[i]);
            }

            Random random = new Random();
            Timer feed = new Timer { Interval = 100 };
            feed.Tick += delegate
            {
                for (int i = 0; i < counters.Length; i++)
                {
                    long calls = random.Next((int)Techniques[i][5] / 2, (int)Techniques[i][5] * 3 / 2 + 1);
                    long ticks = calls * (int)Techniques[i][6] * Stopwatch.Frequency / 1000000;
                    Marshal.WriteInt64(counters[i], 12, Marshal.ReadInt64(counters[i], 12) + calls);
                    Marshal.WriteInt64(counters[i], 4, Marshal.ReadInt64(counters[i], 4) + ticks);
                    Marshal.WriteInt32(counters[i], 0, Marshal.ReadInt32(counters[i], 0) + 1);
                }
            };
            feed.Start();

            MainForm form = new MainForm();
            form.SetPerformanceData(data);
            form.SetLocation(Point.Empty);
            form.SetVisible(true);
            form.BringToFrontEx();
            // Closing the window only hides it; the host ends with it.
            form.VisibleChanged += delegate { if (!form.Visible) Application.ExitThread(); };
            Application.Run();

            feed.Stop();
            foreach (IntPtr counter in counters)
            {
                data.Remove(counter);
                Marshal.FreeHGlobal(counter);
            }
        }
    }
}
