// Stand-in for the platform SDK's Tizen.Applications.Bundle and SafeBundleHandle: a string
// key/value container whose handle is a GCHandle, so the items pass through native code as an
// IntPtr and are read back by key from a Bundle made on that handle.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Tizen.Applications
{
    public class SafeBundleHandle : SafeHandle
    {
        public SafeBundleHandle(IntPtr handle, bool ownsHandle) : base(IntPtr.Zero, ownsHandle)
        {
            SetHandle(handle);
        }

        public override bool IsInvalid => handle == IntPtr.Zero;

        protected override bool ReleaseHandle()
        {
            GCHandle.FromIntPtr(handle).Free();
            return true;
        }
    }

    public class Bundle
    {
        public Bundle() : this(new SafeBundleHandle(GCHandle.ToIntPtr(GCHandle.Alloc(new Dictionary<string, string>())), true))
        {
        }

        public Bundle(SafeBundleHandle handle)
        {
            SafeBundleHandle = handle;
        }

        public SafeBundleHandle SafeBundleHandle { get; }

        private Dictionary<string, string> Items => (Dictionary<string, string>)GCHandle.FromIntPtr(SafeBundleHandle.DangerousGetHandle()).Target;

        public void AddItem(string key, string value)
        {
            Items.Add(key, value);
        }

        public string GetItem(string key)
        {
            return Items[key];
        }
    }
}
