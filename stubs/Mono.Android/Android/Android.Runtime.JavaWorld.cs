// Stand-in for the Java VM behind Mono.Android (Android is not available here): a table of Java objects by handle,
// with their managed peers, and method dispatch by JNI name and signature. Java classes that a binding wraps are
// C# classes deriving from JavaSideObject, registered by JNI class name; an object of any other class is a plain
// managed object (or a managed implementor) and its methods are found through their [Register] attributes.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Java.Interop;

namespace Android.Runtime
{
    /// <summary>The Java-side state of an object whose class the stand-in implements "in Java".</summary>
    public abstract unsafe class JavaSideObject
    {
        /// <summary>The handle of this Java object.</summary>
        public IntPtr Self { get; internal set; }

        /// <summary>The managed peer bound to this Java object, if any.</summary>
        public object Peer => JavaWorld.PeerOf(Self);

        /// <summary>Runs the Java method; "&lt;init&gt;" is the constructor.</summary>
        public abstract JniArgumentValue Invoke(string name, string signature, JniArgumentValue* args);

        /// <summary>The Java interfaces and superclasses of the object's class, in JNI form.</summary>
        public virtual IEnumerable<string> SuperNames => Enumerable.Empty<string>();
    }

    public static unsafe class JavaWorld
    {
        sealed class Entry
        {
            public string ClassName;
            public JavaSideObject JavaSide;
            public WeakReference Peer;
        }

        static readonly object _lock = new object();
        static readonly Dictionary<IntPtr, Entry> _objects = new Dictionary<IntPtr, Entry>();
        static readonly Dictionary<IntPtr, List<object>> _locals = new Dictionary<IntPtr, List<object>>();
        static readonly Dictionary<string, IntPtr> _classes = new Dictionary<string, IntPtr>();
        static readonly Dictionary<string, Func<JavaSideObject>> _javaClasses = new Dictionary<string, Func<JavaSideObject>>();
        static readonly List<(string Name, string Signature)> _methods = new List<(string, string)>();
        static long _next = 0x1000;
        static long _made;

        static JavaWorld()
        {
            RegisterJavaClass("com/github/gcacace/signaturepad/views/SignaturePad", () => new JavaClasses.SignaturePadJava());
        }

        /// <summary>
        /// A fixed handle passed as the JNIEnv argument to the marshal methods that CallManaged
        /// invokes; no environment lies behind it.
        /// </summary>
        public static IntPtr EnvHandle { get; } = new IntPtr(0x7e57);

        /// <summary>Makes a Java class known: objects of it are created with the factory.</summary>
        public static void RegisterJavaClass(string jniName, Func<JavaSideObject> factory)
        {
            lock (_lock)
                _javaClasses[jniName] = factory;
        }

        internal static string JniNameOf(Type type)
        {
            for (var t = type; t != null; t = t.BaseType)
            {
                var reg = t.GetCustomAttribute<RegisterAttribute>(false);
                if (reg != null)
                    return reg.Name;
            }
            return "java/lang/Object";
        }

        internal static IntPtr NewObject(string className, JavaSideObject javaSide)
        {
            lock (_lock)
            {
                if ((++_made & 0xFFF) == 0)
                    Sweep();
                var handle = new IntPtr(++_next);
                _objects[handle] = new Entry { ClassName = className, JavaSide = javaSide };
                if (javaSide != null)
                    javaSide.Self = handle;
                return handle;
            }
        }

        /// <summary>Forgets the plain objects whose managed peer the GC has collected (their Java object is gone too).</summary>
        static void Sweep()
        {
            var dead = new List<IntPtr>();
            foreach (var pair in _objects)
            {
                var e = pair.Value;
                if (e.JavaSide == null && e.Peer != null && !e.Peer.IsAlive && !_locals.ContainsKey(pair.Key) && e.ClassName != "java/lang/Class")
                    dead.Add(pair.Key);
            }
            foreach (var h in dead)
                _objects.Remove(h);
        }

        /// <summary>Allocates an object of the class, not yet constructed; the result is a local reference.</summary>
        internal static IntPtr AllocObject(string className)
        {
            Func<JavaSideObject> factory;
            lock (_lock)
                _javaClasses.TryGetValue(className, out factory);
            return NewObject(className, factory?.Invoke());
        }

        /// <summary>
        /// Unlike JNI's FindClass, which throws NoClassDefFoundError for an unknown class, any name
        /// gets a handle here, made on first request and reused after. A null name gives
        /// IntPtr.Zero.
        /// </summary>
        internal static IntPtr ClassHandle(string className)
        {
            if (className == null)
                return IntPtr.Zero;
            lock (_lock)
            {
                if (!_classes.TryGetValue(className, out var handle))
                {
                    handle = new IntPtr(++_next);
                    _objects[handle] = new Entry { ClassName = "java/lang/Class", Peer = new WeakReference(className) };
                    _classes[className] = handle;
                }
                return handle;
            }
        }

