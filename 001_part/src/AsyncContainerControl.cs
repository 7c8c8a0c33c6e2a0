/*
 * Adds a child control to a container from any thread, posting the call to the container's thread
 * when needed.
 */
using System;
using System.Windows.Forms;


public class AsyncContainerControl
{
    delegate void AddControlDelegate(Object container, Object control);

    public static void AddControl(Object container, Object control)
    {
        // Both casts run on the calling thread, so a non-Control argument throws
        // InvalidCastException there, before anything is posted.
        Control c = (Control)container;
        Control child = (Control)control;
        if (c.InvokeRequired == true)
        {
            AddControlDelegate del = new AddControlDelegate(AddControl);
            c.BeginInvoke(del, container, control);
        }
        else
        {
            c.Controls.Add(child);
        }
    }
}
