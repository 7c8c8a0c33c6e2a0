/*
 * Form driven from other threads: _Show, _ShowDialog and _Close post themselves to the UI thread,
 * and the form carries state for its callers, namely a uint handle, an exception code, a Thread, a
 * native window pointer, a wait handle and flags. Closing is cancelled unless _canClose has been
 * set, through _Close or CanClose. In modal mode a closing attempt hides the form and sets the
 * stored EventWaitHandle, releasing any thread waiting on it.
 */
using System;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Threading;


public class AsyncForm : Form {
    private delegate void ShowDelegate();
    private delegate void ShowDialogDelegate();
    private delegate void CloseDelegate();

    public unsafe AsyncForm() {
        _ewh = null;
        _modalDialog = false;
        _canClose = false;
        _Running = true;
        _thread = null;
        _hwnd = null;
        _destroying = false;

        this.FormClosing += new FormClosingEventHandler(this.AsyncForm_FormClosing);
    }

    public void AsyncForm_FormClosing(System.Object sender,
   System.Windows.Forms.FormClosingEventArgs e)
    {
        // Any close, including one by the user, is cancelled until _canClose is true, so the form
        // stays open.
        e.Cancel = (!_canClose);
        if (_modalDialog == true) {
            this.Visible = false;
            // we use _modalDialog flag, so that we don't get confused
            // from the ewh value, which could be non NULL,
            // because this dialog is closing
            EventWaitHandle ewh = GetEventWaitHandle();
            // The handle is set even when the close is cancelled, since _canClose is not checked
            // on this path.
            ewh.Set();
        }
        // Cleared even when e.Cancel is true, so IsRunning can report false while the form remains
        // open.
        _Running = false;
    }
    public void _Show() {
        if (InvokeRequired == true) {
            AsyncForm.ShowDelegate del = new AsyncForm.ShowDelegate(this._Show);
            this.BeginInvoke(del);
        }
        else {
            this.Visible = true;
        }
    }

    public void _ShowDialog() {
        if (InvokeRequired == true) {
            AsyncForm.ShowDialogDelegate del = new AsyncForm.ShowDialogDelegate(this._ShowDialog);
            this.BeginInvoke(del);
        }
        else {
            // Nothing blocks here: the form is only marked modal and shown, and the modal wait
            // ends through the EventWaitHandle set on closing.
            _modalDialog = true;

            this.Visible = true;
        }
    }
    public void _Close() {
        // Set before the thread check so the flag is already true when the posted call reaches
        // Close and FormClosing reads it.
        _canClose = true;
        if (InvokeRequired == true) {
            AsyncForm.CloseDelegate del = new AsyncForm.CloseDelegate(this._Close);
            this.BeginInvoke(del);
        }
        else {
            this.Close();
        }
    }

    public uint GetELHandle() {
        return _elHandle;
    }
    public void SetELHandle(uint elHandle) {
        _elHandle = elHandle;
    }
    public void SetEventWaitHandle(System.Threading.EventWaitHandle ewh) {
        _ewh = ewh;
    }
    public System.Threading.EventWaitHandle GetEventWaitHandle() {
        return _ewh;
    }
    public void SetModal([MarshalAs(UnmanagedType.U1)] bool bModal) {
        _modalDialog = bModal;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public bool IsRunning() {
        return _Running;
    }


    public void SetException(uint dwException) {
        _dwException = dwException;
    }

    public uint GetException() {
        return _dwException;
    }

    public void SetThread(Thread thread) {
        _thread = thread;
    }
    public Thread GetThread() {
        return _thread;
    }

    public unsafe void SetWindowHandle(NativeWindowHandle* hwnd) {
        _hwnd = hwnd;
    }

    public unsafe NativeWindowHandle* GetWindowHandle() {
        return _hwnd;
    }

    public bool CanClose {
        [return: MarshalAs(UnmanagedType.U1)]
        get {
            return _canClose;
        }
        [param: MarshalAs(UnmanagedType.U1)]
        set {
            _canClose = value;
        }
    }

    public bool Destroying {
        [return: MarshalAs(UnmanagedType.U1)]
        get {
            return _destroying;
        }
        [param: MarshalAs(UnmanagedType.U1)]
        set {
            _destroying = value;
        }
    }

    private uint _elHandle;
    private uint _dwException;
    private bool _canClose;
    private bool _modalDialog;
    private EventWaitHandle _ewh;
    private bool _Running;
    private Thread _thread;
    private unsafe NativeWindowHandle* _hwnd;
    private bool _destroying;
};
