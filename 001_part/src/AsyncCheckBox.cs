/*
 * CheckBox subclass whose Checked state can be read and written from any thread: each accessor
 * checks InvokeRequired and, off the UI thread, calls itself again through a delegate on the
 * control's thread, where the direct branch runs. It also stores a uint handle.
 */
using System;
using System.Windows.Forms;


public partial class AsyncCheckBox : CheckBox {
    /// <summary>
    /// Partial class; AsyncCheckBox_Click is defined in another part of this class.
    /// </summary>
    public AsyncCheckBox()
    {
        this.Click += new System.EventHandler(AsyncCheckBox_Click);
    }

    /// <summary>
    /// U1 marshals the bool as a single byte for native callers.
    /// </summary>
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    delegate bool GetCheckedDelegate();

    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]

    public bool GetChecked()
    {
        bool value;

        if (this.InvokeRequired == true)
        {
            GetCheckedDelegate del = new GetCheckedDelegate(this.GetChecked);
            // Invoke blocks until the UI thread has run GetChecked, so the returned value is read
            // on the control's own thread.
            value = (bool)this.Invoke(del);
        }
        else
        {
            value = this.Checked;
        }
        return value;
    }

    delegate void SetCheckedDelegate([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool value);
    public void SetChecked([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool value)
    {
        if (this.InvokeRequired == true)
        {
            SetCheckedDelegate del = new SetCheckedDelegate(this.SetChecked);
            object[] args;
            args = new Object[1];
            args[0] = value;
            // BeginInvoke queues the call and returns without waiting, so the caller continues
            // before Checked has changed.
            this.BeginInvoke(del, args);
        }
        else
        {
            Checked = value;
        }
    }
    public uint GetELHandle()
    {
        return _elHandle;
    }
    public void SetELHandle(uint elHandle)
    {
        _elHandle = elHandle;
    }


    private uint _elHandle;
}
