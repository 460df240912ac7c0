// Stand-in for Java.Interop (Android is not available here): the peer members a generated binding calls.
// Calls are dispatched inside this process by Android.Runtime.JavaWorld to the Java-side stand-in classes.
using System;
using System.Runtime.InteropServices;
using Android.Runtime;

namespace Java.Interop
{
    public interface IJavaPeerable : IDisposable
    {
        JniObjectReference PeerReference { get; }
    }

    public struct JniObjectReference
    {
        public JniObjectReference(IntPtr handle)
        {
            Handle = handle;
        }

        public IntPtr Handle { get; }
    }

    /// <summary>One JNI argument or result (jvalue).</summary>
    [StructLayout(LayoutKind.Explicit)]
    public struct JniArgumentValue
    {
        /// <summary>
        /// This stub has only the boolean, int, long, float, double and reference slots, while the
        /// real jvalue also holds byte, char and short.
        /// </summary>
        [FieldOffset(0)] bool z;
        [FieldOffset(0)] int i;
        [FieldOffset(0)] long j;
        [FieldOffset(0)] float f;
        [FieldOffset(0)] double d;
        [FieldOffset(0)] IntPtr l;

        public JniArgumentValue(bool value) : this() { z = value; }
        public JniArgumentValue(int value) : this() { i = value; }
        public JniArgumentValue(long value) : this() { j = value; }
        public JniArgumentValue(float value) : this() { f = value; }
        public JniArgumentValue(double value) : this() { d = value; }
        public JniArgumentValue(IntPtr value) : this() { l = value; }
        public JniArgumentValue(JniObjectReference value) : this() { l = value.Handle; }

        public bool Z => z;
        public int I => i;
        public long J => j;
        public float F => f;
        public double D => d;
        public IntPtr L => l;
    }

    public sealed class JniType
    {
        internal JniType(string name)
        {
            Name = name;
            PeerReference = new JniObjectReference(JavaWorld.ClassHandle(name));
        }

        public string Name { get; }
        public JniObjectReference PeerReference { get; }
    }

    public class JniPeerMembers
    {
        JniType _type;

        public JniPeerMembers(string jniPeerTypeName, Type managedPeerType)
        {
            JniPeerTypeName = jniPeerTypeName;
            ManagedPeerType = managedPeerType;
            InstanceMethods = new JniInstanceMethods(this);
        }

        public string JniPeerTypeName { get; }
        public Type ManagedPeerType { get; }
        public JniType JniPeerType => _type ??= new JniType(JniPeerTypeName);
        public JniInstanceMethods InstanceMethods { get; }
    }

    public sealed unsafe class JniInstanceMethods
    {
        readonly JniPeerMembers _members;

        internal JniInstanceMethods(JniPeerMembers members)
        {
            _members = members;
        }

        /// <summary>Allocates the Java object; its constructor runs in FinishCreateInstance.</summary>
        public JniObjectReference StartCreateInstance(string constructorSignature, Type declaringType, JniArgumentValue* parameters)
            => new JniObjectReference(JavaWorld.AllocObject(_members.JniPeerTypeName));

        public void FinishCreateInstance(string constructorSignature, IJavaPeerable self, JniArgumentValue* parameters)
            => JavaWorld.Call(self.PeerReference.Handle, "<init>", constructorSignature, parameters);

        public bool InvokeVirtualBooleanMethod(string encodedMember, IJavaPeerable self, JniArgumentValue* parameters)
            => Invoke(encodedMember, self, parameters).Z;

        public JniObjectReference InvokeVirtualObjectMethod(string encodedMember, IJavaPeerable self, JniArgumentValue* parameters)
            => new JniObjectReference(Invoke(encodedMember, self, parameters).L);

        public void InvokeVirtualVoidMethod(string encodedMember, IJavaPeerable self, JniArgumentValue* parameters)
            => Invoke(encodedMember, self, parameters);

        static JniArgumentValue Invoke(string encodedMember, IJavaPeerable self, JniArgumentValue* parameters)
        {
            // "name.(signature)return"
            var dot = encodedMember.IndexOf(".(", StringComparison.Ordinal);
            return JavaWorld.Call(self.PeerReference.Handle, encodedMember.Substring(0, dot), encodedMember.Substring(dot + 1), parameters);
        }
    }

    /// <summary>Adds and removes handlers on the one listener a Java object takes for several events.</summary>
    public static class EventHelper
    {
        public static void AddEventHandler<TInterface, TImplementor>(ref WeakReference implementor, Func<TImplementor> creator, Action<TInterface> setListener, Action<TImplementor> add)
            where TImplementor : Java.Lang.Object, TInterface
        {
            TImplementor impl = null;
            if (implementor == null || !(implementor.Target is TImplementor existing))
            {
                impl = creator();
                implementor = new WeakReference(impl, true);
                setListener(impl);
            }
            else
            {
                impl = existing;
            }
            add(impl);
        }

        public static void RemoveEventHandler<TInterface, TImplementor>(ref WeakReference implementor, Func<TImplementor, bool> empty, Action<TInterface> unsetListener, Action<TImplementor> remove)
            where TImplementor : Java.Lang.Object, TInterface
        {
            if (implementor == null || !(implementor.Target is TImplementor impl))
                return;
            remove(impl);
            if (empty(impl))
            {
                unsetListener(impl);
                implementor = null;
                impl.Dispose();
            }
        }
    }
}
