/*
 * ComboBox subclass exposing its item list, selection, sort flag and string searches through
 * methods callable from any thread. Each method checks InvokeRequired; off the UI thread it wraps
 * itself in a delegate and runs on the control's thread, where the direct branch is taken. Writes
 * and searches use Invoke, while the other reads pair BeginInvoke with an immediate EndInvoke;
 * both wait for the UI thread to finish. The selection-change handler is hooked at construction
 * and a uint handle is stored alongside.
 */
using System;
using System.Windows.Forms;

public partial class AsyncComboBox : ComboBox {
    /// <summary>
    /// Partial class; AsyncComboBox_SelectedIndexChanged is defined in another part of this class.
    /// </summary>
    public AsyncComboBox()
    {
        this.SelectedIndexChanged += new System.EventHandler(AsyncComboBox_SelectedIndexChanged);
    }

    delegate void AddItemDelegate(String value);
    public void AddItem(String value)
    {
        if (this.InvokeRequired == true)
        {
            AddItemDelegate del = new AddItemDelegate(this.AddItem);
            object[] args;
            args = new Object[1];
            args[0] = value;
            // Invoke waits, so the item is in the list before AddItem returns to a background
            // caller.
            this.Invoke(del, args);
        }
        else
        {
            this.Items.Add(value);
        }
    }

    delegate void RemoveItemDelegate(int index);
    public void RemoveItem(int index)
    {
        if (this.InvokeRequired == true)
        {
            RemoveItemDelegate del = new RemoveItemDelegate(this.RemoveItem);
            object[] args;
            args = new Object[1];
            args[0] = index;
            this.Invoke(del, args);
        }
        else
        {
            // RemoveAt throws ArgumentOutOfRangeException for an index below 0 or at least
            // GetCount().
            this.Items.RemoveAt(index);
        }
    }


    delegate int GetSelectedIndexDelegate();
    public int GetSelectedIndex()
    {
        int value;

        if (this.InvokeRequired == true)
        {
            GetSelectedIndexDelegate del = new GetSelectedIndexDelegate(this.GetSelectedIndex);
            // EndInvoke right after BeginInvoke blocks until the UI thread returns, making this as
            // synchronous as Invoke.
            IAsyncResult result = this.BeginInvoke(del);
            value = (int)this.EndInvoke(result);
        }
        else
        {
            // SelectedIndex is -1 when no item is selected.
            value = this.SelectedIndex;
        }
        return value;
    }

    delegate void SetSelectedIndexDelegate(int index);
    public void SetSelectedIndex(int index)
    {
        if (this.InvokeRequired == true)
        {
            SetSelectedIndexDelegate del = new SetSelectedIndexDelegate(this.SetSelectedIndex);
            object[] args;
            args = new Object[1];
            args[0] = index;
            this.Invoke(del, args);
        }
        else
        {
            // Setting -1 clears the selection; any other value outside the item range throws
            // ArgumentOutOfRangeException.
            this.SelectedIndex = index;
        }
    }

    delegate int GetCountDelegate();
    public int GetCount()
    {
        int value;

        if (this.InvokeRequired == true)
        {
            GetCountDelegate del = new GetCountDelegate(this.GetCount);
            IAsyncResult result = this.BeginInvoke(del);
            value = (int)this.EndInvoke(result);
        }
        else
        {
            value = this.Items.Count;
        }
        return value;
    }

    delegate String GetSelectedTextDelegate();

    public String GetSelectedText()
    {
        String value;

        if (this.InvokeRequired == true)
        {
            GetSelectedTextDelegate del = new GetSelectedTextDelegate(this.GetSelectedText);
            IAsyncResult result = this.BeginInvoke(del);
            value = (String)this.EndInvoke(result);
        }
        else
        {
            // SelectedText is the highlighted part of the editable text box, not the text of the
            // selected item, so it can be empty while an item is selected.
            value = this.SelectedText;
        }
        return value;
    }

    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    delegate bool GetSortedDelegate();

    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    public bool GetSorted()
    {
        bool value;

        if (this.InvokeRequired == true)
        {
            GetSortedDelegate del = new GetSortedDelegate(this.GetSorted);
            IAsyncResult result = this.BeginInvoke(del);
            value = (bool)this.EndInvoke(result);
        }
        else
        {
            value = this.Sorted;
        }
        return value;
    }

    delegate void SetSortedDelegate([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool value);

    public void SetSorted([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool value)
    {
        if (this.InvokeRequired == true)
        {
            SetSortedDelegate del = new SetSortedDelegate(this.SetSorted);
            object[] args;
            args = new Object[1];
            args[0] = value;
            this.Invoke(del, args);
        }
        else
        {
            // Turning Sorted on reorders the existing items, so indices read earlier may no longer
            // match.
            this.Sorted = value;
        }
    }

    delegate int FindStringDelegate(String value);
    public int FindStringE(String value)
    {
        int result;

        if (this.InvokeRequired == true)
        {
            FindStringDelegate del = new FindStringDelegate(this.FindStringE);
            object[] args;
            args = new Object[1];
            args[0] = value;
            result = (int)this.Invoke(del, args);
        }
        else
        {
            // FindString returns the index of the first item whose text starts with the value,
            // ignoring case, or -1 if none does.
            result = this.FindString(value);
        }
        return result;
    }


    delegate int FindStringExactDelegate(String value);
    public int FindStringExactE(String value)
    {
        int result;

        if (this.InvokeRequired == true)
        {
            FindStringExactDelegate del = new FindStringExactDelegate(this.FindStringExactE);
            object[] args;
            args = new Object[1];
            args[0] = value;
            result = (int)this.Invoke(del, args);
        }
        else
        {
            // FindStringExact needs the whole item text to match, ignoring case; for items "Apple"
            // and "Applet", "apple" returns 0 here while "app" returns -1.
            result = this.FindStringExact(value);
        }
        return result;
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
