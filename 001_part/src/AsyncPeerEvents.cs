using System;
using System.Windows.Forms;
using ElForms = elsystem.windows.forms;

// The other part of each peer: its event handlers hand the event to Module1's matching
// Handle*Message code (1 click, 2 selection change, 3 value change) for the native object whose
// handle the peer holds. A peer that no native object has taken yet has nobody to tell.

public partial class AsyncButton
{
    unsafe void AsyncButton_Click(Object sender, EventArgs e)
    {
        if (_elHandle != 0)
        {
            Module1.HandleButtonMessage((ElForms.Button*)_elHandle, 1);
        }
    }
}

public partial class AsyncCheckBox
{
    unsafe void AsyncCheckBox_Click(Object sender, EventArgs e)
    {
        if (_elHandle != 0)
        {
            Module1.HandleCheckBoxMessage((ElForms.CheckBox*)_elHandle, 1);
        }
    }
}

public partial class AsyncRadioButton
{
    unsafe void AsyncRadioButton_Click(Object sender, EventArgs e)
    {
        if (_elHandle != 0)
        {
            Module1.HandleRadioButtonMessage((ElForms.RadioButton*)_elHandle, 1);
        }
    }
}

public partial class AsyncLinkLabel
{
    unsafe void linkLabel_Clicked(Object sender, LinkLabelLinkClickedEventArgs e)
    {
        if (_elHandle != 0)
        {
            Module1.HandleLinkLabelMessage((ElForms.LinkLabel*)_elHandle, 1);
        }
    }
}

public partial class AsyncComboBox
{
    unsafe void AsyncComboBox_SelectedIndexChanged(Object sender, EventArgs e)
    {
        if (_elHandle != 0)
        {
            Module1.HandleComboBoxMessage((ElForms.ComboBox*)_elHandle, 2);
        }
    }
}

public partial class AsyncListView
{
    unsafe void AsyncListView_SelectedIndexChanged(Object sender, EventArgs e)
    {
        if (_elHandle != 0)
        {
            Module1.HandleListViewMessage((ElForms.ListView*)_elHandle, 2);
        }
    }
}

public partial class AsyncNumericUpDown
{
    unsafe void AsyncNumericUpDown_ValueChanged(Object sender, EventArgs e)
    {
        if (_elHandle != 0)
        {
            Module1.HandleNumericUpDownMessage((ElForms.NumericUpDown*)_elHandle, 3);
        }
    }
}
