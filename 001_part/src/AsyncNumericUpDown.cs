/*
 * Exposes a NumericUpDown's value, range, step, decimal places and text alignment to any thread.
 * Each accessor checks InvokeRequired and, off the UI thread, calls itself again through a
 * matching private delegate. Getters block on Invoke and return the UI thread's answer, while
 * setters are queued with BeginInvoke and return at once. The control holds these numbers as
 * decimal and this class takes and returns double, so every get and set converts between the two.
 */
using System;
using System.Windows.Forms;

public partial class AsyncNumericUpDown : NumericUpDown
{
    public AsyncNumericUpDown()
    {
        // ValueChanged also fires for values set through SetValue whenever the new value differs,
        // not only for user edits.
        this.ValueChanged += new EventHandler(this.AsyncNumericUpDown_ValueChanged);
    }   

    /// <summary>
    /// Decimal-to-double conversion yields the nearest double, so 0.1m comes back as the double
    /// closest to 0.1.
    /// </summary>
    public double GetValue()
    {
        if (this.InvokeRequired)
        {
            GetValueDelegate d = new GetValueDelegate(GetValue);

            return (double)this.Invoke(d);
        }
        else
            return (double)Value;
    }

    /// <summary>
    /// Queued, so any error from the cast or from the control surfaces on the UI thread, not in the
    /// caller.
    /// </summary>
    public void SetValue(double value)
    {
        if (this.InvokeRequired)
        {
            SetValueDelegate d = new SetValueDelegate(SetValue);
            Object[] parameters = new object[] { value };

            this.BeginInvoke(d, parameters);
        }
        else
        {
            // The decimal cast throws OverflowException for NaN, infinities or values outside
            // decimal's range, and the control rejects a value outside Minimum..Maximum.
            Value = (decimal)value;
        }
    }    

    public double GetMaxValue()
    {
        if (this.InvokeRequired)
        {
            GetMaxValueDelegate d = new GetMaxValueDelegate(GetMaxValue);

            return (double)this.Invoke(d);
        }
        else
            return (double)Maximum;
    }

    /// <summary>
    /// Set Minimum and Maximum before Value: queued calls from one thread run in posting order, so
    /// the range is in place when the value arrives.
    /// </summary>
    public void SetMaxValue(double value)
    {
        if (this.InvokeRequired)
        {
            SetMaxValueDelegate d = new SetMaxValueDelegate(SetMaxValue);
            Object[] parameters = new object[] { value };

            this.BeginInvoke(d, parameters);
        }
        else
        {
            Maximum = (decimal)value;
        }
    }    

    public double GetMinValue()
    {
        if (this.InvokeRequired)
        {
            GetMinValueDelegate d = new GetMinValueDelegate(GetMinValue);

            return (double)this.Invoke(d);
        }
        else
            return (double)Minimum;
    }

    public void SetMinValue(double value)
    {
        if (this.InvokeRequired)
        {
            SetMinValueDelegate d = new SetMinValueDelegate(SetMinValue);
            Object[] parameters = new object[] { value };

            this.BeginInvoke(d, parameters);
        }
        else
        {
            Minimum = (decimal)value;
        }
    }    

    public int GetDecimalPlaces()
    {
        if (this.InvokeRequired)
        {
            GetDecimalPlacesDelegate d = new GetDecimalPlacesDelegate(GetDecimalPlaces);

            return (int)this.Invoke(d);
        }
        else
            return DecimalPlaces; 
    }

    /// <summary>
    /// The value is passed through unchanged; the control accepts only 0 through 99 decimal places.
    /// </summary>
    public void SetDecimalPlaces(int value)
    {
        if (this.InvokeRequired)
        {
            SetDecimalPlacesDelegate d = new SetDecimalPlacesDelegate(SetDecimalPlaces);
            Object[] parameters = new object[] { value };

            this.BeginInvoke(d, parameters);
        }
        else
        {
            DecimalPlaces = value;
        }
    }  
    
    public double GetIncrement()
    {
        if (this.InvokeRequired)
        {
            GetIncrementDelegate d = new GetIncrementDelegate(GetIncrement);

            return (double)this.Invoke(d);
        }
        else
            return (double)Increment;
    }

    public void SetIncrement(double value)
    {
        if (this.InvokeRequired)
        {
            SetIncrementDelegate d = new SetIncrementDelegate(SetIncrement);
            Object[] parameters = new object[] { value };

            this.BeginInvoke(d, parameters);
        }
        else
        {
            Increment = (decimal)value;
        }
    }        

    public HorizontalAlignment GetTextAlignValue()
    {
        if (this.InvokeRequired)
        {
            GetTextAlignDelegate d = new GetTextAlignDelegate(GetTextAlignValue);

            return (HorizontalAlignment)this.Invoke(d);
        }
        else
            return this.TextAlign;
    }

    public void SetTextAlignValue(HorizontalAlignment value)
    {
        if (this.InvokeRequired)
        {
            SetTextAlignDelegate d = new SetTextAlignDelegate(SetTextAlignValue);
            Object[] parameters = new object[] { value };

            this.BeginInvoke(d, parameters);
        }
        else
        {            
            this.TextAlign = value;
        }
    }        

    /// <summary>
    /// Plain uint storage, read and written without marshaling.
    /// </summary>
    public uint GetELHandle()
    {
        return _elHandle;
    }

    public void SetELHandle(uint elHandle)
    {
        _elHandle = elHandle;
    }

    /// <summary>
    /// The delegates' types match the methods they wrap, because the getters unbox Invoke's result
    /// to that exact type.
    /// </summary>
    private delegate int GetDecimalPlacesDelegate();
    private delegate double GetIncrementDelegate();
    private delegate double GetMaxValueDelegate();
    private delegate double GetMinValueDelegate();
    private delegate HorizontalAlignment GetTextAlignDelegate();
    private delegate double GetValueDelegate();
    private delegate void SetDecimalPlacesDelegate(int value);
    private delegate void SetIncrementDelegate(double value);
    private delegate void SetMaxValueDelegate(double value);
    private delegate void SetMinValueDelegate(double value);
    private delegate void SetTextAlignDelegate(HorizontalAlignment value);
    private delegate void SetValueDelegate(double value);

    private uint _elHandle;
}
