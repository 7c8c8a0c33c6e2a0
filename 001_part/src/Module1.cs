/*
 * Connects natively laid-out control objects (forms, buttons, combo boxes, list views and others)
 * to managed Windows Forms peer objects. It reads and writes the native objects as raw memory at
 * fixed byte offsets. Each Attach*Peer method creates a managed peer, wraps it with
 * GlobalHandle.ToHandle and stores it with SetControlPeer. Most later calls recover the peer
 * through GetControlHandle and GlobalHandle.ToObject and forward the property to it. Form
 * properties are the exception: they are cached in native fields until a peer exists. Event
 * handlers are created lazily in the slot at offset 48, and the Handle*Message methods raise them
 * when an lParam code arrives.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security;
using static ELRte.NativeMethods;
using elsystem.windows.forms;
using ElObject = elsystem.Object;
using ElColor = elsystem.drawing.Color;
using WinForms = System.Windows.Forms;

internal unsafe partial class Module1
{
    [DllImport(Library, SetLastError = true, CallingConvention = CallingConvention.StdCall), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern uint FreeObject(ElObject* obj);

    [DllImport(Library, SetLastError = true, CallingConvention = CallingConvention.StdCall), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern void AssignObject(ElObject** target, ElObject* value);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    public static extern HiddenMsgWindow* GetHiddenMsgWindow(Control* control);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    [return: MarshalAs(UnmanagedType.U1)]
    public static extern bool IsFormShown(Form* form);

    /// <summary>
    /// Declared ThisCall, so the value pointer travels as the this pointer of a native member
    /// function, and the call yields a pointer to the characters held in that value.
    /// </summary>
    [DllImport(Library, SetLastError = true, CallingConvention = CallingConvention.ThisCall), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern sbyte* GetStringBuffer(NativeValue* value);

    /// <summary>
    /// Also ThisCall: value is the this pointer of the native string value that receives a copy of
    /// the NUL-terminated ANSI text.
    /// </summary>
    [DllImport(Library, SetLastError = true, CallingConvention = CallingConvention.ThisCall), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern NativeValue* CopyStringFromAnsi(NativeValue* value, sbyte* text);

    [DllImport(Library, SetLastError = true, CallingConvention = CallingConvention.Cdecl), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern void* AllocateMemory(uint size);

    [DllImport(Library, SetLastError = true, CallingConvention = CallingConvention.StdCall), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern void* LocalFree(void* memory);

    [DllImport(Library, SetLastError = true, CallingConvention = CallingConvention.Cdecl), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern void delete(void* p);

    [DllImport(Library, SetLastError = true, CallingConvention = CallingConvention.StdCall), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern uint RegisterWindowMessageA(sbyte* name);

    [DllImport(Library, SetLastError = true, CallingConvention = CallingConvention.Cdecl), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern int strcpy_s(sbyte* destination, uint size, sbyte* source);

    [DllImport(Library, SetLastError = true, CallingConvention = CallingConvention.Cdecl), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern void FreeMemory(void* p);

    [DllImport(Library, SetLastError = true, CallingConvention = CallingConvention.StdCall), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern int IsWindow(NativeWindowHandle* hWnd);

    [DllImport(Library, SetLastError = true, CallingConvention = CallingConvention.StdCall), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern int PostMessageA(NativeWindowHandle* hWnd, uint msg, uint wParam, int lParam);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    public static extern void* AllocateBuffer(uint size);

    [DllImport(Library, SetLastError = true, CallingConvention = CallingConvention.Cdecl), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern ELRte.IELRte* GetRuntime();

    [DllImport(Library, SetLastError = true, CallingConvention = CallingConvention.Cdecl), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern ELRte.IELLoader* GetLoader();

    [DllImport(Library, SetLastError = true, CallingConvention = CallingConvention.StdCall), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern void ReleaseEvent(elsystem.ELEvent* ev);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    public static extern void RaiseClickEvent(OnClickEventHandler* handler, ElObject* sender, elsystem.EventArgs* args);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    public static extern void* GetControlHandle(Control* control);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    public static extern void SetControlPeer(Control* control, void* peer);

    [DllImport(Library, SetLastError = true, CallingConvention = CallingConvention.StdCall), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern uint GetObjectRefCount(ElObject* obj);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    public static extern void RaiseSelectedIndexChanged(OnSelectedIndexChangedEventHandler* handler, ElObject* sender, elsystem.EventArgs* args);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    public static extern CTlsString* CreateTlsString();

    [DllImport(Library, SetLastError = true, CallingConvention = CallingConvention.StdCall), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern int TryGetArgumentError(sbyte* message, elsystem.ArgumentException** ppRetVal);

    [DllImport(Library, SetLastError = true, CallingConvention = CallingConvention.StdCall), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern uint GetObjectSize(ElObject* obj);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    public static extern void SetParentControl(Control* control, Control* parent);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    public static extern void SetHiddenMsgWindow(Control* control, HiddenMsgWindow* window);

    [DllImport(Library, SetLastError = true, CallingConvention = CallingConvention.StdCall), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern int TryGetNullError(sbyte* message, elsystem.NullObjectException** ppRetVal);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    public static extern HiddenMsgWindow* CloneHiddenMsgWindow(HiddenMsgWindow* window);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    public static extern void SetColorValue(ElColor* color, int argb);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    public static extern int GetColorValue(ElColor* color);

    [DllImport(Library, SetLastError = true, CallingConvention = CallingConvention.StdCall), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern void AddRefObject(ElObject* obj);

    [DllImport(Library, SetLastError = true, CallingConvention = CallingConvention.StdCall), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern void ResetObject(ElObject* obj);

    [DllImport(Library, SetLastError = true, CallingConvention = CallingConvention.StdCall), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern void ReleaseObject(ElObject* obj);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    public static extern ElColor* CreateColor(ElColor* p0, elsystem.nil_type* p1);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    public static extern OnClickEventHandler* CreateClickHandler(OnClickEventHandler* p0, elsystem.nil_type* p1);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    public static extern void DestroyClickHandler(OnClickEventHandler* p0);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    public static extern DockStyle* CreateDockStyle(DockStyle* p0, elsystem.nil_type* p1);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    public static extern Control* CreateControl(Control* p0, elsystem.nil_type* p1);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    public static extern ContainerControl* CreateContainerControl(ContainerControl* p0, elsystem.nil_type* p1);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    public static extern DialogResult* CreateDialogResult(DialogResult* p0, elsystem.nil_type* p1);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    public static extern Form* CreateForm(Form* p0, elsystem.nil_type* p1);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    public static extern void DestroyForm(Form* p0);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    public static extern BorderStyle* CreateBorderStyle(BorderStyle* p0, elsystem.nil_type* p1);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    public static extern Panel* CreatePanel(Panel* p0, elsystem.nil_type* p1);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    public static extern Button* CreateButton(Button* p0, elsystem.nil_type* p1);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    public static extern TextBox* CreateTextBox(TextBox* p0, elsystem.nil_type* p1);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    public static extern Label* CreateLabel(Label* p0, elsystem.nil_type* p1);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    public static extern OnSelectedIndexChangedEventHandler* CreateSelectedIndexHandler(OnSelectedIndexChangedEventHandler* p0, elsystem.nil_type* p1);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    public static extern void DestroySelectedIndexHandler(OnSelectedIndexChangedEventHandler* p0);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    public static extern ComboBoxStyle* CreateComboBoxStyle(ComboBoxStyle* p0, elsystem.nil_type* p1);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    public static extern ComboBox* CreateComboBox(ComboBox* p0, elsystem.nil_type* p1);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    public static extern CheckBox* CreateCheckBox(CheckBox* p0, elsystem.nil_type* p1);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    public static extern RadioButton* CreateRadioButton(RadioButton* p0, elsystem.nil_type* p1);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    public static extern GroupBox* CreateGroupBox(GroupBox* p0, elsystem.nil_type* p1);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    public static extern HorizontalAlignment* CreateHorizontalAlignment(HorizontalAlignment* p0, elsystem.nil_type* p1);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    public static extern ColumnHeader* CreateColumnHeader2(ColumnHeader* p0, elsystem.nil_type* p1);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    public static extern ListViewItem* CreateListViewItem(ListViewItem* p0, elsystem.nil_type* p1);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    public static extern SortOrder* CreateSortOrder(SortOrder* p0, elsystem.nil_type* p1);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    public static extern ListView* CreateListView(ListView* p0, elsystem.nil_type* p1);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    public static extern OnValueChangedEventHandler* CreateValueChangedHandler(OnValueChangedEventHandler* p0, elsystem.nil_type* p1);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    public static extern void DestroyValueChangedHandler(OnValueChangedEventHandler* p0);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    public static extern NumericUpDown* CreateNumericUpDown(NumericUpDown* p0, elsystem.nil_type* p1);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    public static extern OnLinkClickedEventHandler* CreateLinkClickedHandler(OnLinkClickedEventHandler* p0, elsystem.nil_type* p1);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    public static extern void DestroyLinkClickedHandler(OnLinkClickedEventHandler* p0);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    public static extern LinkLabel* CreateLinkLabel(LinkLabel* p0, elsystem.nil_type* p1);

    [DllImport(Library, SetLastError = true, CallingConvention = CallingConvention.StdCall), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern int GetMessageA(tagMSG* lpMsg, NativeWindowHandle* hWnd, uint wMsgFilterMin, uint wMsgFilterMax);

    [DllImport(Library, SetLastError = true, CallingConvention = CallingConvention.StdCall), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern HINSTANCE__* GetModuleHandleA(sbyte* moduleName);

    [DllImport(Library, SetLastError = true, CallingConvention = CallingConvention.StdCall), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern HICON__* LoadIconA(HINSTANCE__* instance, sbyte* iconName);

    [DllImport(Library, SetLastError = true, CallingConvention = CallingConvention.StdCall), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern int TranslateMessage(tagMSG* lpMsg);

    [DllImport(Library, SetLastError = true, CallingConvention = CallingConvention.StdCall), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern int MessageBoxA(NativeWindowHandle* hWnd, sbyte* text, sbyte* caption, uint type);

    [DllImport(Library, SetLastError = true, CallingConvention = CallingConvention.StdCall), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern void Sleep(uint milliseconds);

    [DllImport(Library, SetLastError = true, CallingConvention = CallingConvention.StdCall), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern int DispatchMessageA(tagMSG* lpMsg);

    [DllImport(Library, SetLastError = true, CallingConvention = CallingConvention.StdCall), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern int TryGetInvalidOperationError(sbyte* message, elsystem.InvalidOperationException** ppRetVal);

    [DllImport(Library, SetLastError = true, CallingConvention = CallingConvention.StdCall), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern int DestroyIcon(HICON__* icon);

    [DllImport(Library, SetLastError = true, CallingConvention = CallingConvention.Cdecl), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    [return: MarshalAs(UnmanagedType.U1)]
    public static extern bool IsNativeDllLoaded();

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    public static extern void RaiseLinkClicked(OnLinkClickedEventHandler* handler, ElObject* sender, elsystem.EventArgs* args);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    public static extern void SetListViewItemTag(ListViewItem* item, void* tag);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    public static extern void* GetListViewItemTag(ListViewItem* item);

    [DllImport(Library, SetLastError = true, CallingConvention = CallingConvention.StdCall), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern int TryGetStringError(sbyte* text, elsystem.elString** ppRetVal);

    [DllImport(Library, SetLastError = true, CallingConvention = CallingConvention.StdCall), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern int TryGetIntError(int value, elsystem.elInt** ppRetVal);

    [DllImport(Library, SetLastError = true, CallingConvention = CallingConvention.StdCall), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern int GetVectorSize(elsystem.collections.Vector** vector);

    [DllImport(Library, SetLastError = true, CallingConvention = CallingConvention.StdCall), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern void AddVectorItem(elsystem.collections.Vector* vector, ElObject* item);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    public static extern void RaiseValueChanged(OnValueChangedEventHandler* handler, ElObject* sender, elsystem.EventArgs* args);

    /// <summary>
    /// Each of the four Release*Handler wrappers differs only in its handler type. It reinterprets
    /// the handler as the common ELEvent base and hands it to ReleaseEvent, so every handler kind
    /// shares one release path.
    /// </summary>
    internal static void ReleaseClickHandler(OnClickEventHandler* handler)
    {
        ReleaseEvent((elsystem.ELEvent*)handler);
    }

    internal static void ReleaseSelectedIndexHandler(OnSelectedIndexChangedEventHandler* handler)
    {
        ReleaseEvent((elsystem.ELEvent*)handler);
    }

    internal static void ReleaseValueChangedHandler(OnValueChangedEventHandler* handler)
    {
        ReleaseEvent((elsystem.ELEvent*)handler);
    }

    internal static void ReleaseLinkClickedHandler(OnLinkClickedEventHandler* handler)
    {
        ReleaseEvent((elsystem.ELEvent*)handler);
    }

    /// <summary>
    /// Creates the managed peer and links the two sides. SetELHandle gives the peer the native
    /// object's address, and SetControlPeer stores a GlobalHandle to the peer in the native
    /// control. Every later GetControlHandle plus GlobalHandle.ToObject lookup depends on this step
    /// having run. It returns 1, the success code used throughout.
    /// </summary>
    internal static int AttachButtonPeer(Button* button)
    {
        AsyncButton peer = new AsyncButton();
        // The native address is passed as a uint, so the peer receives the pointer value cast to
        // 32 bits.
        peer.SetELHandle((uint)button);
        // The stored value is a GlobalHandle, not the peer itself. GlobalHandle.ToObject turns it
        // back into the same AsyncButton, which is how every button accessor finds its peer.
        SetControlPeer((Control*)button, GlobalHandle.ToHandle(peer));
        return 1;
    }

    /// <summary>
    /// The button-specific reset, reset-state and release calls add nothing of their own. They cast
    /// to the Control base and reuse the shared control routines, so any change there affects
    /// buttons too.
    /// </summary>
    internal static void ResetButtonControl(Button* button)
    {
        ResetControl((Control*)button);
    }

    internal static void ResetButtonState(Button* button)
    {
        ResetControlState((Control*)button);
    }

    internal static void ReleaseButtonControl(Button* button)
    {
        ReleaseControl((Control*)button);
    }

    /// <summary>
    /// Code 1 is the click notification for a button. Any other lParam is ignored. The button
    /// routes the click through CloseButtonForm instead of raising the handler directly, because a
    /// click may also have to close its form.
    /// </summary>
    internal static void HandleButtonMessage(Button* button, int lParam)
    {
        if (lParam == 1)
        {
            CloseButtonForm(button);
        }
    }

    /// <summary>
    /// Runs a button click. If the owning form is shown, the button's dialog result (offset 52) is
    /// first copied to the form. Then the click handler is raised. Finally, if the form is still
    /// shown and the result is non-zero, the form's peer is hidden and its wait handle is
    /// signalled. For example, a button holding result 1 on a shown form hides that form after its
    /// handler returns; a button holding 0 leaves the form up.
    /// </summary>
    internal static void CloseButtonForm(Button* button)
    {
        // IsFormShown returns a bool marshalled as one byte, and it is compared against this true
        // value.
        bool shown = true;
        Form* form = GetOwnerForm((Control*)button);
        // Copying the result before raising the handler lets the handler read the form's dialog
        // result and see the button's value already in place.
        if (shown == IsFormShown(form))
        {
            // Offset 52 of a button holds its dialog result as an int; SetButtonDialogResult and
            // GetButtonDialogResult use the same field.
            SetFormDialogResult(form, (DialogResult.values)(*(int*)((byte*)button + 52)));
        }
        // Offset 48 is the lazily created click handler slot. It stays null until
        // GetButtonClickHandler is called, so a button nobody subscribed to raises nothing.
        OnClickEventHandler* handler = *(OnClickEventHandler**)((byte*)button + 48);
        if (handler != null)
        {
            RaiseClickEvent(handler, (ElObject*)button, null);
        }
        // IsFormShown is asked again rather than reusing the first answer, so this step acts on
        // the state the click handler left behind.
        if (shown == IsFormShown(form) && *(int*)((byte*)button + 52) != 0)
        {
            // The peer is recovered from the form's stored GlobalHandle and cast to AsyncForm.
            // This branch runs only while IsFormShown reports the form as shown.
            AsyncForm peer = (AsyncForm)GlobalHandle.ToObject(GetControlHandle((Control*)form));
            peer.Visible = false;
            // Setting the wait handle releases whichever code is blocked on GetEventWaitHandle for
            // this form, after the peer has been made invisible.
            peer.GetEventWaitHandle().Set();
        }
        // The form pointer from GetOwnerForm is handed to FreeObject on every path through this
        // method, whether or not the form was shown.
        FreeObject((ElObject*)form);
    }

    /// <summary>
    /// Returns the button's click handler, creating it on first request. The handler is stored in
    /// the slot at offset 48, and the same slot is read when clicks are raised. Passing a null
    /// ppRetVal just forces the handler to exist. The same pattern is used for check boxes, radio
    /// buttons, combo boxes, list views, numeric up-downs and link labels.
    /// </summary>
    internal static int GetButtonClickHandler(Button* button, OnClickEventHandler** ppRetVal)
    {
        OnClickEventHandler** slot = (OnClickEventHandler**)((byte*)button + 48);
        // Creation happens only once. After the first call the slot is non-null and later calls
        // skip straight to handing it out.
        if (*slot == null)
        {
            // A result other than 1 means the handler could not be made. That code is returned
            // unchanged, and ppRetVal is left untouched.
            int result = NewClickHandler(slot);
            if (result != 1)
            {
                return result;
            }
        }
        if (ppRetVal != null)
        {
            // AssignObject writes the slot's handler into the caller's reference. The slot keeps
            // its own pointer, so the button still raises that handler afterwards.
            AssignObject((ElObject**)ppRetVal, (ElObject*)*slot);
        }
        return 1;
    }

    /// <summary>
    /// Only writes the native int at offset 52. No peer is consulted, so the value takes effect the
    /// next time CloseButtonForm reads it.
    /// </summary>
    internal static void SetButtonDialogResult(Button* button, DialogResult.values value)
    {
        *(int*)((byte*)button + 52) = (int)value;
    }

    internal static DialogResult.values GetButtonDialogResult(Button* button)
    {
        return (DialogResult.values)(*(int*)((byte*)button + 52));
    }

    /// <summary>
    /// Same attach pattern as buttons: an AsyncCheckBox peer is created, given the native address
    /// and registered through SetControlPeer.
    /// </summary>
    internal static int AttachCheckBoxPeer(CheckBox* checkBox)
    {
        AsyncCheckBox peer = new AsyncCheckBox();
        peer.SetELHandle((uint)checkBox);
        SetControlPeer((Control*)checkBox, GlobalHandle.ToHandle(peer));
        return 1;
    }

    internal static void ResetCheckBoxControl(CheckBox* checkBox)
    {
        ResetControl((Control*)checkBox);
    }

    internal static void ReleaseCheckBoxState(CheckBox* checkBox)
    {
        ReleaseControl((Control*)checkBox);
    }

    internal static void ReleaseCheckBoxControl(CheckBox* checkBox)
    {
        ReleaseControl((Control*)checkBox);
    }

    /// <summary>
    /// Code 1 means click for a check box; other lParam values are ignored. With no handler created
    /// at offset 48, the click goes unreported.
    /// </summary>
    internal static void HandleCheckBoxMessage(CheckBox* checkBox, int lParam)
    {
        if (lParam == 1)
        {
            OnClickEventHandler* handler = *(OnClickEventHandler**)((byte*)checkBox + 48);
            if (handler != null)
            {
                RaiseClickEvent(handler, (ElObject*)checkBox, null);
            }
        }
    }

    /// <summary>
    /// Raises the same handler as HandleCheckBoxMessage does for code 1, but with no code check.
    /// This is for callers that already know a click happened.
    /// </summary>
    internal static void RaiseCheckBoxClick(CheckBox* checkBox)
    {
        OnClickEventHandler* handler = *(OnClickEventHandler**)((byte*)checkBox + 48);
        if (handler != null)
        {
            RaiseClickEvent(handler, (ElObject*)checkBox, null);
        }
    }

    /// <summary>
    /// Lazy creation of the click handler at offset 48, identical to GetButtonClickHandler. Non-1
    /// codes from NewClickHandler are returned unchanged.
    /// </summary>
    internal static int GetCheckBoxClickHandler(CheckBox* checkBox, OnClickEventHandler** ppRetVal)
    {
        OnClickEventHandler** slot = (OnClickEventHandler**)((byte*)checkBox + 48);
        if (*slot == null)
        {
            int result = NewClickHandler(slot);
            if (result != 1)
            {
                return result;
            }
        }
        if (ppRetVal != null)
        {
            AssignObject((ElObject**)ppRetVal, (ElObject*)*slot);
        }
        return 1;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool GetCheckBoxChecked(CheckBox* checkBox)
    {
        // The checked state lives only in the managed peer. The native check box keeps no copy, so
        // a peer must already be attached.
        return ((AsyncCheckBox)GlobalHandle.ToObject(GetControlHandle((Control*)checkBox))).GetChecked();
    }

    internal static void SetCheckBoxChecked(CheckBox* checkBox, [MarshalAs(UnmanagedType.U1)] bool value)
    {
        ((AsyncCheckBox)GlobalHandle.ToObject(GetControlHandle((Control*)checkBox))).SetChecked(value);
    }

    /// <summary>
    /// Same attach pattern, with an AsyncComboBox peer.
    /// </summary>
    internal static int AttachComboBoxPeer(ComboBox* comboBox)
    {
        AsyncComboBox peer = new AsyncComboBox();
        peer.SetELHandle((uint)comboBox);
        SetControlPeer((Control*)comboBox, GlobalHandle.ToHandle(peer));
        return 1;
    }

    internal static void ResetComboBoxControl(ComboBox* comboBox)
    {
        ResetControl((Control*)comboBox);
    }

    internal static void ResetComboBoxState(ComboBox* comboBox)
    {
        ResetControlState((Control*)comboBox);
    }

    internal static void ReleaseComboBoxControl(ComboBox* comboBox)
    {
        ReleaseControl((Control*)comboBox);
    }

    /// <summary>
    /// Combo boxes answer code 2, the selection-changed notification, not the click code 1 used by
    /// buttons.
    /// </summary>
    internal static void HandleComboBoxMessage(ComboBox* comboBox, int lParam)
    {
        if (lParam == 2)
        {
            OnSelectedIndexChangedEventHandler* handler = *(OnSelectedIndexChangedEventHandler**)((byte*)comboBox + 48);
            if (handler != null)
            {
                RaiseSelectedIndexChanged(handler, (ElObject*)comboBox, null);
            }
        }
    }

    internal static void RaiseComboBoxSelection(ComboBox* comboBox)
    {
        OnSelectedIndexChangedEventHandler* handler = *(OnSelectedIndexChangedEventHandler**)((byte*)comboBox + 48);
        if (handler != null)
        {
            RaiseSelectedIndexChanged(handler, (ElObject*)comboBox, null);
        }
    }

    /// <summary>
    /// Lazily creates the selection handler at offset 48 through NewSelectedIndexHandler, then
    /// hands it out with AssignObject when ppRetVal is non-null.
    /// </summary>
    internal static int GetComboBoxSelectionHandler(ComboBox* comboBox, OnSelectedIndexChangedEventHandler** ppRetVal)
    {
        OnSelectedIndexChangedEventHandler** slot = (OnSelectedIndexChangedEventHandler**)((byte*)comboBox + 48);
        if (*slot == null)
        {
            int result = NewSelectedIndexHandler(slot);
            if (result != 1)
            {
                return result;
            }
        }
        if (ppRetVal != null)
        {
            AssignObject((ElObject**)ppRetVal, (ElObject*)*slot);
        }
        return 1;
    }

    /// <summary>
    /// The native ANSI text is turned into a managed string before the peer adds it as an item.
    /// </summary>
    internal static void AddComboBoxItem(ComboBox* comboBox, sbyte* value)
    {
        ((AsyncComboBox)GlobalHandle.ToObject(GetControlHandle((Control*)comboBox))).AddItem(new string(value));
    }

    /// <summary>
    /// The search runs on the peer. The returned index is whatever FindStringE reports; the
    /// exact-match variant below uses FindStringExactE instead.
    /// </summary>
    internal static int FindComboBoxItem(ComboBox* comboBox, sbyte* value)
    {
        return ((AsyncComboBox)GlobalHandle.ToObject(GetControlHandle((Control*)comboBox))).FindStringE(new string(value));
    }

    internal static int FindComboBoxItemExact(ComboBox* comboBox, sbyte* value)
    {
        return ((AsyncComboBox)GlobalHandle.ToObject(GetControlHandle((Control*)comboBox))).FindStringExactE(new string(value));
    }

    internal static int GetComboBoxSelectedIndex(ComboBox* comboBox)
    {
        return ((AsyncComboBox)GlobalHandle.ToObject(GetControlHandle((Control*)comboBox))).GetSelectedIndex();
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool GetComboBoxSorted(ComboBox* comboBox)
    {
        return ((AsyncComboBox)GlobalHandle.ToObject(GetControlHandle((Control*)comboBox))).GetSorted();
    }

    internal static void SetComboBoxSorted(ComboBox* comboBox, [MarshalAs(UnmanagedType.U1)] bool value)
    {
        ((AsyncComboBox)GlobalHandle.ToObject(GetControlHandle((Control*)comboBox))).SetSorted(value);
    }

    internal static sbyte* GetComboBoxSelectedText(ComboBox* comboBox)
    {
        // The selected text is copied into a temporary unmanaged ANSI block, because the native
        // caller needs a char pointer rather than a managed string.
        sbyte* text = (sbyte*)Marshal.StringToHGlobalAnsi(((AsyncComboBox)GlobalHandle.ToObject(GetControlHandle((Control*)comboBox))).GetSelectedText()).ToPointer();
        // The text is copied into a CTlsString, and the pointer handed back comes from that
        // buffer. It therefore stays readable after the temporary block is freed.
        CTlsString* buffer = CreateTlsString();
        AssignTlsString(buffer, text);
        // The HGlobal block is freed only after AssignTlsString has copied it. Freeing earlier
        // would hand a freed pointer to the copy.
        Marshal.FreeHGlobal((IntPtr)text);
        // The first field of the CTlsString is read as the character pointer and returned to the
        // native caller.
        return *(sbyte**)buffer;
    }

    internal static int GetComboBoxCount(ComboBox* comboBox)
    {
        return ((AsyncComboBox)GlobalHandle.ToObject(GetControlHandle((Control*)comboBox))).GetCount();
    }

    /// <summary>
    /// Maps the WinForms drop-down style to the native enum one case at a time. A style outside the
    /// three listed cases returns the default enum value.
    /// </summary>
    internal static ComboBoxStyle.values GetComboBoxDropDownStyle(ComboBox* comboBox)
    {
        ComboBoxStyle.values result = default(ComboBoxStyle.values);
        WinForms.ComboBoxStyle style = ((AsyncComboBox)GlobalHandle.ToObject(GetControlHandle((Control*)comboBox))).DropDownStyle;
        if (style == WinForms.ComboBoxStyle.Simple)
        {
            result = ComboBoxStyle.values.Simple;
        }
        else if (style == WinForms.ComboBoxStyle.DropDown)
        {
            result = ComboBoxStyle.values.DropDown;
        }
        else if (style == WinForms.ComboBoxStyle.DropDownList)
        {
            result = ComboBoxStyle.values.DropDownList;
        }
        return result;
    }

    /// <summary>
    /// A native style outside the three cases leaves the peer's DropDownStyle unchanged.
    /// </summary>
    internal static void SetComboBoxDropDownStyle(ComboBox* comboBox, ComboBoxStyle.values style)
    {
        AsyncComboBox peer = (AsyncComboBox)GlobalHandle.ToObject(GetControlHandle((Control*)comboBox));
        switch (style)
        {
            case ComboBoxStyle.values.Simple:
                peer.DropDownStyle = WinForms.ComboBoxStyle.Simple;
                break;
            case ComboBoxStyle.values.DropDown:
                peer.DropDownStyle = WinForms.ComboBoxStyle.DropDown;
                break;
            case ComboBoxStyle.values.DropDownList:
                peer.DropDownStyle = WinForms.ComboBoxStyle.DropDownList;
                break;
        }
    }

    /// <summary>
    /// Memory released here must have come from the matching native allocation, since the pointer
    /// goes straight to delete.
    /// </summary>
    internal static void FreeBlock(void* p)
    {
        delete(p);
    }

    internal static int GetContainerControlValue(ContainerControl** ppRetVal)
    {
        return 1;
    }

    /// <summary>
    /// Sets up the state shared by every container (forms, group boxes, panels). It first runs the
    /// plain control reset, then allocates a 16-byte block of four ints and stores it at offset 48.
    /// </summary>
    internal static void InitContainerControl(ContainerControl* container)
    {
        ResetControl((Control*)container);
        // 16 bytes holds four 32-bit ints, indexed 0 to 3 below.
        int* children = (int*)AllocateMemory(16u);
        if (children != null)
        {
            // Ints 1, 2 and 3 start at zero; int 0 keeps whatever AllocateMemory returned.
            children[1] = 0;
            children[2] = 0;
            children[3] = 0;
        }
        *(int**)((byte*)container + 48) = children;
    }

    /// <summary>
    /// Container reset goes through ResetControlState on the control base; the child block at
    /// offset 48 is not touched here.
    /// </summary>
    internal static void ResetContainerControl(ContainerControl* container)
    {
        ResetControlState((Control*)container);
    }

    internal static int GetControlValue(Control** ppRetVal)
    {
        return 1;
    }

    /// <summary>
    /// Clears the native object with ResetObject, then empties the tag slot at offset 44. An empty
    /// slot is what ReleaseControl and GetControlTag expect to find on a fresh control.
    /// </summary>
    internal static void ResetControl(Control* control)
    {
        ResetObject((ElObject*)control);
        *(ElObject**)((byte*)control + 44) = null;
    }

    /// <summary>
    /// Releases the object through ReleaseObject, then frees any tag at offset 44 and nulls the
    /// slot. A later release therefore finds the slot empty and frees nothing twice.
    /// </summary>
    internal static void ReleaseControl(Control* control)
    {
        ReleaseObject((ElObject*)control);
        ElObject* tag = *(ElObject**)((byte*)control + 44);
        // Controls that never had SetControlTag called keep a null slot from ResetControl, and
        // they skip the free.
        if (tag != null)
        {
            FreeObject(tag);
            *(ElObject**)((byte*)control + 44) = null;
        }
    }

    /// <summary>
    /// Uses the same three-step path as GetComboBoxSelectedText. The peer's text is copied to an
    /// HGlobal ANSI block, then into a CTlsString, and the block is freed. The pointer returned
    /// belongs to the thread-local buffer.
    /// </summary>
    internal static sbyte* GetControlText(Control* control)
    {
        sbyte* text = (sbyte*)Marshal.StringToHGlobalAnsi(AsyncControl.GetText(GlobalHandle.ToObject(GetControlHandle(control)))).ToPointer();
        CTlsString* buffer = CreateTlsString();
        AssignTlsString(buffer, text);
        Marshal.FreeHGlobal((IntPtr)text);
        return *(sbyte**)buffer;
    }

    /// <summary>
    /// Reads the colour as one packed ARGB int from the peer, then builds a new native colour
    /// object in ppRetVal to carry it.
    /// </summary>
    internal static int GetControlBackColor(Control* control, ElColor** ppRetVal)
    {
        int argb = AsyncControl.GetBackColor(GlobalHandle.ToObject(GetControlHandle(control)));
        // AllocateColor fills ppRetVal, and the new object is read back from there.
        AllocateColor(ppRetVal);
        ElColor* color = *ppRetVal;
        // If allocation left ppRetVal null, the value is dropped, yet the method still reports 1.
        if (color != null)
        {
            SetColorValue(color, argb);
        }
        return 1;
    }

    /// <summary>
    /// A null colour is ignored, so the peer keeps its current back colour. The same holds for
    /// SetControlForeColor.
    /// </summary>
    internal static void SetControlBackColor(Control* control, ElColor* color)
    {
        if (color != null)
        {
            AsyncControl.SetBackColor(GlobalHandle.ToObject(GetControlHandle(control)), GetColorValue(color));
        }
    }

    /// <summary>
    /// Fore colour mirrors GetControlBackColor: read ARGB from the peer, allocate a colour into
    /// ppRetVal, fill it if non-null.
    /// </summary>
    internal static int GetControlForeColor(Control* control, ElColor** ppRetVal)
    {
        int argb = AsyncControl.GetForeColor(GlobalHandle.ToObject(GetControlHandle(control)));
        AllocateColor(ppRetVal);
        ElColor* color = *ppRetVal;
        if (color != null)
        {
            SetColorValue(color, argb);
        }
        return 1;
    }

    internal static void SetControlForeColor(Control* control, ElColor* color)
    {
        if (color != null)
        {
            AsyncControl.SetForeColor(GlobalHandle.ToObject(GetControlHandle(control)), GetColorValue(color));
        }
    }

    /// <summary>
    /// Width and height getters and setters pass straight through to the peer's static AsyncControl
    /// helpers; nothing is cached natively.
    /// </summary>
    internal static int GetControlWidth(Control* control)
    {
        return AsyncControl.GetWidth(GlobalHandle.ToObject(GetControlHandle(control)));
    }

    internal static void SetControlWidth(Control* control, int width)
    {
        AsyncControl.SetWidth(GlobalHandle.ToObject(GetControlHandle(control)), width);
    }

    internal static int GetControlHeight(Control* control)
    {
        return AsyncControl.GetHeight(GlobalHandle.ToObject(GetControlHandle(control)));
    }

    internal static void SetControlHeight(Control* control, int height)
    {
        AsyncControl.SetHeight(GlobalHandle.ToObject(GetControlHandle(control)), height);
    }

    internal static void SetControlText(Control* control, sbyte* sText)
    {
        AsyncControl.SetText(GlobalHandle.ToObject(GetControlHandle(control)), new string(sText));
    }

    /// <summary>
    /// The two coordinates are packed into a System.Drawing.Point because AsyncControl.Location
    /// takes one point.
    /// </summary>
    internal static void SetControlLocation(Control* control, int x, int y)
    {
        System.Drawing.Point location = new System.Drawing.Point(x, y);
        AsyncControl.Location(GlobalHandle.ToObject(GetControlHandle(control)), location);
    }

    /// <summary>
    /// The peer's dock value is cast directly to the native enum. This works only while the native
    /// DockStyle values share the numbering AsyncControl uses.
    /// </summary>
    internal static DockStyle.values GetControlDock(Control* control)
    {
        return (DockStyle.values)AsyncControl.GetDock(GlobalHandle.ToObject(GetControlHandle(control)));
    }

    /// <summary>
    /// The reverse cast: the native dock enum is passed as its int value.
    /// </summary>
    internal static void SetControlDock(Control* control, DockStyle.values dockStyle)
    {
        AsyncControl.SetDock(GlobalHandle.ToObject(GetControlHandle(control)), (int)dockStyle);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool GetControlVisible(Control* control)
    {
        return AsyncControl.GetVisible(GlobalHandle.ToObject(GetControlHandle(control)));
    }

    internal static void SetControlVisible(Control* control, [MarshalAs(UnmanagedType.U1)] bool value)
    {
        AsyncControl.SetVisible(GlobalHandle.ToObject(GetControlHandle(control)), value);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool GetControlEnabled(Control* control)
    {
        return AsyncControl.GetEnabled(GlobalHandle.ToObject(GetControlHandle(control)));
    }

    internal static void SetControlEnabled(Control* control, [MarshalAs(UnmanagedType.U1)] bool value)
    {
        AsyncControl.SetEnabled(GlobalHandle.ToObject(GetControlHandle(control)), value);
    }

    /// <summary>
    /// Offset 40 holds the parent pointer. It is copied to the caller with AssignObject, and a
    /// parentless control yields null.
    /// </summary>
    internal static int GetControlParent(Control* control, Control** ppRetVal)
    {
        AssignObject((ElObject**)ppRetVal, *(ElObject**)((byte*)control + 40));
        return 1;
    }

    internal static void HandleControlMessage(Control* control, int lParam)
    {
    }

    /// <summary>
    /// Stores the tag in the slot at offset 44. This is the slot that ResetControl empties and
    /// ReleaseControl frees.
    /// </summary>
    internal static void SetControlTag(Control* control, ElObject* value)
    {
        AssignObject((ElObject**)((byte*)control + 44), value);
    }

    /// <summary>
    /// Copies the tag at offset 44 to the caller. It reports 1 even when no tag was set and the
    /// copied value is null.
    /// </summary>
    internal static int GetControlTag(Control* control, ElObject** ppRetVal)
    {
        AssignObject(ppRetVal, *(ElObject**)((byte*)control + 44));
        return 1;
    }

    /// <summary>
    /// Thin wrapper so callers use the ANSI GetMessageA without naming it. Arguments and result
    /// pass through unchanged.
    /// </summary>
    internal static int GetMessage(tagMSG* lpMsg, NativeWindowHandle* hWnd, uint wMsgFilterMin, uint wMsgFilterMax)
    {
        return GetMessageA(lpMsg, hWnd, wMsgFilterMin, wMsgFilterMax);
    }

    /// <summary>
    /// Thin wrapper over DispatchMessageA with the result returned unchanged.
    /// </summary>
    internal static int DispatchMessage(tagMSG* lpMsg)
    {
        return DispatchMessageA(lpMsg);
    }

    /// <summary>
    /// Asks the form's peer to close. A form with no peer yet is left alone, so this is safe to
    /// call before the form was ever shown.
    /// </summary>
    internal static void CloseFormPeer(Form* form)
    {
        AsyncForm peer = (AsyncForm)GlobalHandle.ToObject(GetControlHandle((Control*)form));
        if (peer != null)
        {
            peer._Close();
        }
    }

    /// <summary>
    /// Prepares a native form before any peer exists. It runs the container setup, clears the byte
    /// at offset 52, sets the enabled flag at offset 116 to 1, and allocates default back and fore
    /// colours at offsets 108 and 112.
    /// </summary>
    internal static void InitForm(Form* form)
    {
        // This also clears the tag slot and fills the child block at offset 48, so a form shares
        // that state with panels and group boxes.
        InitContainerControl((ContainerControl*)form);
        *(sbyte*)((byte*)form + 52) = 0;
        *(sbyte*)((byte*)form + 116) = 1;
        // The back colour starts as -986896, which is 0xFFF0F0F0: alpha 255 with red, green and
        // blue each 240.
        ElColor** backColor = (ElColor**)((byte*)form + 108);
        AllocateColor(backColor);
        // SetColorValue receives the object AllocateColor wrote, so the allocation must succeed
        // before this point.
        SetColorValue(*backColor, -986896);
        ElColor** foreColor = (ElColor**)((byte*)form + 112);
        AllocateColor(foreColor);
        // -16777216 is 0xFF000000: alpha 255 with red, green and blue all 0.
        SetColorValue(*foreColor, -16777216);
    }

    /// <summary>
    /// Shuts down a live form peer and waits for it. CanClose is set first, then a message is
    /// posted to the peer's window, then the peer's thread is joined. The method must not run on
    /// that peer thread, or Join would wait on itself. The container state is reset afterwards
    /// whether or not a peer existed.
    /// </summary>
    internal static void DisposeFormPeer(Form* form)
    {
        AsyncForm peer = (AsyncForm)GlobalHandle.ToObject(GetControlHandle((Control*)form));
        if (peer != null)
        {
            // The thread and window handle are read before anything changes, so they still
            // describe the running peer.
            System.Threading.Thread thread = peer.GetThread();
            NativeWindowHandle* window = peer.GetWindowHandle();
            // CanClose is set before the message is posted, so the peer sees it set when the
            // message is handled.
            peer.CanClose = true;
            // 1025 lies in the range that starts at WM_USER (0x0400). PostMessageA queues it
            // without waiting, and Join below provides the wait.
            PostMessageA(window, 1025u, 0u, 0);
            // Blocks until the peer's thread has ended, so the container reset below never runs
            // while that thread still uses the form.
            thread.Join();
        }
        ResetContainerControl((ContainerControl*)form);
    }

    /// <summary>
    /// Drops both cached colour references by assigning null into offsets 108 and 112, then
    /// disposes the container state.
    /// </summary>
    internal static void ResetFormColors(Form* form)
    {
        AssignObject((ElObject**)((byte*)form + 108), null);
        AssignObject((ElObject**)((byte*)form + 112), null);
        DisposeContainerControl((ContainerControl*)form);
    }

    /// <summary>
    /// The form's dialog result sits at offset 56, separate from a button's result at offset 52.
    /// CloseButtonForm copies from one to the other.
    /// </summary>
    internal static void SetFormDialogResult(Form* form, DialogResult.values value)
    {
        *(int*)((byte*)form + 56) = (int)value;
    }

    internal static DialogResult.values GetFormDialogResult(Form* form)
    {
        return (DialogResult.values)(*(int*)((byte*)form + 56));
    }

    /// <summary>
    /// Form getters start from the cached native field and switch to the peer's live value only
    /// when a peer exists. For example, a dock set before showing is read from offset 60, and
    /// afterwards from the peer.
    /// </summary>
    internal static DockStyle.values GetFormDock(Form* form)
    {
        // Offset 60 is the cached dock value written by SetFormDock while no peer exists.
        int dock = *(int*)((byte*)form + 60);
        if ((AsyncForm)GlobalHandle.ToObject(GetControlHandle((Control*)form)) != null)
        {
            dock = (int)GetControlDock((Control*)form);
        }
        return (DockStyle.values)dock;
    }

    /// <summary>
    /// Offset 64 caches the height and offset 68 caches the width, under the same rule as the dock.
    /// </summary>
    internal static int GetFormHeight(Form* form)
    {
        int height = *(int*)((byte*)form + 64);
        if ((AsyncForm)GlobalHandle.ToObject(GetControlHandle((Control*)form)) != null)
        {
            height = GetControlHeight((Control*)form);
        }
        return height;
    }

    /// <summary>
    /// The cached text lives in a native string value at offset 72. Once a peer exists, the text
    /// comes from the peer through the thread-local buffer instead.
    /// </summary>
    internal static sbyte* GetFormText(Form* form)
    {
        sbyte* text = GetStringBuffer((NativeValue*)((byte*)form + 72));
        if ((AsyncForm)GlobalHandle.ToObject(GetControlHandle((Control*)form)) != null)
        {
            text = GetControlText((Control*)form);
        }
        return text;
    }

    internal static int GetFormWidth(Form* form)
    {
        int width = *(int*)((byte*)form + 68);
        if ((AsyncForm)GlobalHandle.ToObject(GetControlHandle((Control*)form)) != null)
        {
            width = GetControlWidth((Control*)form);
        }
        return width;
    }

    /// <summary>
    /// Every Set* form method stores into the native fields while there is no peer and forwards to
    /// the peer once there is one. The location is cached as x at offset 100 and y at offset 104.
    /// </summary>
    internal static void SetFormLocation(Form* form, int x, int y)
    {
        if ((AsyncForm)GlobalHandle.ToObject(GetControlHandle((Control*)form)) != null)
        {
            SetControlLocation((Control*)form, x, y);
        }
        else
        {
            *(int*)((byte*)form + 100) = x;
            *(int*)((byte*)form + 104) = y;
        }
    }

    internal static void SetFormDock(Form* form, DockStyle.values dockStyle)
    {
        if ((AsyncForm)GlobalHandle.ToObject(GetControlHandle((Control*)form)) != null)
        {
            SetControlDock((Control*)form, dockStyle);
        }
        else
        {
            *(int*)((byte*)form + 60) = (int)dockStyle;
        }
    }

    internal static void SetFormHeight(Form* form, int height)
    {
        if ((AsyncForm)GlobalHandle.ToObject(GetControlHandle((Control*)form)) != null)
        {
            SetControlHeight((Control*)form, height);
        }
        else
        {
            *(int*)((byte*)form + 64) = height;
        }
    }

    /// <summary>
    /// Before a peer exists, the ANSI text is copied into the native string value at offset 72,
    /// where GetFormText reads it back.
    /// </summary>
    internal static void SetFormText(Form* form, sbyte* sText)
    {
        if ((AsyncForm)GlobalHandle.ToObject(GetControlHandle((Control*)form)) != null)
        {
            SetControlText((Control*)form, sText);
        }
        else
        {
            CopyStringFromAnsi((NativeValue*)((byte*)form + 72), sText);
        }
    }

    internal static void SetFormWidth(Form* form, int width)
    {
        if ((AsyncForm)GlobalHandle.ToObject(GetControlHandle((Control*)form)) != null)
        {
            SetControlWidth((Control*)form, width);
        }
        else
        {
            *(int*)((byte*)form + 68) = width;
        }
    }

    /// <summary>
    /// The back colour comes from the peer when one exists, or else from the cached colour object
    /// at offset 108, copied with AssignObject.
    /// </summary>
    internal static int GetFormBackColor(Form* form, ElColor** ppRetVal)
    {
        if ((AsyncForm)GlobalHandle.ToObject(GetControlHandle((Control*)form)) != null)
        {
            GetControlBackColor((Control*)form, ppRetVal);
        }
        else
        {
            AssignObject((ElObject**)ppRetVal, *(ElObject**)((byte*)form + 108));
        }
        return 1;
    }

    internal static int GetFormForeColor(Form* form, ElColor** ppRetVal)
    {
        if ((AsyncForm)GlobalHandle.ToObject(GetControlHandle((Control*)form)) != null)
        {
            GetControlForeColor((Control*)form, ppRetVal);
        }
        else
        {
            AssignObject((ElObject**)ppRetVal, *(ElObject**)((byte*)form + 112));
        }
        return 1;
    }

    /// <summary>
    /// A form with no peer reports false. Nothing caches visibility natively, so only a live peer
    /// can report the form as visible.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool GetFormVisible(Form* form)
    {
        bool visible;
        if ((AsyncForm)GlobalHandle.ToObject(GetControlHandle((Control*)form)) != null)
        {
            visible = GetControlVisible((Control*)form);
        }
        else
        {
            visible = false;
        }
        return visible;
    }

    /// <summary>
    /// With a peer, the value is forwarded. Without one, true hands the form to ShowForm, and false
    /// does nothing, because there is nothing to hide yet.
    /// </summary>
    internal static void SetFormVisible(Form* form, [MarshalAs(UnmanagedType.U1)] bool value)
    {
        // Fixed at true so that value is compared against it; only a request to show reaches
        // ShowForm.
        bool show = true;
        if ((AsyncForm)GlobalHandle.ToObject(GetControlHandle((Control*)form)) != null)
        {
            SetControlVisible((Control*)form, value);
        }
        else if (show == value)
        {
            ShowForm(form);
        }
    }

    /// <summary>
    /// Without a peer, the enabled state is the byte at offset 116. InitForm sets it to 1, so a new
    /// form reads as enabled.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool GetFormEnabled(Form* form)
    {
        bool enabled;
        if ((AsyncForm)GlobalHandle.ToObject(GetControlHandle((Control*)form)) != null)
        {
            enabled = GetControlEnabled((Control*)form);
        }
        else
        {
            enabled = *((byte*)form + 116) != 0;
        }
        return enabled;
    }

    /// <summary>
    /// The cached flag at offset 116 is written as a bool, matching the byte-wise read in
    /// GetFormEnabled.
    /// </summary>
    internal static void SetFormEnabled(Form* form, [MarshalAs(UnmanagedType.U1)] bool value)
    {
        if ((AsyncForm)GlobalHandle.ToObject(GetControlHandle((Control*)form)) != null)
        {
            SetControlEnabled((Control*)form, value);
        }
        else
        {
            *(bool*)((byte*)form + 116) = value;
        }
    }

    /// <summary>
    /// The cached back colour at offset 108 is replaced through AssignObject. Unlike
    /// SetControlBackColor, a null colour is stored here when there is no peer.
    /// </summary>
    internal static void SetFormBackColor(Form* form, ElColor* color)
    {
        if ((AsyncForm)GlobalHandle.ToObject(GetControlHandle((Control*)form)) != null)
        {
            SetControlBackColor((Control*)form, color);
        }
        else
        {
            AssignObject((ElObject**)((byte*)form + 108), (ElObject*)color);
        }
    }

    internal static void SetFormForeColor(Form* form, ElColor* color)
    {
        if ((AsyncForm)GlobalHandle.ToObject(GetControlHandle((Control*)form)) != null)
        {
            SetControlForeColor((Control*)form, color);
        }
        else
        {
            AssignObject((ElObject**)((byte*)form + 112), (ElObject*)color);
        }
    }

    /// <summary>
    /// Top-most goes to the peer's TopMost property when a peer exists, or else to the byte at
    /// offset 53.
    /// </summary>
    internal static void SetFormTopMost(Form* form, [MarshalAs(UnmanagedType.U1)] bool bOnTop)
    {
        AsyncForm peer = (AsyncForm)GlobalHandle.ToObject(GetControlHandle((Control*)form));
        if (peer != null)
        {
            peer.TopMost = bOnTop;
        }
        else
        {
            *(bool*)((byte*)form + 53) = bOnTop;
        }
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool GetFormTopMost(Form* form)
    {
        // The cached byte at offset 53 is read first and then overridden by the peer's live value,
        // so the result is the cache only while no peer exists.
        bool topMost = *((byte*)form + 53) != 0;
        AsyncForm peer = (AsyncForm)GlobalHandle.ToObject(GetControlHandle((Control*)form));
        if (peer != null)
        {
            topMost = peer.TopMost;
        }
        return topMost;
    }

    /// <summary>
    /// Packs four channel values into one ARGB int with alpha in the top byte. Example: a=255, r=1,
    /// g=2, b=3 gives (1 | 0xFF00) &lt;&lt; 16 = 0xFF010000, then OR 0x0200 and 3, giving
    /// 0xFF010203.
    /// </summary>
    internal static int MakeArgbColor(int a, int r, int g, int b)
    {
        // r is masked to 8 bits. a is not masked, but after the two shifts any bits of a above its
        // low byte move past bit 31 and are lost.
        int color = (r & 255 | a << 8) << 16;
        color = color | (g & 255) << 8;
        // Masking g and b to 8 bits keeps an out-of-range channel from spilling into its
        // neighbour; b=256 contributes 0.
        return b & 255 | color;
    }

    /// <summary>
    /// Unpacks an ARGB int into its four channels. Alpha uses an unsigned shift so that a negative
    /// colour such as 0xFF010203 yields 255 rather than -1. The other channels are masked to 0..255
    /// after an ordinary shift.
    /// </summary>
    internal static void SplitArgbColor(int* a, int* r, int* g, int* b, int color)
    {
        *a = (int)((uint)color >> 24);
        *r = color >> 16 & 255;
        *g = color >> 8 & 255;
        *b = color & 255;
    }

    /// <summary>
    /// A color object keeps its ARGB value little-endian at offset 28: blue is byte 28, green byte
    /// 29, red byte 30 and alpha byte 31. Example: a value of 0xFF010203 reads back as alpha 255
    /// here.
    /// </summary>
    internal static int GetColorAlpha(ElColor* color)
    {
        return *((byte*)color + 31);
    }

    internal static int GetColorBlue(ElColor* color)
    {
        // The 16-bit read at offset 28 masked with 255 yields byte 28 alone, which is blue.
        return *(short*)((byte*)color + 28) & 255;
    }

    /// <summary>
    /// Shifting the int at offset 28 right by 8 and masking with 255 isolates byte 29, which is
    /// green.
    /// </summary>
    internal static int GetColorGreen(ElColor* color)
    {
        return *(int*)((byte*)color + 28) >> 8 & 255;
    }

    internal static int GetColorRed(ElColor* color)
    {
        // Shifting the int at offset 28 right by 16 and masking with 255 yields byte 30, which is
        // red.
        return *(int*)((byte*)color + 28) >> 16 & 255;
    }

    /// <summary>
    /// Colour reset, add-ref and release delegate to the generic object routines; a colour keeps no
    /// extra native state to free.
    /// </summary>
    internal static void ResetColor(ElColor* color)
    {
        ResetObject((ElObject*)color);
    }

    internal static void AddRefColor(ElColor* color)
    {
        AddRefObject((ElObject*)color);
    }

    internal static void ReleaseColor(ElColor* color)
    {
        ReleaseObject((ElObject*)color);
    }

    /// <summary>
    /// Group boxes use the same attach pattern, and their init, reset and dispose use the shared
    /// container routines.
    /// </summary>
    internal static int AttachGroupBoxPeer(GroupBox* groupBox)
    {
        AsyncGroupBox peer = new AsyncGroupBox();
        peer.SetELHandle((uint)groupBox);
        SetControlPeer((Control*)groupBox, GlobalHandle.ToHandle(peer));
        return 1;
    }

    internal static void InitGroupBox(GroupBox* groupBox)
    {
        InitContainerControl((ContainerControl*)groupBox);
    }

    internal static void ResetGroupBox(GroupBox* groupBox)
    {
        ResetContainerControl((ContainerControl*)groupBox);
    }

    internal static void DisposeGroupBox(GroupBox* groupBox)
    {
        DisposeContainerControl((ContainerControl*)groupBox);
    }

    internal static int AttachLabelPeer(Label* label)
    {
        AsyncLabel peer = new AsyncLabel();
        peer.SetELHandle((uint)label);
        SetControlPeer((Control*)label, GlobalHandle.ToHandle(peer));
        return 1;
    }

    internal static void ResetLabelControl(Label* label)
    {
        ResetControl((Control*)label);
    }

    internal static void ResetLabelState(Label* label)
    {
        ResetControlState((Control*)label);
    }

    internal static void ReleaseLabelControl(Label* label)
    {
        ReleaseControl((Control*)label);
    }

    /// <summary>
    /// A link label attaches an AsyncLinkLabel peer. Its reset and release steps go through the
    /// Label wrappers, which in turn reach the Control base.
    /// </summary>
    internal static int AttachLinkLabelPeer(LinkLabel* linkLabel)
    {
        AsyncLinkLabel peer = new AsyncLinkLabel();
        peer.SetELHandle((uint)linkLabel);
        SetControlPeer((Control*)linkLabel, GlobalHandle.ToHandle(peer));
        return 1;
    }

    internal static void ResetLinkLabelControl(LinkLabel* linkLabel)
    {
        ResetLabelControl((Label*)linkLabel);
    }

    internal static void ResetLinkLabelState(LinkLabel* linkLabel)
    {
        ResetLabelState((Label*)linkLabel);
    }

    internal static void ReleaseLinkLabelControl(LinkLabel* linkLabel)
    {
        ReleaseLabelControl((Label*)linkLabel);
    }

    /// <summary>
    /// The link colour is read from the peer as ARGB and placed in a newly allocated native colour
    /// written to ppRetVal.
    /// </summary>
    internal static int GetLinkColor(LinkLabel* linkLabel, ElColor** ppRetVal)
    {
        int argb = ((AsyncLinkLabel)GlobalHandle.ToObject(GetControlHandle((Control*)linkLabel))).GetLinkColor();
        AllocateColor(ppRetVal);
        SetColorValue(*ppRetVal, argb);
        return 1;
    }

    internal static int GetVisitedLinkColor(LinkLabel* linkLabel, ElColor** ppRetVal)
    {
        int argb = ((AsyncLinkLabel)GlobalHandle.ToObject(GetControlHandle((Control*)linkLabel))).GetVisitedLinkColor();
        AllocateColor(ppRetVal);
        SetColorValue(*ppRetVal, argb);
        return 1;
    }

    /// <summary>
    /// A null colour is ignored, leaving the peer's link colour unchanged. SetVisitedLinkColor
    /// follows the same rule.
    /// </summary>
    internal static void SetLinkColor(LinkLabel* linkLabel, ElColor* value)
    {
        AsyncLinkLabel peer = (AsyncLinkLabel)GlobalHandle.ToObject(GetControlHandle((Control*)linkLabel));
        if (value != null)
        {
            int argb = GetColorValue(value);
            peer.SetLinkColor(argb);
        }
    }

    internal static void SetVisitedLinkColor(LinkLabel* linkLabel, ElColor* value)
    {
        AsyncLinkLabel peer = (AsyncLinkLabel)GlobalHandle.ToObject(GetControlHandle((Control*)linkLabel));
        if (value != null)
        {
            int argb = GetColorValue(value);
            peer.SetVisitedLinkColor(argb);
        }
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool GetLinkVisited(LinkLabel* linkLabel)
    {
        return ((AsyncLinkLabel)GlobalHandle.ToObject(GetControlHandle((Control*)linkLabel))).GetVisited();
    }

    internal static void SetLinkVisited(LinkLabel* linkLabel, [MarshalAs(UnmanagedType.U1)] bool value)
    {
        ((AsyncLinkLabel)GlobalHandle.ToObject(GetControlHandle((Control*)linkLabel))).SetVisited(value);
    }

    /// <summary>
    /// Code 1 means the link was clicked. The handler in slot 48 is a link-clicked handler, raised
    /// through RaiseLinkClicked instead of RaiseClickEvent.
    /// </summary>
    internal static void HandleLinkLabelMessage(LinkLabel* linkLabel, int lParam)
    {
        if (lParam == 1)
        {
            OnLinkClickedEventHandler* handler = *(OnLinkClickedEventHandler**)((byte*)linkLabel + 48);
            if (handler != null)
            {
                RaiseLinkClicked(handler, (ElObject*)linkLabel, null);
            }
        }
    }

    internal static void RaiseLinkLabelClick(LinkLabel* linkLabel)
    {
        OnLinkClickedEventHandler* handler = *(OnLinkClickedEventHandler**)((byte*)linkLabel + 48);
        if (handler != null)
        {
            RaiseLinkClicked(handler, (ElObject*)linkLabel, null);
        }
    }

    /// <summary>
    /// Lazily creates the link-clicked handler at offset 48 through NewLinkClickedHandler and hands
    /// it out when ppRetVal is non-null.
    /// </summary>
    internal static int GetLinkClickedHandler(LinkLabel* linkLabel, OnLinkClickedEventHandler** ppRetVal)
    {
        OnLinkClickedEventHandler** slot = (OnLinkClickedEventHandler**)((byte*)linkLabel + 48);
        if (*slot == null)
        {
            int result = NewLinkClickedHandler(slot);
            if (result != 1)
            {
                return result;
            }
        }
        if (ppRetVal != null)
        {
            AssignObject((ElObject**)ppRetVal, (ElObject*)*slot);
        }
        return 1;
    }

    internal static void AddRefColumnHeader(ColumnHeader* header)
    {
        AddRefObject((ElObject*)header);
    }

    internal static void ResetColumnHeader(ColumnHeader* header)
    {
        ResetObject((ElObject*)header);
    }

    /// <summary>
    /// The header owns the text buffer at offset 28. That buffer is freed before the object itself
    /// is released.
    /// </summary>
    internal static void ReleaseColumnHeader(ColumnHeader* header)
    {
        FreeMemory(*(void**)((byte*)header + 28));
        ReleaseObject((ElObject*)header);
    }

    /// <summary>
    /// Returns the header's own buffer, not a copy. The pointer stays valid only until the next
    /// SetColumnHeaderText or ReleaseColumnHeader frees it.
    /// </summary>
    internal static sbyte* GetColumnHeaderText(ColumnHeader* header)
    {
        return *(sbyte**)((byte*)header + 28);
    }

    /// <summary>
    /// Column header alignment and width live only in the native fields at offsets 32 and 36;
    /// CreateColumnHeader reads them when the WinForms header is built.
    /// </summary>
    internal static HorizontalAlignment.values GetColumnHeaderAlignment(ColumnHeader* header)
    {
        return (HorizontalAlignment.values)(*(int*)((byte*)header + 32));
    }

    internal static int GetColumnHeaderWidth(ColumnHeader* header)
    {
        return *(int*)((byte*)header + 36);
    }

    /// <summary>
    /// Replaces the header text with a fresh copy. The old buffer is freed first, the new length is
    /// measured, a buffer of that size is allocated, and the text is copied in. sText must be a
    /// non-null, NUL-terminated string.
    /// </summary>
    internal static void SetColumnHeaderText(ColumnHeader* header, sbyte* sText)
    {
        // Any pointer earlier obtained from GetColumnHeaderText is invalid after this free.
        FreeMemory(*(void**)((byte*)header + 28));
        sbyte* end = sText;
        // Scans to the terminating NUL to measure the text.
        while (*end != 0)
        {
            end++;
        }
        // The size counts the terminator. For "Name", end - sText is 4, so size is 5.
        int size = (int)(end - sText + 1);
        void* buffer = AllocateBuffer((uint)size);
        *(void**)((byte*)header + 28) = buffer;
        // strcpy_s receives the same size as the allocation, so the copy fits exactly, terminator
        // included.
        strcpy_s((sbyte*)buffer, (uint)size, sText);
    }

    internal static void SetColumnHeaderAlignment(ColumnHeader* header, HorizontalAlignment.values eTextAlign)
    {
        *(int*)((byte*)header + 32) = (int)eTextAlign;
    }

    internal static void SetColumnHeaderWidth(ColumnHeader* header, int nWidth)
    {
        *(int*)((byte*)header + 36) = nWidth;
    }

    internal static void AddRefListViewItem(ListViewItem* item)
    {
        AddRefObject((ElObject*)item);
    }

    internal static void ResetListViewItem(ListViewItem* item)
    {
        ResetObject((ElObject*)item);
    }

    internal static void ReleaseListViewItem(ListViewItem* item)
    {
        ReleaseObject((ElObject*)item);
    }

    /// <summary>
    /// A native list view item holds, as its tag, a GlobalHandle to a WinForms ListViewItem. The
    /// index is read from that managed item.
    /// </summary>
    internal static int GetListViewItemIndex(ListViewItem* item)
    {
        return ((WinForms.ListViewItem)GlobalHandle.ToObject(GetListViewItemTag(item))).Index;
    }

    /// <summary>
    /// List views attach an AsyncListView peer with the same pattern as the other controls.
    /// </summary>
    internal static int AttachListViewPeer(ListView* listView)
    {
        AsyncListView peer = new AsyncListView();
        peer.SetELHandle((uint)listView);
        SetControlPeer((Control*)listView, GlobalHandle.ToHandle(peer));
        return 1;
    }

    internal static void ResetListViewControl(ListView* listView)
    {
        ResetControl((Control*)listView);
    }

    internal static void ResetListViewState(ListView* listView)
    {
        ResetControlState((Control*)listView);
    }

    internal static void ReleaseListViewControl(ListView* listView)
    {
        ReleaseControl((Control*)listView);
    }

    /// <summary>
    /// Builds a WinForms ColumnHeader from the native header's text at offset 28, width at offset
    /// 36 and alignment at offset 32.
    /// </summary>
    internal static WinForms.ColumnHeader CreateColumnHeader(ColumnHeader* col)
    {
        WinForms.ColumnHeader header = new WinForms.ColumnHeader();
        header.Text = new string(*(sbyte**)((byte*)col + 28));
        header.Width = *(int*)((byte*)col + 36);
        // Codes 0, 1 and 2 map to Left, Right and Center. Any other value leaves TextAlign as the
        // new header had it.
        switch (*(int*)((byte*)col + 32))
        {
            case 0:
                header.TextAlign = WinForms.HorizontalAlignment.Left;
                break;
            case 1:
                header.TextAlign = WinForms.HorizontalAlignment.Right;
                break;
            case 2:
                header.TextAlign = WinForms.HorizontalAlignment.Center;
                break;
        }
        return header;
    }

    /// <summary>
    /// Clearing happens on the peer through AsyncListView.Clear.
    /// </summary>
    internal static void ClearListView(ListView* listView)
    {
        ((AsyncListView)GlobalHandle.ToObject(GetControlHandle((Control*)listView))).Clear();
    }

    internal static int GetListViewMaxRows(ListView* listView)
    {
        return ((AsyncListView)GlobalHandle.ToObject(GetControlHandle((Control*)listView))).GetMaxNumberOfRows();
    }

    internal static void SetListViewMaxRows(ListView* listView, int rows)
    {
        ((AsyncListView)GlobalHandle.ToObject(GetControlHandle((Control*)listView))).SetMaxNumberOfRows(rows);
    }

    internal static int GetListViewRowCount(ListView* listView)
    {
        return ((AsyncListView)GlobalHandle.ToObject(GetControlHandle((Control*)listView))).RowsCount();
    }

    internal static int GetListViewColumnCount(ListView* listView)
    {
        return ((AsyncListView)GlobalHandle.ToObject(GetControlHandle((Control*)listView))).ColumnsCount();
    }

    /// <summary>
    /// Lazily creates the list view's selection handler at offset 48, as
    /// GetComboBoxSelectionHandler does for combo boxes.
    /// </summary>
    internal static int GetListViewSelectionHandler(ListView* listView, OnSelectedIndexChangedEventHandler** ppRetVal)
    {
        OnSelectedIndexChangedEventHandler** slot = (OnSelectedIndexChangedEventHandler**)((byte*)listView + 48);
        if (*slot == null)
        {
            int result = NewSelectedIndexHandler(slot);
            if (result != 1)
            {
                return result;
            }
        }
        if (ppRetVal != null)
        {
            AssignObject((ElObject**)ppRetVal, (ElObject*)*slot);
        }
        return 1;
    }

    /// <summary>
    /// Like combo boxes, list views answer code 2, the selection-changed notification.
    /// </summary>
    internal static void HandleListViewMessage(ListView* listView, int lParam)
    {
        if (lParam == 2)
        {
            OnSelectedIndexChangedEventHandler* handler = *(OnSelectedIndexChangedEventHandler**)((byte*)listView + 48);
            if (handler != null)
            {
                RaiseSelectedIndexChanged(handler, (ElObject*)listView, null);
            }
        }
    }

    internal static void RaiseListViewSelection(ListView* listView)
    {
        OnSelectedIndexChangedEventHandler* handler = *(OnSelectedIndexChangedEventHandler**)((byte*)listView + 48);
        if (handler != null)
        {
            RaiseSelectedIndexChanged(handler, (ElObject*)listView, null);
        }
    }

    /// <summary>
    /// Maps the native sort order to WinForms and pushes it to the peer.
    /// </summary>
    internal static void SetListViewSorting(ListView* listView, SortOrder.values value)
    {
        AsyncListView peer = (AsyncListView)GlobalHandle.ToObject(GetControlHandle((Control*)listView));
        // Starts at None, so a native value outside the three cases turns sorting off rather than
        // leaving it unchanged.
        WinForms.SortOrder sorting = WinForms.SortOrder.None;
        switch (value)
        {
            case SortOrder.values.None:
                sorting = WinForms.SortOrder.None;
                break;
            case SortOrder.values.Ascending:
                sorting = WinForms.SortOrder.Ascending;
                break;
            case SortOrder.values.Descending:
                sorting = WinForms.SortOrder.Descending;
                break;
        }
        peer.SetSorting(sorting);
    }

    /// <summary>
    /// The reverse mapping; an unmatched WinForms value returns the default native enum value.
    /// </summary>
    internal static SortOrder.values GetListViewSorting(ListView* listView)
    {
        SortOrder.values result = default(SortOrder.values);
        WinForms.SortOrder sorting = ((AsyncListView)GlobalHandle.ToObject(GetControlHandle((Control*)listView))).Sorting;
        if (sorting == WinForms.SortOrder.None)
        {
            result = SortOrder.values.None;
        }
        else if (sorting == WinForms.SortOrder.Ascending)
        {
            result = SortOrder.values.Ascending;
        }
        else if (sorting == WinForms.SortOrder.Descending)
        {
            result = SortOrder.values.Descending;
        }
        return result;
    }

    internal static void SetListViewFullRowSelect(ListView* listView, [MarshalAs(UnmanagedType.U1)] bool value)
    {
        ((AsyncListView)GlobalHandle.ToObject(GetControlHandle((Control*)listView))).SetFullRowSelect(value);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool GetListViewFullRowSelect(ListView* listView)
    {
        return ((AsyncListView)GlobalHandle.ToObject(GetControlHandle((Control*)listView))).GetFullRowSelect();
    }

    /// <summary>
    /// Looks up an item by text on the peer. A miss writes null into ppRetVal. A hit allocates a
    /// new native ListViewItem whose tag points at the found managed item. Each hit makes a
    /// separate native wrapper, even for the same managed item.
    /// </summary>
    internal static int FindListViewItemByText(ListView* listView, sbyte* text, ListViewItem** ppRetVal)
    {
        WinForms.ListViewItem found = ((AsyncListView)GlobalHandle.ToObject(GetControlHandle((Control*)listView))).FindItemWithTextE(new string(text));
        if (found == null)
        {
            AssignObject((ElObject**)ppRetVal, null);
        }
        else
        {
            AllocateListViewItem(ppRetVal);
            // The tag is a GlobalHandle to the managed item, which GetListViewItemIndex later
            // turns back into the item.
            SetListViewItemTag(*ppRetVal, GlobalHandle.ToHandle(found));
        }
        return 1;
    }

    /// <summary>
    /// Same attach pattern, with an AsyncNumericUpDown peer.
    /// </summary>
    internal static int AttachNumericUpDownPeer(NumericUpDown* numericUpDown)
    {
        AsyncNumericUpDown peer = new AsyncNumericUpDown();
        peer.SetELHandle((uint)numericUpDown);
        SetControlPeer((Control*)numericUpDown, GlobalHandle.ToHandle(peer));
        return 1;
    }

    /// <summary>
    /// Allocates a numeric up-down and attaches its peer inline, with the same steps as
    /// AttachNumericUpDownPeer. It then applies minimum, maximum and value in that order. The
    /// bounds go in first, so the value is applied with the requested range already set.
    /// </summary>
    internal static int CreateNumericUpDownRanged(double value, double minvalue, double maxvalue, NumericUpDown** ppRetVal)
    {
        // The new object is read back from ppRetVal, so the attach steps below work on the native
        // object the caller receives.
        AllocateNumericUpDown(ppRetVal);
        NumericUpDown* numericUpDown = *ppRetVal;
        AsyncNumericUpDown peer = new AsyncNumericUpDown();
        peer.SetELHandle((uint)numericUpDown);
        // From here on GetControlHandle finds this peer, which is why the next two lines can look
        // it up again.
        SetControlPeer((Control*)numericUpDown, GlobalHandle.ToHandle(peer));
        ((AsyncNumericUpDown)GlobalHandle.ToObject(GetControlHandle((Control*)numericUpDown))).SetMinValue(minvalue);
        ((AsyncNumericUpDown)GlobalHandle.ToObject(GetControlHandle((Control*)numericUpDown))).SetMaxValue(maxvalue);
        // The value is applied last, after both bounds.
        SetNumericUpDownValue(numericUpDown, value);
        return 1;
    }

    internal static void ResetNumericUpDownControl(NumericUpDown* numericUpDown)
    {
        ResetControl((Control*)numericUpDown);
    }

    internal static void ResetNumericUpDownState(NumericUpDown* numericUpDown)
    {
        ResetControlState((Control*)numericUpDown);
    }

    internal static void ReleaseNumericUpDownControl(NumericUpDown* numericUpDown)
    {
        ReleaseControl((Control*)numericUpDown);
    }

    /// <summary>
    /// Numeric up-downs answer code 3, the value-changed notification, and ignore any other lParam.
    /// </summary>
    internal static void HandleNumericUpDownMessage(NumericUpDown* numericUpDown, int lParam)
    {
        if (lParam == 3)
        {
            OnValueChangedEventHandler* handler = *(OnValueChangedEventHandler**)((byte*)numericUpDown + 48);
            if (handler != null)
            {
                RaiseValueChanged(handler, (ElObject*)numericUpDown, null);
            }
        }
    }

    internal static void RaiseNumericUpDownChange(NumericUpDown* numericUpDown)
    {
        OnValueChangedEventHandler* handler = *(OnValueChangedEventHandler**)((byte*)numericUpDown + 48);
        if (handler != null)
        {
            RaiseValueChanged(handler, (ElObject*)numericUpDown, null);
        }
    }

    /// <summary>
    /// Lazily creates the value-changed handler at offset 48 through NewValueChangedHandler, with
    /// the same creation and return-code rules as the click handler getters.
    /// </summary>
    internal static int GetNumericUpDownChangeHandler(NumericUpDown* numericUpDown, OnValueChangedEventHandler** ppRetVal)
    {
        OnValueChangedEventHandler** slot = (OnValueChangedEventHandler**)((byte*)numericUpDown + 48);
        if (*slot == null)
        {
            int result = NewValueChangedHandler(slot);
            if (result != 1)
            {
                return result;
            }
        }
        if (ppRetVal != null)
        {
            AssignObject((ElObject**)ppRetVal, (ElObject*)*slot);
        }
        return 1;
    }

    internal static double GetNumericUpDownMaximum(NumericUpDown* numericUpDown)
    {
        return ((AsyncNumericUpDown)GlobalHandle.ToObject(GetControlHandle((Control*)numericUpDown))).GetMaxValue();
    }

    internal static double GetNumericUpDownMinimum(NumericUpDown* numericUpDown)
    {
        return ((AsyncNumericUpDown)GlobalHandle.ToObject(GetControlHandle((Control*)numericUpDown))).GetMinValue();
    }

    /// <summary>
    /// Maps the peer's text alignment to the native enum. An unmatched value returns the default
    /// native value.
    /// </summary>
    internal static HorizontalAlignment.values GetNumericUpDownAlignment(NumericUpDown* numericUpDown)
    {
        HorizontalAlignment.values result = default(HorizontalAlignment.values);
        WinForms.HorizontalAlignment alignment = ((AsyncNumericUpDown)GlobalHandle.ToObject(GetControlHandle((Control*)numericUpDown))).GetTextAlignValue();
        if (alignment == WinForms.HorizontalAlignment.Left)
        {
            result = HorizontalAlignment.values.Left;
        }
        else if (alignment == WinForms.HorizontalAlignment.Right)
        {
            result = HorizontalAlignment.values.Right;
        }
        else if (alignment == WinForms.HorizontalAlignment.Center)
        {
            result = HorizontalAlignment.values.Center;
        }
        return result;
    }

    internal static double GetNumericUpDownValue(NumericUpDown* numericUpDown)
    {
        return ((AsyncNumericUpDown)GlobalHandle.ToObject(GetControlHandle((Control*)numericUpDown))).GetValue();
    }

    internal static void SetNumericUpDownValue(NumericUpDown* numericUpDown, double value)
    {
        ((AsyncNumericUpDown)GlobalHandle.ToObject(GetControlHandle((Control*)numericUpDown))).SetValue(value);
    }

    internal static void SetNumericUpDownMaximum(NumericUpDown* numericUpDown, double value)
    {
        ((AsyncNumericUpDown)GlobalHandle.ToObject(GetControlHandle((Control*)numericUpDown))).SetMaxValue(value);
    }

    internal static void SetNumericUpDownMinimum(NumericUpDown* numericUpDown, double value)
    {
        ((AsyncNumericUpDown)GlobalHandle.ToObject(GetControlHandle((Control*)numericUpDown))).SetMinValue(value);
    }

    /// <summary>
    /// A native alignment outside the three cases leaves the peer's alignment unchanged.
    /// </summary>
    internal static void SetNumericUpDownAlignment(NumericUpDown* numericUpDown, HorizontalAlignment.values value)
    {
        AsyncNumericUpDown peer = (AsyncNumericUpDown)GlobalHandle.ToObject(GetControlHandle((Control*)numericUpDown));
        switch (value)
        {
            case HorizontalAlignment.values.Left:
                peer.SetTextAlignValue(WinForms.HorizontalAlignment.Left);
                break;
            case HorizontalAlignment.values.Right:
                peer.SetTextAlignValue(WinForms.HorizontalAlignment.Right);
                break;
            case HorizontalAlignment.values.Center:
                peer.SetTextAlignValue(WinForms.HorizontalAlignment.Center);
                break;
        }
    }

    /// <summary>
    /// Decimal places and increment live only in the peer; both the getter and the setter forward
    /// to it.
    /// </summary>
    internal static int GetNumericUpDownDecimalPlaces(NumericUpDown* numericUpDown)
    {
        return ((AsyncNumericUpDown)GlobalHandle.ToObject(GetControlHandle((Control*)numericUpDown))).GetDecimalPlaces();
    }

    internal static void SetNumericUpDownDecimalPlaces(NumericUpDown* numericUpDown, int value)
    {
        ((AsyncNumericUpDown)GlobalHandle.ToObject(GetControlHandle((Control*)numericUpDown))).SetDecimalPlaces(value);
    }

    internal static double GetNumericUpDownIncrement(NumericUpDown* numericUpDown)
    {
        return ((AsyncNumericUpDown)GlobalHandle.ToObject(GetControlHandle((Control*)numericUpDown))).GetIncrement();
    }

    internal static void SetNumericUpDownIncrement(NumericUpDown* numericUpDown, double value)
    {
        ((AsyncNumericUpDown)GlobalHandle.ToObject(GetControlHandle((Control*)numericUpDown))).SetIncrement(value);
    }

    /// <summary>
    /// Panels attach an AsyncPanel peer. Their init, reset and dispose reuse the container
    /// routines, which give them the child block at offset 48.
    /// </summary>
    internal static int AttachPanelPeer(Panel* panel)
    {
        AsyncPanel peer = new AsyncPanel();
        peer.SetELHandle((uint)panel);
        SetControlPeer((Control*)panel, GlobalHandle.ToHandle(peer));
        return 1;
    }

    internal static void InitPanel(Panel* panel)
    {
        InitContainerControl((ContainerControl*)panel);
    }

    internal static void ResetPanel(Panel* panel)
    {
        ResetContainerControl((ContainerControl*)panel);
    }

    internal static void DisposePanel(Panel* panel)
    {
        DisposeContainerControl((ContainerControl*)panel);
    }

    /// <summary>
    /// A native border style outside the three cases leaves the peer's BorderStyle unchanged.
    /// </summary>
    internal static void SetPanelBorderStyle(Panel* panel, BorderStyle.values style)
    {
        AsyncPanel peer = (AsyncPanel)GlobalHandle.ToObject(GetControlHandle((Control*)panel));
        switch (style)
        {
            case BorderStyle.values.None:
                peer.BorderStyle = WinForms.BorderStyle.None;
                break;
            case BorderStyle.values.FixedSingle:
                peer.BorderStyle = WinForms.BorderStyle.FixedSingle;
                break;
            case BorderStyle.values.Fixed3D:
                peer.BorderStyle = WinForms.BorderStyle.Fixed3D;
                break;
        }
    }

    /// <summary>
    /// The reverse mapping; an unmatched WinForms style returns the default native value.
    /// </summary>
    internal static BorderStyle.values GetPanelBorderStyle(Panel* panel)
    {
        BorderStyle.values result = default(BorderStyle.values);
        WinForms.BorderStyle style = ((AsyncPanel)GlobalHandle.ToObject(GetControlHandle((Control*)panel))).BorderStyle;
        if (style == WinForms.BorderStyle.None)
        {
            result = BorderStyle.values.None;
        }
        else if (style == WinForms.BorderStyle.FixedSingle)
        {
            result = BorderStyle.values.FixedSingle;
        }
        else if (style == WinForms.BorderStyle.Fixed3D)
        {
            result = BorderStyle.values.Fixed3D;
        }
        return result;
    }

    /// <summary>
    /// Radio buttons attach an AsyncRadioButton peer and otherwise follow the check box pattern.
    /// </summary>
    internal static int AttachRadioButtonPeer(RadioButton* radioButton)
    {
        AsyncRadioButton peer = new AsyncRadioButton();
        peer.SetELHandle((uint)radioButton);
        SetControlPeer((Control*)radioButton, GlobalHandle.ToHandle(peer));
        return 1;
    }

    internal static void ResetRadioButtonControl(RadioButton* radioButton)
    {
        ResetControl((Control*)radioButton);
    }

    internal static void ResetRadioButtonState(RadioButton* radioButton)
    {
        ResetControlState((Control*)radioButton);
    }

    internal static void ReleaseRadioButtonControl(RadioButton* radioButton)
    {
        ReleaseControl((Control*)radioButton);
    }

    /// <summary>
    /// Code 1 means click. The handler at offset 48 is raised directly, with no dialog-result
    /// handling like the button's.
    /// </summary>
    internal static void HandleRadioButtonMessage(RadioButton* radioButton, int lParam)
    {
        if (lParam == 1)
        {
            OnClickEventHandler* handler = *(OnClickEventHandler**)((byte*)radioButton + 48);
            if (handler != null)
            {
                RaiseClickEvent(handler, (ElObject*)radioButton, null);
            }
        }
    }

    internal static void RaiseRadioButtonClick(RadioButton* radioButton)
    {
        OnClickEventHandler* handler = *(OnClickEventHandler**)((byte*)radioButton + 48);
        if (handler != null)
        {
            RaiseClickEvent(handler, (ElObject*)radioButton, null);
        }
    }

    /// <summary>
    /// Lazily creates the radio button's click handler at offset 48, as the button and check box
    /// getters do.
    /// </summary>
    internal static int GetRadioButtonClickHandler(RadioButton* radioButton, OnClickEventHandler** ppRetVal)
    {
        OnClickEventHandler** slot = (OnClickEventHandler**)((byte*)radioButton + 48);
        if (*slot == null)
        {
            int result = NewClickHandler(slot);
            if (result != 1)
            {
                return result;
            }
        }
        if (ppRetVal != null)
        {
            AssignObject((ElObject**)ppRetVal, (ElObject*)*slot);
        }
        return 1;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool GetRadioButtonChecked(RadioButton* radioButton)
    {
        // The checked state is read from the peer only; the native radio button keeps no copy.
        return ((AsyncRadioButton)GlobalHandle.ToObject(GetControlHandle((Control*)radioButton))).GetChecked();
    }

    internal static void SetRadioButtonChecked(RadioButton* radioButton, [MarshalAs(UnmanagedType.U1)] bool value)
    {
        ((AsyncRadioButton)GlobalHandle.ToObject(GetControlHandle((Control*)radioButton))).SetChecked(value);
    }

    /// <summary>
    /// Text boxes attach an AsyncTextBox peer. Their reset and release steps reuse the Control base
    /// routines, and their text goes through the shared control text accessors.
    /// </summary>
    internal static int AttachTextBoxPeer(TextBox* textBox)
    {
        AsyncTextBox peer = new AsyncTextBox();
        peer.SetELHandle((uint)textBox);
        SetControlPeer((Control*)textBox, GlobalHandle.ToHandle(peer));
        return 1;
    }

    internal static void ResetTextBoxControl(TextBox* textBox)
    {
        ResetControl((Control*)textBox);
    }

    internal static void ResetTextBoxState(TextBox* textBox)
    {
        ResetControlState((Control*)textBox);
    }

    internal static void ReleaseTextBoxControl(TextBox* textBox)
    {
        ReleaseControl((Control*)textBox);
    }
}
