/*
 * TextBox that stores and returns one uint through a getter and setter, with no thread marshaling.
 */
using System.Windows.Forms;

public partial class AsyncTextBox : TextBox
{
    public AsyncTextBox()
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
