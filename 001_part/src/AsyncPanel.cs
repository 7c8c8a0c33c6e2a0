/*
 * Panel that stores and returns one uint through a getter and setter, without marshaling.
 */
using System.Windows.Forms;

public partial class AsyncPanel : Panel
{
    public AsyncPanel()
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
