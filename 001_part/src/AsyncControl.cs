/*
 * Static helpers read and write the common properties of a Windows Forms control passed as Object,
 * from any thread. Every getter goes through Get, which runs its lambda on the control's UI thread
 * with Control.Invoke and blocks until the value comes back. Every setter goes through Set, which
 * posts its lambda with BeginInvoke and returns at once. On the UI thread itself, both run the
 * lambda directly.
 */
using System;
using System.Drawing;
using System.Windows.Forms;


/// <summary>
/// The properties that every peer shares. Parameters are Object so native callers can pass objects
/// got from GlobalHandle; reads wait for the control's UI thread, writes are queued to it. Colors
/// cross threads as 32-bit ARGB values, and the dock style as the int of its value.
/// </summary>
public class AsyncControl
{
    delegate Object GetDelegate(Object control);
    delegate void SetDelegate(Object control, Object value);

    /// <summary>
    /// Invoke passes the control as the lambda's single argument and returns its boxed result,
    /// which each getter unboxes. An exception thrown by the lambda reaches the caller, and an
    /// argument that is not a Control fails the cast.
    /// </summary>
    static Object Get(Object control, GetDelegate get)
    {
        Control c = (Control)control;
        if (c.InvokeRequired == true)
        {
            return c.Invoke(get, control);
        }
        return get(control);
    }

    /// <summary>
    /// A caller off the UI thread returns before the value is applied and does not see any
    /// exception the setter throws. The value travels boxed, so each lambda unboxes it to the exact
    /// type its public method took.
    /// </summary>
    static void Set(Object control, Object value, SetDelegate set)
    {
        Control c = (Control)control;
        if (c.InvokeRequired == true)
        {
            c.BeginInvoke(set, control, value);
        }
        else
        {
            set(control, value);
        }
    }

    public static String GetText(Object control)
    {
        return (String)Get(control, c => ((Control)c).Text);
    }

    public static void SetText(Object control, String text)
    {
        Set(control, text, (c, v) => ((Control)c).Text = (String)v);
    }

    public static int GetBackColor(Object control)
    {
        return (int)Get(control, c => ((Control)c).BackColor.ToArgb());
    }

    public static void SetBackColor(Object control, int color)
    {
        // FromArgb reads the top byte as alpha. 0x00FF0000 gives a fully transparent red, while
        // opaque red is 0xFFFF0000, which is -65536 as an int and is also what GetBackColor
        // returns for it.
        Set(control, color, (c, v) => ((Control)c).BackColor = Color.FromArgb((int)v));
    }

    public static int GetForeColor(Object control)
    {
        return (int)Get(control, c => ((Control)c).ForeColor.ToArgb());
    }

    public static void SetForeColor(Object control, int color)
    {
        Set(control, color, (c, v) => ((Control)c).ForeColor = Color.FromArgb((int)v));
    }

    public static int GetWidth(Object control)
    {
        return (int)Get(control, c => ((Control)c).Width);
    }

    public static void SetWidth(Object control, int width)
    {
        Set(control, width, (c, v) => ((Control)c).Width = (int)v);
    }

    public static int GetHeight(Object control)
    {
        return (int)Get(control, c => ((Control)c).Height);
    }

    public static void SetHeight(Object control, int height)
    {
        Set(control, height, (c, v) => ((Control)c).Height = (int)v);
    }

    /// <summary>
    /// Location has this setter only; the Point is boxed and then unboxed on the UI thread.
    /// </summary>
    public static void Location(Object control, Point location)
    {
        Set(control, location, (c, v) => ((Control)c).Location = (Point)v);
    }

    public static int GetDock(Object control)
    {
        return (int)Get(control, c => (int)((Control)c).Dock);
    }

    public static void SetDock(Object control, int dock)
    {
        // The enum cast checks nothing, so a number outside DockStyle's values reaches the Dock
        // setter unchanged.
        Set(control, dock, (c, v) => ((Control)c).Dock = (DockStyle)(int)v);
    }

    public static bool GetVisible(Object control)
    {
        return (bool)Get(control, c => ((Control)c).Visible);
    }

    public static void SetVisible(Object control, bool visible)
    {
        Set(control, visible, (c, v) => ((Control)c).Visible = (bool)v);
    }

    public static bool GetEnabled(Object control)
    {
        return (bool)Get(control, c => ((Control)c).Enabled);
    }

    public static void SetEnabled(Object control, bool enabled)
    {
        Set(control, enabled, (c, v) => ((Control)c).Enabled = (bool)v);
    }
}
