using System.Diagnostics;
using System.Windows.Forms;

namespace TelraRo
{
    /// <summary>
    /// The log window: one row per trace line that MainForm hands it, newest last. Closing it only
    /// hides it, so the tray menu can show it again.
    /// </summary>
    public class LogForm : Form
    {
        private ListView listViewLog = new ListView();

        public LogForm()
        {
            listViewLog.Dock = DockStyle.Fill;
            listViewLog.View = View.Details;
            listViewLog.FullRowSelect = true;
            listViewLog.Columns.Add("Type", 80);
            listViewLog.Columns.Add("Message", 600);
            Controls.Add(listViewLog);
            ClientSize = new System.Drawing.Size(700, 300);
            Text = "Strategy Network Log";
        }

        public void Add(string text, TraceEventType type)
        {
            ListViewItem item = listViewLog.Items.Add(type.ToString());
            item.SubItems.Add(text);
            item.EnsureVisible();
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            if (e.CloseReason == CloseReason.UserClosing)
            {
                e.Cancel = true;
                Hide();
            }
            base.OnFormClosing(e);
        }
    }
}
