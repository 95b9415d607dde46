// Stand-in for Emgu CV 2.x Emgu.Util.UnmanagedObject (Emgu CV is not served): an object reached
// through its Ptr, which the CvInvoke stand-in turns back into the object.
using System;
using System.Runtime.InteropServices;

namespace Emgu.Util
{
    public abstract class UnmanagedObject : IDisposable
    {
        GCHandle handle;

        protected UnmanagedObject()
        {
            handle = GCHandle.Alloc(this, GCHandleType.Weak);
        }

        ~UnmanagedObject()
        {
            Release(false);
        }

        /// <summary>The handle that CvInvoke takes in place of a native pointer.</summary>
        public IntPtr Ptr
        {
            get { return GCHandle.ToIntPtr(handle); }
        }

        public static implicit operator IntPtr(UnmanagedObject obj)
        {
            return null == obj ? IntPtr.Zero : obj.Ptr;
        }

        internal static T FromPtr<T>(IntPtr ptr) where T : class
        {
            T obj = IntPtr.Zero == ptr ? null : GCHandle.FromIntPtr(ptr).Target as T;
            if (null == obj)
            {
                throw new ArgumentException("Not a live " + typeof(T).Name, "ptr");
            }
            return obj;
        }

        public void Dispose()
        {
            Release(true);
            GC.SuppressFinalize(this);
        }

        void Release(bool disposing)
        {
            if (!handle.IsAllocated)
            {
                return;
            }
            if (disposing)
            {
                DisposeObject();
            }
            handle.Free();
        }

        protected abstract void DisposeObject();
    }
}