        internal static void SetPeer(IntPtr handle, object peer)
        {
            lock (_lock)
            {
                if (!_objects.TryGetValue(handle, out var entry))
                    _objects[handle] = entry = new Entry { ClassName = JniNameOf(peer.GetType()) };
                entry.Peer = new WeakReference(peer);
            }
        }

        internal static object PeerOf(IntPtr handle)
        {
            lock (_lock)
                return _objects.TryGetValue(handle, out var entry) ? entry.Peer?.Target : null;
        }

        internal static JavaSideObject JavaSideOf(IntPtr handle)
        {
            lock (_lock)
                return _objects.TryGetValue(handle, out var entry) ? entry.JavaSide : null;
        }

        internal static string ClassNameOf(IntPtr handle)
        {
            lock (_lock)
                return _objects.TryGetValue(handle, out var entry) ? entry.ClassName : null;
        }

        /// <summary>The Java object is gone with its peer.</summary>
        internal static void Release(IntPtr handle, object peer)
        {
            lock (_lock)
            {
                if (_objects.TryGetValue(handle, out var entry) && (entry.Peer == null || ReferenceEquals(entry.Peer.Target, peer)))
                    _objects.Remove(handle);
                _locals.Remove(handle);
            }
        }

        /// <summary>A local reference keeps the object alive until it is released.</summary>
        internal static IntPtr NewLocal(IntPtr handle, object keep)
        {
            lock (_lock)
            {
                if (!_locals.TryGetValue(handle, out var list))
                    _locals[handle] = list = new List<object>();
                list.Add(keep);
            }
            return handle;
        }

        internal static void ReleaseLocal(IntPtr handle)
        {
            lock (_lock)
            {
                if (_locals.TryGetValue(handle, out var list))
                {
                    list.RemoveAt(list.Count - 1);
                    if (list.Count == 0)
                        _locals.Remove(handle);
                }
            }
        }

        /// <summary>
        /// Unlike JNI's GetMethodID, the id depends only on name and signature, not on the class,
        /// and a pair that no class declares still gets one. For a managed peer a missing method
        /// shows up only when Call runs it, as CallManaged's MissingMethodException.
        /// </summary>
        internal static IntPtr MethodId(string name, string signature)
        {
            lock (_lock)
            {
                var i = _methods.IndexOf((name, signature));
                if (i < 0)
                {
                    _methods.Add((name, signature));
                    i = _methods.Count - 1;
                }
                return new IntPtr(i + 1);
            }
        }

        internal static (string Name, string Signature) Method(IntPtr id)
        {
            lock (_lock)
                return _methods[(int)id - 1];
        }

        /// <summary>The managed peer of a Java object, made from the binding type when there is none yet.</summary>
        public static object GetPeer(IntPtr handle, Type type, JniHandleOwnership transfer)
        {
            if (handle == IntPtr.Zero)
                return null;
            object peer;
            lock (_lock)
            {
                if (!_objects.TryGetValue(handle, out var entry))
                    throw new ArgumentException("No Java object has the handle 0x" + handle.ToString("x") + ".");
                peer = entry.Peer?.Target;
            }
            if (peer == null || !type.IsInstanceOfType(peer))
            {
                var peerType = type;
                if (type.IsInterface || type.IsAbstract)
                {
                    var reg = type.GetCustomAttribute<RegisterAttribute>(false);
                    var invoker = string.IsNullOrEmpty(reg?.Connector) ? type.FullName + "Invoker" : reg.Connector;
                    peerType = type.Assembly.GetType(invoker.Replace('/', '+'), true);
                }
                peer = Activator.CreateInstance(peerType, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null,
                    new object[] { handle, JniHandleOwnership.DoNotTransfer }, null);
            }
            if (transfer == JniHandleOwnership.TransferLocalRef)
                ReleaseLocal(handle);
            return peer;
        }

        internal static bool IsInstanceOf(IntPtr handle, IntPtr klass)
        {
            string wanted;
            Entry entry;
            lock (_lock)
            {
                // JNI's IsInstanceOf counts a null object as an instance of every class, but here
                // a handle without an entry gives false.
                if (!_objects.TryGetValue(klass, out var k) || !_objects.TryGetValue(handle, out entry))
                    return false;
                wanted = k.Peer?.Target as string;
            }
            if (entry.ClassName == wanted || wanted == "java/lang/Object")
                return true;
            if (entry.JavaSide != null && entry.JavaSide.SuperNames.Contains(wanted))
                return true;
            var peer = entry.Peer?.Target;
            return peer != null && ManagedJniNames(peer.GetType()).Contains(wanted);
        }

        static IEnumerable<string> ManagedJniNames(Type type)
        {
            for (var t = type; t != null; t = t.BaseType)
            {
                var reg = t.GetCustomAttribute<RegisterAttribute>(false);
                if (reg != null)
                    yield return reg.Name;
            }
            foreach (var i in type.GetInterfaces())
            {
                var reg = i.GetCustomAttribute<RegisterAttribute>(false);
                if (reg != null)
                    yield return reg.Name;
            }
        }

