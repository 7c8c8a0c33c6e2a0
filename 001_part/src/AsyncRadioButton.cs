/*
 * RadioButton whose checked state can be read or set from any thread, with a stored uint. Its
 * bools are marshaled as single bytes for interop callers.
 */
using System;
using System.Windows.Forms;
using System.Runtime.InteropServices;

public partial class AsyncRadioButton : RadioButton
{
    public AsyncRadioButton()
    {
        this.Click += new EventHandler(AsyncRadioButton_Click);
    }   

    /// <summary>
    /// U1 makes interop pass this bool as one byte instead of the default four-byte form.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    public bool GetChecked()
    {
        bool val;
        if (this.InvokeRequired)
        {
            GetCheckedDelegate d = new GetCheckedDelegate(GetChecked);

            val = (bool)this.Invoke(d);
            return val;
        }
        else
        {
            val = this.Checked;
        }

        return val;
    }

    /// <summary>
    /// Queued with BeginInvoke. Setting Checked does not raise Click, so the constructor's Click
    /// handler is not run by this call.
    /// </summary>
    public void SetChecked([MarshalAs(UnmanagedType.U1)] bool value)
    {

        if (this.InvokeRequired)
        {
            SetCheckedDelegate d = new SetCheckedDelegate(SetChecked);
            Object[] parameters = new object[] { value };

            this.BeginInvoke(d, parameters);
        }
        else
        {
            this.Checked = value;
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

    /// <summary>
    /// The delegates carry the same U1 attributes as the methods they call again.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    private delegate bool GetCheckedDelegate();
    private delegate void SetCheckedDelegate([MarshalAs(UnmanagedType.U1)] bool value);

    private uint _elHandle;

}
