/*
 * Runs the asynchronous control peers against a live Windows Forms message loop. UiThread starts
 * an STA thread whose Application.Run shows a host form, and creates each control on that thread.
 * The tests then call the peers' methods from the test thread, as a worker would. Checks of a
 * control's own state go through UiThread.Read, which marshals onto the UI thread with Invoke.
 * WaitFor polls such a read where the test waits for a change to take effect. Through the xunit
 * class fixture, a class's tests share one UiThread, which Dispose closes after the last of them.
 */
using System;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace Tests
{
    /// <summary>
    /// A UI thread with a shown host form; the peers are created on it, and the test's own thread
    /// drives them as a script thread would.
    /// </summary>
    public sealed class UiThread : IDisposable
    {
        /// <summary>
        /// The thread that owns host and every control made through Create; Dispose ends its
        /// Application.Run, which ends the thread.
        /// </summary>
        readonly Thread thread;
        /// <summary>
        /// Assigned on the UI thread; the constructor returns only after ready is set, so other
        /// threads always see it assigned.
        /// </summary>
        Form host;

        public UiThread()
        {
            var ready = new ManualResetEventSlim();
            thread = new Thread(() =>
            {
                host = new Form();
                // Mono ties the form to this thread only once it is shown; until then an Invoke
                // from another thread runs on the caller's thread.
                host.Shown += (s, e) => ready.Set();
                Application.Run(host);
            });
            // Windows Forms needs a single-threaded apartment, and the apartment state can only be
            // set before Start.
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            // Blocks until the host is shown, so the first Invoke in Create already runs on the UI
            // thread.
            ready.Wait();
        }

        public T Create<T>(Func<T> create) where T : Control
        {
            return (T)host.Invoke(new Func<Control>(() =>
            {
                T control = create();
                // A top-level form cannot become a child of host, so only other controls are added
                // to it.
                if (!(control is Form))
                {
                    host.Controls.Add(control);
                }
                // The handle ties the control to this thread, hidden forms too.
                IntPtr handle = control.Handle;
                return control;
            }));
        }

        /// <summary>
        /// Invoke blocks the caller until read has run on the UI thread; an exception thrown by
        /// read is raised in the caller.
        /// </summary>
        public T Read<T>(Func<T> read)
        {
            return (T)host.Invoke(read);
        }

        public bool WaitFor(Func<bool> condition)
        {
            // Evaluates the condition on the UI thread on each spin and returns false after 5000
            // ms, so an assertion on it fails instead of hanging.
            return SpinWait.SpinUntil(() => Read(condition), 5000);
        }

        public void Dispose()
        {
            // Closing the main form ends Application.Run on the UI thread, which lets Join return.
            host.BeginInvoke(new Action(host.Close));
            thread.Join();
        }
    }

    public class AsyncPeerTests : IClassFixture<UiThread>
    {
        readonly UiThread ui;

        public AsyncPeerTests(UiThread ui)
        {
            this.ui = ui;
        }

        [Fact]
        public void ListViewTakesColumnsAndRowsFromAWorkerThread()
        {
            var list = ui.Create(() => new AsyncListView());

            list.AddColumns("Symbol", "Qty");
            // AddRow returns the row it added, which AddSubItem and FindItemWithTextE then work
            // with.
            ListViewItem row = list.AddRow("MSFT", "100");
            list.AddSubItem(row, "filled");

            Assert.Equal(2, list.ColumnsCount());
            Assert.Equal(1, list.RowsCount());
            Assert.Same(row, list.FindItemWithTextE("MSFT"));
            // Index 0 is the row's text and 1 holds 100, so the added subitem is at 2.
            Assert.Equal("filled", ui.Read(() => row.SubItems[2].Text));
        }

        [Fact]
        public void ListViewDropsItsOldestRowOnceOverItsLimit()
        {
            var list = ui.Create(() => new AsyncListView());
            // With a limit of 1, three adds leave two rows, and only the first row, a, is dropped.
            list.SetMaxNumberOfRows(1);

            list.AddRow("a");
            list.AddRow("b");
            list.AddRow("c");

            Assert.Equal(2, list.RowsCount());
            Assert.Null(list.FindItemWithTextE("a"));
        }

        [Fact]
        public void ComboBoxItemsAndSelectionFromAWorkerThread()
        {
            var combo = ui.Create(() => new AsyncComboBox());

            combo.AddItem("Buy");
            combo.AddItem("Sell");
            combo.AddItem("Short");
            combo.SetSelectedIndex(1);
            combo.RemoveItem(2);

            Assert.Equal(2, combo.GetCount());
            Assert.Equal(1, combo.GetSelectedIndex());
            // FindStringExactE matches regardless of case, so sell finds Sell at 1; Short was
            // removed at index 2 and is no longer found.
            Assert.Equal(1, combo.FindStringExactE("sell"));
            Assert.Equal(-1, combo.FindStringE("Short"));
        }

        [Fact]
        public void NumericUpDownValueAndLimitsFromAWorkerThread()
        {
            var number = ui.Create(() => new AsyncNumericUpDown());

            number.SetMinValue(-5);
            number.SetMaxValue(50);
            number.SetValue(12.5);

            Assert.Equal(-5, number.GetMinValue());
            Assert.Equal(50, number.GetMaxValue());
            Assert.Equal(12.5, number.GetValue());

            // Lowering the maximum below the value clamps it: 12.5 becomes 10.
            number.SetMaxValue(10);
            Assert.Equal(10, number.GetValue());
        }

        [Fact]
        public void CheckBoxCheckedFromAWorkerThread()
        {
            var check = ui.Create(() => new AsyncCheckBox());

            check.SetChecked(true);

            // The change is first awaited on the UI thread, then read back through the peer.
            Assert.True(ui.WaitFor(() => check.Checked));
            Assert.True(check.GetChecked());
        }

        [Fact]
        public void FormShowsFromAWorkerThreadAndClosesOnlyThroughClose()
        {
            var form = ui.Create(() => new AsyncForm());

            form._Show();
            Assert.True(ui.WaitFor(() => form.Visible));

            // A plain Close on the UI thread does not close the form: it stays visible, and
            // IsRunning reports false.
            ui.Read(() => { form.Close(); return 0; });
            Assert.True(AsyncControl.GetVisible(form));
            Assert.False(form.IsRunning());

            form._Close();
            Assert.True(ui.WaitFor(() => form.IsDisposed));
        }

        [Fact]
        public void ModalFormReleasesItsWaiterWhenClosedFromAWorkerThread()
        {
            var form = ui.Create(() => new AsyncForm());
            var closed = new ManualResetEvent(false);
            // The peer signals this event once the modal form is closed, as a waiting script
            // thread would need.
            form.SetEventWaitHandle(closed);

            // Returns to the test thread while the form runs modally on the UI thread.
            form._ShowDialog();
            Assert.True(ui.WaitFor(() => form.Visible));
            form._Close();

            Assert.True(closed.WaitOne(5000));
            Assert.True(ui.WaitFor(() => form.IsDisposed));
        }

        [Fact]
        public void ContainerControlAddsAControlOnItsContainersThread()
        {
            var panel = ui.Create(() => new AsyncPanel());
            // Made on the test thread; AddControl adds it on the panel's thread, after which it
            // has a handle.
            var label = new AsyncLabel();

            AsyncContainerControl.AddControl(panel, label);

            Assert.True(ui.WaitFor(() => panel.Controls.Contains(label)));
            Assert.True(ui.Read(() => label.IsHandleCreated));
        }

        /// <summary>
        /// The signature of the channel functions: a pointer to a Color in, one channel out.
        /// </summary>
        unsafe delegate int ColorChannel(elsystem.drawing.Color* color);

        [Fact]
        public unsafe void AColorObjectGivesTheChannelsOfItsArgbValue()
        {
            // A 32-byte unmanaged block serves as the Color, with the ARGB value written at offset
            // 28, where the channel functions read it.
            IntPtr color = Marshal.AllocHGlobal(32);
            Marshal.WriteInt32(color, 28, unchecked((int)0xFF010203));
            // Module1 is found by name in the peers' assembly; its non-public static functions are
            // bound to ColorChannel by reflection.
            Type module = typeof(AsyncControl).Assembly.GetType("Module1");
            Func<string, int> channel = name => ((ColorChannel)Delegate.CreateDelegate(typeof(ColorChannel),
                module.GetMethod(name, BindingFlags.NonPublic | BindingFlags.Static)))((elsystem.drawing.Color*)color);

            // The bytes of 0xFF010203 from high to low come back as alpha 255, red 1, green 2 and
            // blue 3.
            Assert.Equal(new[] { 255, 1, 2, 3 },
                new[] { channel("GetColorAlpha"), channel("GetColorRed"), channel("GetColorGreen"), channel("GetColorBlue") });
            Marshal.FreeHGlobal(color);
        }
    }
}