        /// <summary>Calls a Java method on the object.</summary>
        public static JniArgumentValue Call(IntPtr handle, string name, string signature, JniArgumentValue* args)
        {
            Entry entry;
            lock (_lock)
            {
                if (!_objects.TryGetValue(handle, out entry))
                    throw new ArgumentException("No Java object has the handle 0x" + handle.ToString("x") + ".");
            }
            if (entry.JavaSide != null)
                return entry.JavaSide.Invoke(name, signature, args);
            // With no Java side, a constructor call runs nothing here, where a VM would run the
            // Java class's constructor.
            if (name == "<init>")
                return default;
            var peer = entry.Peer?.Target ?? throw new InvalidOperationException("The Java object 0x" + handle.ToString("x") + " has no managed peer.");
            return CallManaged(peer, handle, name, signature, args);
        }

        /// <summary>A Java call into a managed implementation: through the marshal method the [Register] connector names.</summary>
        static JniArgumentValue CallManaged(object peer, IntPtr handle, string name, string signature, JniArgumentValue* args)
        {
            var (method, reg) = FindRegistered(peer.GetType(), name, signature);
            if (method == null)
                throw new MissingMethodException(JniNameOf(peer.GetType()), name + signature);
            var kinds = ParameterKinds(signature, out var returnKind);
            if (!string.IsNullOrEmpty(reg.Connector))
            {
                var parts = reg.Connector.Split(':');
                var owner = method.DeclaringType;
                if (parts.Length > 1)
                {
                    var typeName = parts[1].Split(',')[0].Trim().Replace('/', '+');
                    owner = owner.Assembly.GetType(typeName) ?? Type.GetType(parts[1].Replace('/', '+')) ?? owner;
                }
                var getter = owner.GetMethod(parts[0], BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);
                if (getter != null)
                {
                    var marshal = (Delegate)getter.Invoke(null, null);
                    var values = new object[kinds.Count + 2];
                    values[0] = EnvHandle;
                    values[1] = handle;
                    for (var i = 0; i < kinds.Count; i++)
                        values[i + 2] = ToRaw(kinds[i], args[i]);
                    return FromRaw(marshal.DynamicInvoke(values));
                }
            }
            var parameters = method.GetParameters();
            var managed = new object[kinds.Count];
            for (var i = 0; i < kinds.Count; i++)
                managed[i] = kinds[i] == 'L' ? GetPeer(args[i].L, parameters[i].ParameterType, JniHandleOwnership.DoNotTransfer) : ToRaw(kinds[i], args[i]);
            var result = method.Invoke(peer, managed);
            if (returnKind == 'L')
                return new JniArgumentValue(result is string s ? JNIEnv.NewString(s) : JNIEnv.ToLocalJniHandle(result as IJavaObject));
            return FromRaw(result);
        }

        static (MethodInfo, RegisterAttribute) FindRegistered(Type type, string name, string signature)
        {
            var types = new List<Type>();
            for (var t = type; t != null; t = t.BaseType)
                types.Add(t);
            types.AddRange(type.GetInterfaces());
            foreach (var t in types)
            {
                foreach (var m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    var reg = m.GetCustomAttribute<RegisterAttribute>(false);
                    if (reg != null && reg.Name == name && reg.Signature == signature)
                    {
                        if (t.IsInterface)
                        {
                            var map = type.GetInterfaceMap(t);
                            var target = map.TargetMethods[Array.IndexOf(map.InterfaceMethods, m)];
                            return (target, reg);
                        }
                        return (m, reg);
                    }
                }
            }
            return (null, null);
        }

        /// <summary>The kinds (Z B C S I J F D L) of a JNI method signature's parameters.</summary>
        public static List<char> ParameterKinds(string signature, out char returnKind)
        {
            var kinds = new List<char>();
            var i = 1;
            while (signature[i] != ')')
            {
                var start = signature[i];
                while (signature[i] == '[')
                    i++;
                if (signature[i] == 'L')
                    i = signature.IndexOf(';', i);
                kinds.Add(start == '[' ? 'L' : signature[i]);
                i++;
            }
            returnKind = signature[i + 1] == '[' ? 'L' : signature[i + 1];
            return kinds;
        }

        static object ToRaw(char kind, JniArgumentValue v)
        {
            switch (kind)
            {
                case 'Z': return v.Z;
                case 'I': case 'B': case 'C': case 'S': return v.I;
                case 'J': return v.J;
                case 'F': return v.F;
                case 'D': return v.D;
                default: return v.L;
            }
        }

        static JniArgumentValue FromRaw(object value)
        {
            switch (value)
            {
                case null: return default;
                case bool z: return new JniArgumentValue(z);
                case int n: return new JniArgumentValue(n);
                case long j: return new JniArgumentValue(j);
                case float f: return new JniArgumentValue(f);
                case double d: return new JniArgumentValue(d);
                case IntPtr l: return new JniArgumentValue(l);
                default: return default;
            }
        }
    }
}
