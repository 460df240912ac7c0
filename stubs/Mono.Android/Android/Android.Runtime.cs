// Stand-in for Mono.Android's Android.Runtime (Android is not available here): attributes, handle ownership and
// the JNIEnv calls a generated binding makes. JNIEnv dispatches inside this process through JavaWorld.
// There is deliberately no Android.Runtime.PreserveAttribute (the app takes MvvmCross's Preserve).
using System;
using Java.Interop;

namespace Android.Runtime
{
    public interface IJavaObject : IDisposable
    {
        IntPtr Handle { get; }
    }

    public enum JniHandleOwnership
    {
        DoNotTransfer = 0,
        TransferLocalRef = 1,
        TransferGlobalRef = 2,
    }

    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Interface | AttributeTargets.Method | AttributeTargets.Constructor | AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = false)]
    public sealed class RegisterAttribute : Attribute
    {
        public RegisterAttribute(string name)
        {
            Name = name;
        }

        public RegisterAttribute(string name, string signature, string connector)
        {
            Name = name;
            Signature = signature;
            Connector = connector;
        }

        public string Name { get; }
        public string Signature { get; set; }
        public string Connector { get; set; }
        public bool DoNotGenerateAcw { get; set; }
        public int ApiSince { get; set; }
    }

    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue)]
    public sealed class GeneratedEnumAttribute : Attribute
    {
    }

    public class XAPeerMembers : JniPeerMembers
    {
        public XAPeerMembers(string jniPeerTypeName, Type managedPeerType) : base(jniPeerTypeName, managedPeerType)
        {
        }
    }

    public static class JNINativeWrapper
    {
        /// <summary>Wraps a marshal method for registration with Java; here the delegate is called as it is.</summary>
        public static Delegate CreateDelegate(Delegate dlg) => dlg;
    }

    public static class JNIEnv
    {
        public static IntPtr Handle => JavaWorld.EnvHandle;

        public static IntPtr ToLocalJniHandle(IJavaObject value)
            => value == null ? IntPtr.Zero : JavaWorld.NewLocal(value.Handle, value);

        public static IntPtr NewString(string text)
        {
            if (text == null)
                return IntPtr.Zero;
            var s = new Java.Lang.String(text);
            return JavaWorld.NewLocal(s.Handle, s);
        }

        public static string GetString(IntPtr value, JniHandleOwnership transfer)
        {
            if (value == IntPtr.Zero)
                return null;
            var s = JavaWorld.GetPeer(value, typeof(Java.Lang.ICharSequence), transfer);
            return s?.ToString();
        }

        public static bool IsInstanceOf(IntPtr obj, IntPtr klass) => JavaWorld.IsInstanceOf(obj, klass);

        public static string GetClassNameFromInstance(IntPtr obj) => JavaWorld.ClassNameOf(obj)?.Replace('/', '.');

        public static IntPtr GetObjectClass(IntPtr obj) => JavaWorld.ClassHandle(JavaWorld.ClassNameOf(obj));

        /// <summary>
        /// Returns the same handle, where Mono.Android creates a new JNI global reference with its
        /// own handle; DeleteGlobalRef below releases nothing to match.
        /// </summary>
        public static IntPtr NewGlobalRef(IntPtr value) => value;

        public static void DeleteGlobalRef(IntPtr value) { }

        public static void DeleteLocalRef(IntPtr value) => JavaWorld.ReleaseLocal(value);

        /// <summary>
        /// The class handle is ignored and the method is found by name and signature alone, where
        /// the real lookup is made on that class.
        /// </summary>
        public static IntPtr GetMethodID(IntPtr klass, string name, string signature) => JavaWorld.MethodId(name, signature);

        public static unsafe void CallVoidMethod(IntPtr obj, IntPtr methodId)
        {
            var (name, signature) = JavaWorld.Method(methodId);
            JavaWorld.Call(obj, name, signature, null);
        }

        public static unsafe void CallVoidMethod(IntPtr obj, IntPtr methodId, JniArgumentValue* args)
        {
            var (name, signature) = JavaWorld.Method(methodId);
            JavaWorld.Call(obj, name, signature, args);
        }

        public static IntPtr StartCreateInstance(string jniClassName, string signature) => JavaWorld.AllocObject(jniClassName);

        public static unsafe void FinishCreateInstance(IntPtr instance, string signature)
            => JavaWorld.Call(instance, "<init>", signature, null);
    }

    public static class Extensions
    {
        public static TResult JavaCast<TResult>(this IJavaObject instance) where TResult : class, IJavaObject
        {
            if (instance == null)
                return null;
            if (instance is TResult result)
                return result;
            return (TResult)JavaWorld.GetPeer(instance.Handle, typeof(TResult), JniHandleOwnership.DoNotTransfer);
        }
    }

    public static class ResourceIdManager
    {
        /// <summary>Resource ids are fixed when the app is built here, so there is nothing to update.</summary>
        public static void UpdateIdValues()
        {
        }
    }
}
