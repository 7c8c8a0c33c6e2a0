/*
 * Label subclass that adds a uint handle stored and returned through accessor methods.
 */
using System.Windows.Forms;

public class AsyncLabel : Label {
    public AsyncLabel()
    {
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
