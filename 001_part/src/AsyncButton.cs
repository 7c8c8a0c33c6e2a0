/*
 * Button subclass that hooks its Click handler at construction and keeps a uint handle set and
 * read through accessor methods.
 */
using System;
using System.Windows.Forms;

public partial class AsyncButton : Button {
    public AsyncButton()
    {
        this.Click += new System.EventHandler(AsyncButton_Click);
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
