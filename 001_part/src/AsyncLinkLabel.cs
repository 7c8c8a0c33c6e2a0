/*
 * LinkLabel subclass that exposes its link colors and visited state to any thread, passing colors
 * as packed 32-bit ARGB integers. Each color and visited accessor checks InvokeRequired and, off
 * the UI thread, calls itself again through Control.Invoke, which waits for the UI thread to
 * finish, so reads return the current value and writes are applied before returning. The
 * link-click handler is hooked at construction and a uint handle is stored alongside.
 */
using System;
using System.Windows.Forms;

public partial class AsyncLinkLabel : LinkLabel
{
    public AsyncLinkLabel()
    {
        this.LinkClicked += new LinkLabelLinkClickedEventHandler(linkLabel_Clicked);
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

    #region disabled link color
    delegate Int32 GetDisabledLinkColorDelegate();

    public Int32 GetDisabledLinkColor()
    {
        Int32 value;

        if (this.InvokeRequired == true)
        {
            GetDisabledLinkColorDelegate del = new GetDisabledLinkColorDelegate(this.GetDisabledLinkColor);
            // Invoke returns the result boxed as object; the cast unboxes it back to Int32.
            value = (Int32)this.Invoke(del);
        }
        else
        {
            // ToArgb packs alpha, red, green and blue into one Int32 with alpha in the top byte;
            // opaque blue, 0xFF0000FF, comes back as -16776961.
            value = this.DisabledLinkColor.ToArgb();
        }
        return value;
    }

    delegate void SetDisabledLinkColorDelegate(Int32 color);

    #endregion

    #region link color
    delegate Int32 GetLinkColorDelegate();

    public Int32 GetLinkColor()
    {
        Int32 value;

        if (this.InvokeRequired == true)
        {
            GetLinkColorDelegate del = new GetLinkColorDelegate(this.GetLinkColor);
            value = (Int32)this.Invoke(del);
        }
        else
        {
            value = this.LinkColor.ToArgb();
        }

        return value;
    }

    delegate void SetLinkColorDelegate(Int32 color);

    public void SetLinkColor(Int32 color)
    {
        if (this.InvokeRequired == true)
        {
            SetLinkColorDelegate del = new SetLinkColorDelegate(this.SetLinkColor);
            object[] args = new object[1];
            // The color is boxed into the argument array and unboxed by Invoke to match the
            // delegate's Int32 parameter.
            args[0] = color;
            this.Invoke(del, args);
        }
        else
        {
            // FromArgb reads alpha from the top byte, so a value holding only red, green and blue
            // has alpha 0 and gives a fully transparent color.
            this.LinkColor = System.Drawing.Color.FromArgb(color);
        }
    }
    #endregion

    #region visited link color
    delegate Int32 GetVisitedLinkColorDelegate();

    public Int32 GetVisitedLinkColor()
    {
        Int32 value;

        if (this.InvokeRequired == true)
        {
            GetVisitedLinkColorDelegate del = new GetVisitedLinkColorDelegate(this.GetVisitedLinkColor);
            value = (Int32)this.Invoke(del);
        }
        else
        {
            value = this.VisitedLinkColor.ToArgb();
        }
        return value;
    }

    delegate void SetVisitedLinkColorDelegate(Int32 color);

    public void SetVisitedLinkColor(Int32 color)
    {
        if (this.InvokeRequired == true)
        {
            SetVisitedLinkColorDelegate del = new SetVisitedLinkColorDelegate(this.SetVisitedLinkColor);
            object[] args = new object[1];
            args[0] = color;
            this.Invoke(del, args);
        }
        else
        {
            // Same ARGB handling as SetLinkColor, so a value taken from GetVisitedLinkColor
            // restores the same color.
            this.VisitedLinkColor = System.Drawing.Color.FromArgb(color);
        }
    }
    #endregion

    #region link visited
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    delegate bool GetVisitedDelegate();

    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    public bool GetVisited()
    {
        bool value;

        if (this.InvokeRequired == true)
        {
            GetVisitedDelegate del = new GetVisitedDelegate(this.GetVisited);
            value = (bool)this.Invoke(del);
        }
        else
        {
            value = this.LinkVisited;
        }
        return value;
    }

    delegate void SetVisitedDelegate([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool visited);

    public void SetVisited([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]  bool visited)
    {
        if (this.InvokeRequired == true)
        {
            SetVisitedDelegate del = new SetVisitedDelegate(this.SetVisited);
            object[] args = new object[1];
            args[0] = visited;
            this.Invoke(del, args);
        }
        else
        {
            // When true, the link is drawn in VisitedLinkColor.
            this.LinkVisited = visited;
        }
    }
    #endregion
}
