// Stand-in for the EasyLanguage runtime's native types (a native host that is not here). 001_part's
// Module1 reaches them only through pointers, so each is an empty declaration; the enum wrappers
// carry the members that Module1 names.

namespace elsystem
{
    public struct Object { }
    public struct nil_type { }
    public struct ELEvent { }
    public struct EventArgs { }
    public struct ArgumentException { }
    public struct NullObjectException { }
    public struct InvalidOperationException { }
    public struct elString { }
    public struct elInt { }
}

namespace elsystem.drawing
{
    public struct Color { }
}

namespace elsystem.collections
{
    public struct Vector { }
}

namespace elsystem.windows.forms
{
    public struct Control { }
    public struct ContainerControl { }
    public struct Form { }
    public struct Button { }
    public struct CheckBox { }
    public struct RadioButton { }
    public struct ComboBox { }
    public struct Label { }
    public struct LinkLabel { }
    public struct TextBox { }
    public struct Panel { }
    public struct GroupBox { }
    public struct ListView { }
    public struct ListViewItem { }
    public struct ColumnHeader { }
    public struct NumericUpDown { }

    public struct DialogResult { public enum values { } }
    public struct DockStyle { public enum values { } }
    public struct BorderStyle { public enum values { None, FixedSingle, Fixed3D } }
    public struct ComboBoxStyle { public enum values { Simple, DropDown, DropDownList } }
    // Module1 stores these as the codes 0, 1 and 2 and reads them back as Left, Right and Center.
    public struct HorizontalAlignment { public enum values { Left, Right, Center } }
    public struct SortOrder { public enum values { None, Ascending, Descending } }

    public struct OnClickEventHandler { }
    public struct OnSelectedIndexChangedEventHandler { }
    public struct OnValueChangedEventHandler { }
    public struct OnLinkClickedEventHandler { }
}

namespace ELRte
{
    public struct IELRte { }
    public struct IELLoader { }
}

public struct HiddenMsgWindow { }
public struct NativeValue { }
public struct CTlsString { }
public struct NativeWindowHandle { }
public struct tagMSG { }
public struct HINSTANCE__ { }
public struct HICON__ { }
