/*
 * Converts between managed objects and raw pointers through GCHandle: ToHandle allocates a normal
 * handle that keeps the object alive, and ToObject turns such a pointer back into its target, with
 * null and zero mapping to each other. ToObject reads the target without releasing the handle.
 */
using System;
using System.Runtime.InteropServices;


class GlobalHandle
{
    public unsafe GlobalHandle()
    {
    }

    public unsafe static Object ToObject(void* voidHandle)
    {
        System.Object obj = null;
        IntPtr handle = new IntPtr(voidHandle);

        if (IntPtr.Zero != handle)
        {
            GCHandle gcHandle = GCHandle.FromIntPtr(handle);
            obj = gcHandle.Target;
            System.Diagnostics.Debug.Assert(null != obj);
        }
        return obj;
    }

    public unsafe static void* ToHandle(System.Object obj)
    {
        void* handle = null;

        if (null != obj)
        {
            GCHandle gcHandle = GCHandle.Alloc(obj);
            if (gcHandle.IsAllocated)
            {
                handle = GCHandle.ToIntPtr(gcHandle).ToPointer();
            }
        }
        System.Diagnostics.Debug.Assert(null == obj || null != handle);
        return handle;
    }

}
