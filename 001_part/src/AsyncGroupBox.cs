/*
 * GroupBox subclass that only adds a stored uint handle; OnPaint defers entirely to base painting.
 */
using System.Windows.Forms;

public class AsyncGroupBox : GroupBox  {
    public AsyncGroupBox()
    {
    }

    protected override void OnPaint(PaintEventArgs e)
    {
        base.OnPaint(e);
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
