using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Threading;
using System.Windows.Forms;
using BribeRo.datacontracts.subscriptions;
using Logging;
using TalsaNia;
using TelraRo;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The agent's tray form (014) as far as it runs here: its trace listener and log window on a
    /// UI thread. MainForm itself builds the WPF dashboard, which Mono cannot load.
    /// </summary>
    public class AgentTests : IClassFixture<UiThread>, IClassFixture<StrategyNetwork>
    {
        private readonly UiThread ui;

        public AgentTests(UiThread ui, StrategyNetwork network) { this.ui = ui; }

        [Fact]
        public void TraceLinesAndStatusReachTheFormsUiThreadAndTheLogWindowListsThem()
        {
            Form form = ui.Create(() => new Form());
            LogForm logForm = ui.Create(() => new LogForm());
            int uiThread = ui.Read(() => Thread.CurrentThread.ManagedThreadId);
            ConcurrentQueue<string> statuses = new ConcurrentQueue<string>();
            ConcurrentQueue<int> logThreads = new ConcurrentQueue<int>();
            LogTraceListener listener = new LogTraceListener();
            listener.LogDispatcher += (text, type) =>
            {
                logThreads.Enqueue(Thread.CurrentThread.ManagedThreadId);
                logForm.Add(text, type);
            };
            listener.StatusInfoDispatcher += (text, type, info) =>
                statuses.Enqueue(Thread.CurrentThread.ManagedThreadId + " " + type + " " + info.Type + " " + info.Hint + " " + text);
            listener.MainForm = form;
            // As MainForm joins it: every Trace call of the agent goes to the listener.
            PelveRix.GeneralUtils.Listener = listener;
            try
            {
                StatusInformation status = new StatusInformation(StatusInformation.StatusInformationType.Alert, "Connection Problem");
                Trace.TraceError("Agent test: download failed", "Trend Suite", new InvalidOperationException("no package"), status);
                Trace.TraceInformation("Agent test: subscriptions received");
                // A null argument, and a trace source's message with no argument array (as its
                // TraceInformation passes it on .NET).
                Trace.TraceWarning("Agent test: no version", null, "Trend Suite");
                TraceSource source = new TraceSource("Agent", SourceLevels.All);
                source.Listeners.Add(listener);
                source.TraceEvent(TraceEventType.Information, 0, "Agent test: from a source", null);
            }
            finally
            {
                Trace.Listeners.Remove(listener);
            }
            ListView list = ui.Read(() => (ListView)logForm.Controls[0]);
            Assert.True(ui.WaitFor(() => list.Items.Count == 4));
            string[][] rows = ui.Read(() => list.Items.Cast<ListViewItem>().Select(row => new[] { row.Text, row.SubItems[1].Text }).ToArray());
            Assert.Equal(new[] { uiThread, uiThread, uiThread, uiThread }, logThreads);
            Assert.Equal("Error", rows[0][0]);
            // The arguments follow the text, the status among them adds none.
            Assert.EndsWith(" Agent test: download failed\r\n >>> Trend Suite\r\n >>> System.InvalidOperationException: no package", rows[0][1]);
            Assert.Equal("Information", rows[1][0]);
            Assert.EndsWith(" Agent test: subscriptions received", rows[1][1]);
            Assert.EndsWith(" Agent test: no version\r\n >>> \r\n >>> Trend Suite", rows[2][1]);
            Assert.EndsWith(" Agent test: from a source", rows[3][1]);
            // The status bar gets the bare text.
            Assert.Equal(new[] { uiThread + " Error Alert Connection Problem Agent test: download failed" }, statuses);

            // Closing the log window hides it, so the tray menu shows it again.
            Assert.True(ui.Read(() => { logForm.Show(); logForm.Close(); return !logForm.IsDisposed && !logForm.Visible; }));
            Assert.True(ui.Read(() => { logForm.Show(); return logForm.Visible; }));
        }

        [Fact]
        public void AnExpirationStatusThatTheServiceDoesNotKnowIsLookedUpAsNone()
        {
            // The versions dialog's lookup (MainForm.lookupStatus); the form is not constructed,
            // since its dashboard is WPF.
            MainForm form = (MainForm)FormatterServices.GetUninitializedObject(typeof(MainForm));
            MethodInfo lookupStatus = typeof(MainForm).GetMethod("lookupStatus", BindingFlags.NonPublic | BindingFlags.Instance);
            Assert.Equal("Expired", ((Status)lookupStatus.Invoke(form, new object[] { 3 })).Label);
            Assert.Null(lookupStatus.Invoke(form, new object[] { 2 }));
        }
    }
}
