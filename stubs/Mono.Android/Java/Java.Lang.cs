// Stand-in for Mono.Android's Java.Lang (Android is not available here): the base of every Java-bound object,
// with a handle registered in the stand-in JNI world (Android.Runtime.JavaWorld). Only the members the code uses.
using System;
using System.Collections.Generic;
using Android.Runtime;
using Java.Interop;

namespace Java.Lang
{
    [Register("java/lang/Object", DoNotGenerateAcw = true)]
    public class Object : IJavaObject, IDisposable, IJavaPeerable
    {
        static readonly JniPeerMembers _members = new XAPeerMembers("java/lang/Object", typeof(Object));

        IntPtr _handle;

        public Object()
        {
            // A plain managed object is its own Java object: it gets a handle of its own.
            _handle = JavaWorld.NewObject(JavaWorld.JniNameOf(GetType()), null);
            JavaWorld.SetPeer(_handle, this);
        }

        public Object(IntPtr handle, JniHandleOwnership transfer)
        {
            if (handle != IntPtr.Zero)
                SetHandle(handle, transfer);
        }

        public IntPtr Handle => _handle;

        public virtual JniPeerMembers JniPeerMembers => _members;

        protected virtual IntPtr ThresholdClass => JniPeerMembers.JniPeerType.PeerReference.Handle;

        protected virtual Type ThresholdType => JniPeerMembers.ManagedPeerType;

        public JniObjectReference PeerReference => new JniObjectReference(_handle);

        protected void SetHandle(IntPtr value, JniHandleOwnership transfer)
        {
            _handle = value;
            if (value != IntPtr.Zero)
            {
                JavaWorld.SetPeer(value, this);
                if (transfer == JniHandleOwnership.TransferLocalRef)
                    JavaWorld.ReleaseLocal(value);
            }
        }

        public static T GetObject<T>(IntPtr jnienv, IntPtr handle, JniHandleOwnership transfer) where T : class, IJavaObject
            => GetObject<T>(handle, transfer);

        public static T GetObject<T>(IntPtr handle, JniHandleOwnership transfer) where T : class, IJavaObject
            => (T)JavaWorld.GetPeer(handle, typeof(T), transfer);

        public bool IsDisposed { get; private set; }

        public void Dispose()
        {
            if (IsDisposed)
                return;
            Dispose(true);
            IsDisposed = true;
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (_handle != IntPtr.Zero)
                JavaWorld.Release(_handle, this);
            _handle = IntPtr.Zero;
        }
    }

    [Register("java/lang/CharSequence", "", "")]
    public interface ICharSequence : IJavaObject, IDisposable, IJavaPeerable, IEnumerable<char>
    {
        int Length();
        string ToString();
    }

    [Register("java/lang/String", DoNotGenerateAcw = true)]
    public sealed class String : Object, ICharSequence
    {
        readonly string _value;

        public String(string value)
        {
            _value = value ?? string.Empty;
        }

        public int Length() => _value.Length;
        public override string ToString() => _value;
        public IEnumerator<char> GetEnumerator() => _value.GetEnumerator();
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();

        public static implicit operator String(string value) => value == null ? null : new String(value);
    }

    [Register("java/lang/Runnable", "", "")]
    public interface IRunnable : IJavaObject, IDisposable, IJavaPeerable
    {
        void Run();
    }

    [Register("java/lang/Thread$RunnableImplementor")]
    public class Runnable : Object, IRunnable
    {
        readonly Action _handler;

        public Runnable() { }

        public Runnable(Action handler)
        {
            _handler = handler;
        }

        public virtual void Run() => _handler?.Invoke();
    }

    [Register("java/lang/Throwable", DoNotGenerateAcw = true)]
    public class Throwable : System.Exception, IJavaObject, IJavaPeerable
    {
        /// <summary>
        /// The handle lives in a separate Object created with each Throwable, not in the Throwable
        /// itself as in Mono.Android, so the handle registered in JavaWorld is that Object's.
        /// </summary>
        readonly Object _peer = new Object();

        public Throwable() { }
        public Throwable(string message) : base(message) { }
        public Throwable(string message, System.Exception inner) : base(message, inner) { }

        public IntPtr Handle => _peer.Handle;
        public JniObjectReference PeerReference => _peer.PeerReference;
        public void Dispose() => _peer.Dispose();
    }

    [Register("java/lang/Exception", DoNotGenerateAcw = true)]
    public class Exception : Throwable
    {
        public Exception() { }
        public Exception(string message) : base(message) { }
    }

    public static class JavaSystem
    {
        public static long CurrentTimeMillis() => DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
    }
}

namespace Java.Lang
{
    [Register("java/lang/IllegalStateException", DoNotGenerateAcw = true)]
    public class IllegalStateException : Exception
    {
        public IllegalStateException(string message) : base(message) { }
    }
}
