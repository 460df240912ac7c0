/*
 * Exposes a Java signature-drawing view to managed code over JNI. Each public member looks up the
 * Java method of the same name and JNI signature through the shared `_members` peer table and
 * calls it. Each static `n_` callback goes the other way. The runtime obtains these callbacks
 * through the `Get…Handler` methods named in the `Register` attributes, and they route Java calls
 * back into the managed virtual member, so a managed override sees calls made from Java. The
 * nested listener interface has two managed sides: an invoker that calls into a Java listener
 * object, and an implementor that turns Java callbacks into three .NET events. Those three events
 * share one implementor, reached through a weak reference, which is handed to
 * `SetOnSignedListener` when it is created and detached with null once none of its handlers
 * remain.
 */
namespace SignaturePad.Views {

	/// <summary>
	/// `DoNotGenerateAcw` binds this type to the existing Java class instead of producing a new
	/// Java wrapper class for it.
	/// </summary>
	[Android.Runtime.Register ("com/github/gcacace/signaturepad/views/SignaturePad", DoNotGenerateAcw = true)]
	public class SignaturePad : Android.Views.View {

		/// <summary>
		/// Cached JNI peer data for the Java class. Every instance call below finds its method ID
		/// here by a "name.signature" key, so a key string must match the Java method exactly.
		/// </summary>
		static readonly Java.Interop.JniPeerMembers _members = new Android.Runtime.XAPeerMembers ("com/github/gcacace/signaturepad/views/SignaturePad", typeof (SignaturePad));

		/// <summary>
		/// Each `cb_` field caches the delegate built by its `Get…Handler` method on first request,
		/// so repeated registrations reuse one delegate per Java method.
		/// </summary>
		static System.Delegate cb_isEmpty;
		static System.Delegate cb_getSignatureBitmap;
		static System.Delegate cb_setSignatureBitmap_Landroid_graphics_Bitmap_;
		static System.Delegate cb_getSignatureSvg;
		static System.Delegate cb_getTransparentSignatureBitmap;
		static System.Delegate cb_clear;
		static System.Delegate cb_getTransparentSignatureBitmap_Z;
		static System.Delegate cb_setMaxWidth_F;
		static System.Delegate cb_setMinWidth_F;
		static System.Delegate cb_setOnSignedListener_Lcom_github_gcacace_signaturepad_views_SignaturePad_OnSignedListener_;
		static System.Delegate cb_setPenColor_I;
		static System.Delegate cb_setPenColorRes_I;
		static System.Delegate cb_setVelocityFilterWeight_F;

		/// <summary>
		/// Holds the single listener implementor shared by `ClearEvent`, `Signed` and
		/// `StartSigning`. Being a `WeakReference`, it does not by itself keep that implementor
		/// alive.
		/// </summary>
		System.WeakReference weak_implementor_SetOnSignedListener;

		/// <summary>
		/// JNI handle of the Java class, read from the peer table for use by other bindings.
		/// </summary>
		internal static System.IntPtr class_ref {
			get { return _members.JniPeerType.PeerReference.Handle; }
		}

		public override Java.Interop.JniPeerMembers JniPeerMembers {
			get { return _members; }
		}

		/// <summary>
		/// `ThresholdClass` and `ThresholdType` tell the `Java.Lang.Object` base which Java class
		/// and managed type this binding corresponds to, which the runtime uses when dispatching
		/// calls on managed subclasses.
		/// </summary>
		protected override System.IntPtr ThresholdClass {
			get { return _members.JniPeerType.PeerReference.Handle; }
		}

		protected override System.Type ThresholdType {
			get { return _members.ManagedPeerType; }
		}

		/// <summary>
		/// Wraps an existing Java instance. `transfer` says whether this wrapper takes over, or
		/// only borrows, the JNI reference it is given.
		/// </summary>
		protected SignaturePad (System.IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base (javaReference, transfer)
		{
		}

		[Android.Runtime.Register (".ctor", "(Landroid/content/Context;Landroid/util/AttributeSet;)V", "")]
		public unsafe SignaturePad (Android.Content.Context context, Android.Util.IAttributeSet attrs) : base (System.IntPtr.Zero, Android.Runtime.JniHandleOwnership.DoNotTransfer)
		{
			const string __id = "(Landroid/content/Context;Landroid/util/AttributeSet;)V";

			// A handle may already be attached when the runtime builds this peer around an
			// existing Java object. In that case no second Java instance is created.
			if (Handle != System.IntPtr.Zero)
				return;

			try {
				// The two arguments live on the stack only for this call. A null context or attrs
				// is passed as `IntPtr.Zero`, which Java sees as null.
				Java.Interop.JniArgumentValue* __args = stackalloc Java.Interop.JniArgumentValue [2];
				__args [0] = new Java.Interop.JniArgumentValue (context == null ? System.IntPtr.Zero : context.Handle);
				// `attrs` is typed as an interface, so it is cast to `Java.Lang.Object` to reach
				// its handle.
				__args [1] = new Java.Interop.JniArgumentValue (attrs == null ? System.IntPtr.Zero : ((Java.Lang.Object) attrs).Handle);
				// Passing `GetType()` lets a managed subclass get its own Java type created
				// instead of the base class.
				var __r = _members.InstanceMethods.StartCreateInstance (__id, GetType (), __args);
				// The handle is set before `FinishCreateInstance`, so the Java constructor runs
				// against an object already tied to this peer. `TransferLocalRef` makes the
				// wrapper responsible for the returned local reference.
				SetHandle (__r.Handle, Android.Runtime.JniHandleOwnership.TransferLocalRef);
				_members.InstanceMethods.FinishCreateInstance (__id, this, __args);
			} finally {
				// Keeps `context` and `attrs` reachable until the Java call that uses their raw
				// handles has returned.
				System.GC.KeepAlive (context);
				System.GC.KeepAlive (attrs);
			}
		}

		/// <summary>
		/// Named in the `Register` attribute on `IsEmpty`. The runtime calls it to get the native
		/// entry point for `isEmpty`.
		/// </summary>
		static System.Delegate GetIsEmptyHandler ()
		{
			if (cb_isEmpty == null)
				cb_isEmpty = Android.Runtime.JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_Z) n_IsEmpty);
			return cb_isEmpty;
		}

		/// <summary>
		/// Entry point for Java calls to `isEmpty`. It finds the managed peer without taking
		/// ownership of the incoming handle and returns the virtual `IsEmpty`, so an override
		/// answers.
		/// </summary>
		static bool n_IsEmpty (System.IntPtr jnienv, System.IntPtr native__this)
		{
			var __this = Java.Lang.Object.GetObject<SignaturePad> (jnienv, native__this, Android.Runtime.JniHandleOwnership.DoNotTransfer);
			return __this.IsEmpty;
		}

		public virtual unsafe bool IsEmpty {
			[Android.Runtime.Register ("isEmpty", "()Z", "GetIsEmptyHandler")]
			get {
				// "()Z" is the JNI signature of a no-argument method returning boolean, so the
				// result comes back already as a `bool`.
				var __rm = _members.InstanceMethods.InvokeVirtualBooleanMethod ("isEmpty.()Z", this, null);
				return __rm;
			}
		}

		static System.Delegate GetGetSignatureBitmapHandler ()
		{
			if (cb_getSignatureBitmap == null)
				cb_getSignatureBitmap = Android.Runtime.JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_L) n_GetSignatureBitmap);
			return cb_getSignatureBitmap;
		}

		/// <summary>
		/// Returns a new local reference to the managed bitmap's Java object, which Java receives
		/// as the call's result.
		/// </summary>
		static System.IntPtr n_GetSignatureBitmap (System.IntPtr jnienv, System.IntPtr native__this)
		{
			var __this = Java.Lang.Object.GetObject<SignaturePad> (jnienv, native__this, Android.Runtime.JniHandleOwnership.DoNotTransfer);
			return Android.Runtime.JNIEnv.ToLocalJniHandle (__this.SignatureBitmap);
		}

		static System.Delegate GetSetSignatureBitmap_Landroid_graphics_Bitmap_Handler ()
		{
			if (cb_setSignatureBitmap_Landroid_graphics_Bitmap_ == null)
				cb_setSignatureBitmap_Landroid_graphics_Bitmap_ = Android.Runtime.JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_V) n_SetSignatureBitmap_Landroid_graphics_Bitmap_);
			return cb_setSignatureBitmap_Landroid_graphics_Bitmap_;
		}

		static void n_SetSignatureBitmap_Landroid_graphics_Bitmap_ (System.IntPtr jnienv, System.IntPtr native__this, System.IntPtr native_signature)
		{
			// Both incoming handles belong to the JNI call frame, hence `DoNotTransfer` for the
			// view and for the bitmap.
			var __this = Java.Lang.Object.GetObject<SignaturePad> (jnienv, native__this, Android.Runtime.JniHandleOwnership.DoNotTransfer);
			var signature = Java.Lang.Object.GetObject<Android.Graphics.Bitmap> (native_signature, Android.Runtime.JniHandleOwnership.DoNotTransfer);
			__this.SignatureBitmap = signature;
		}

		public virtual unsafe Android.Graphics.Bitmap SignatureBitmap {
			[Android.Runtime.Register ("getSignatureBitmap", "()Landroid/graphics/Bitmap;", "GetGetSignatureBitmapHandler")]
			get {
				// The getter calls the Java `getSignatureBitmap`. The setter below calls
				// `setSignatureBitmap`, and each has its own native callback.
				var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod ("getSignatureBitmap.()Landroid/graphics/Bitmap;", this, null);
				// `TransferLocalRef` hands the returned local reference to the managed wrapper,
				// which becomes responsible for releasing it.
				return Java.Lang.Object.GetObject<Android.Graphics.Bitmap> (__rm.Handle, Android.Runtime.JniHandleOwnership.TransferLocalRef);
			}
			[Android.Runtime.Register ("setSignatureBitmap", "(Landroid/graphics/Bitmap;)V", "GetSetSignatureBitmap_Landroid_graphics_Bitmap_Handler")]
			set {
				try {
					Java.Interop.JniArgumentValue* __args = stackalloc Java.Interop.JniArgumentValue [1];
					// A null bitmap is sent as `IntPtr.Zero`, which is Java null.
					__args [0] = new Java.Interop.JniArgumentValue (value == null ? System.IntPtr.Zero : value.Handle);
					_members.InstanceMethods.InvokeVirtualVoidMethod ("setSignatureBitmap.(Landroid/graphics/Bitmap;)V", this, __args);
				} finally {
					// Keeps the bitmap wrapper alive until Java has finished with its handle.
					System.GC.KeepAlive (value);
				}
			}
		}

		static System.Delegate GetGetSignatureSvgHandler ()
		{
			if (cb_getSignatureSvg == null)
				cb_getSignatureSvg = Android.Runtime.JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_L) n_GetSignatureSvg);
			return cb_getSignatureSvg;
		}

		static System.IntPtr n_GetSignatureSvg (System.IntPtr jnienv, System.IntPtr native__this)
		{
			var __this = Java.Lang.Object.GetObject<SignaturePad> (jnienv, native__this, Android.Runtime.JniHandleOwnership.DoNotTransfer);
			// Converts the managed string to a new Java string reference returned to the Java
			// caller.
			return Android.Runtime.JNIEnv.NewString (__this.SignatureSvg);
		}

		public virtual unsafe string SignatureSvg {
			[Android.Runtime.Register ("getSignatureSvg", "()Ljava/lang/String;", "GetGetSignatureSvgHandler")]
			get {
				var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod ("getSignatureSvg.()Ljava/lang/String;", this, null);
				// Converts the returned Java string to a managed string and releases the local
				// reference, per `TransferLocalRef`.
				return Android.Runtime.JNIEnv.GetString (__rm.Handle, Android.Runtime.JniHandleOwnership.TransferLocalRef);
			}
		}

		static System.Delegate GetGetTransparentSignatureBitmapHandler ()
		{
			if (cb_getTransparentSignatureBitmap == null)
				cb_getTransparentSignatureBitmap = Android.Runtime.JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_L) n_GetTransparentSignatureBitmap);
			return cb_getTransparentSignatureBitmap;
		}

		static System.IntPtr n_GetTransparentSignatureBitmap (System.IntPtr jnienv, System.IntPtr native__this)
		{
			var __this = Java.Lang.Object.GetObject<SignaturePad> (jnienv, native__this, Android.Runtime.JniHandleOwnership.DoNotTransfer);
			return Android.Runtime.JNIEnv.ToLocalJniHandle (__this.TransparentSignatureBitmap);
		}

		/// <summary>
		/// Binds the no-argument `getTransparentSignatureBitmap`. The overload taking
		/// `trimBlankSpace` is a distinct Java method with a separate key, callback and cached
		/// delegate.
		/// </summary>
		public virtual unsafe Android.Graphics.Bitmap TransparentSignatureBitmap {
			[Android.Runtime.Register ("getTransparentSignatureBitmap", "()Landroid/graphics/Bitmap;", "GetGetTransparentSignatureBitmapHandler")]
			get {
				var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod ("getTransparentSignatureBitmap.()Landroid/graphics/Bitmap;", this, null);
				return Java.Lang.Object.GetObject<Android.Graphics.Bitmap> (__rm.Handle, Android.Runtime.JniHandleOwnership.TransferLocalRef);
			}
		}

		static System.Delegate GetClearHandler ()
		{
			if (cb_clear == null)
				cb_clear = Android.Runtime.JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_V) n_Clear);
			return cb_clear;
		}

		/// <summary>
		/// Entry point for Java calls to `clear`. It dispatches to the virtual `Clear`.
		/// </summary>
		static void n_Clear (System.IntPtr jnienv, System.IntPtr native__this)
		{
			var __this = Java.Lang.Object.GetObject<SignaturePad> (jnienv, native__this, Android.Runtime.JniHandleOwnership.DoNotTransfer);
			__this.Clear ();
		}

		[Android.Runtime.Register ("clear", "()V", "GetClearHandler")]
		public virtual unsafe void Clear ()
		{
			_members.InstanceMethods.InvokeVirtualVoidMethod ("clear.()V", this, null);
		}

		static System.Delegate GetGetTransparentSignatureBitmap_ZHandler ()
		{
			if (cb_getTransparentSignatureBitmap_Z == null)
				cb_getTransparentSignatureBitmap_Z = Android.Runtime.JNINativeWrapper.CreateDelegate ((_JniMarshal_PPZ_L) n_GetTransparentSignatureBitmap_Z);
			return cb_getTransparentSignatureBitmap_Z;
		}

		/// <summary>
		/// The JNI boolean argument arrives already marshalled to `bool` and is forwarded
		/// unchanged.
		/// </summary>
		static System.IntPtr n_GetTransparentSignatureBitmap_Z (System.IntPtr jnienv, System.IntPtr native__this, bool trimBlankSpace)
		{
			var __this = Java.Lang.Object.GetObject<SignaturePad> (jnienv, native__this, Android.Runtime.JniHandleOwnership.DoNotTransfer);
			return Android.Runtime.JNIEnv.ToLocalJniHandle (__this.GetTransparentSignatureBitmap (trimBlankSpace));
		}

		[Android.Runtime.Register ("getTransparentSignatureBitmap", "(Z)Landroid/graphics/Bitmap;", "GetGetTransparentSignatureBitmap_ZHandler")]
		public virtual unsafe Android.Graphics.Bitmap GetTransparentSignatureBitmap (bool trimBlankSpace)
		{
			Java.Interop.JniArgumentValue* __args = stackalloc Java.Interop.JniArgumentValue [1];
			// The single argument is the flag. "(Z)" in the key marks one boolean parameter.
			__args [0] = new Java.Interop.JniArgumentValue (trimBlankSpace);
			var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod ("getTransparentSignatureBitmap.(Z)Landroid/graphics/Bitmap;", this, __args);
			return Java.Lang.Object.GetObject<Android.Graphics.Bitmap> (__rm.Handle, Android.Runtime.JniHandleOwnership.TransferLocalRef);
		}

		static System.Delegate GetSetMaxWidth_FHandler ()
		{
			if (cb_setMaxWidth_F == null)
				cb_setMaxWidth_F = Android.Runtime.JNINativeWrapper.CreateDelegate ((_JniMarshal_PPF_V) n_SetMaxWidth_F);
			return cb_setMaxWidth_F;
		}

		/// <summary>
		/// Entry point for Java calls to `setMaxWidth`. The float is forwarded to the virtual
		/// `SetMaxWidth`.
		/// </summary>
		static void n_SetMaxWidth_F (System.IntPtr jnienv, System.IntPtr native__this, float maxWidth)
		{
			var __this = Java.Lang.Object.GetObject<SignaturePad> (jnienv, native__this, Android.Runtime.JniHandleOwnership.DoNotTransfer);
			__this.SetMaxWidth (maxWidth);
		}

		[Android.Runtime.Register ("setMaxWidth", "(F)V", "GetSetMaxWidth_FHandler")]
		public virtual unsafe void SetMaxWidth (float maxWidth)
		{
			// The float is passed to Java unchanged. No range check is made on the managed side.
			Java.Interop.JniArgumentValue* __args = stackalloc Java.Interop.JniArgumentValue [1];
			__args [0] = new Java.Interop.JniArgumentValue (maxWidth);
			_members.InstanceMethods.InvokeVirtualVoidMethod ("setMaxWidth.(F)V", this, __args);
		}

		static System.Delegate GetSetMinWidth_FHandler ()
		{
			if (cb_setMinWidth_F == null)
				cb_setMinWidth_F = Android.Runtime.JNINativeWrapper.CreateDelegate ((_JniMarshal_PPF_V) n_SetMinWidth_F);
			return cb_setMinWidth_F;
		}

		/// <summary>
		/// Entry point for Java calls to `setMinWidth`, forwarding to the virtual `SetMinWidth`.
		/// </summary>
		static void n_SetMinWidth_F (System.IntPtr jnienv, System.IntPtr native__this, float minWidth)
		{
			var __this = Java.Lang.Object.GetObject<SignaturePad> (jnienv, native__this, Android.Runtime.JniHandleOwnership.DoNotTransfer);
			__this.SetMinWidth (minWidth);
		}

		[Android.Runtime.Register ("setMinWidth", "(F)V", "GetSetMinWidth_FHandler")]
		public virtual unsafe void SetMinWidth (float minWidth)
		{
			// As with `SetMaxWidth`, the value goes to Java unchecked, so the ordering of minimum
			// and maximum is left to the Java side.
			Java.Interop.JniArgumentValue* __args = stackalloc Java.Interop.JniArgumentValue [1];
			__args [0] = new Java.Interop.JniArgumentValue (minWidth);
			_members.InstanceMethods.InvokeVirtualVoidMethod ("setMinWidth.(F)V", this, __args);
		}

		static System.Delegate GetSetOnSignedListener_Lcom_github_gcacace_signaturepad_views_SignaturePad_OnSignedListener_Handler ()
		{
			if (cb_setOnSignedListener_Lcom_github_gcacace_signaturepad_views_SignaturePad_OnSignedListener_ == null)
				cb_setOnSignedListener_Lcom_github_gcacace_signaturepad_views_SignaturePad_OnSignedListener_ = Android.Runtime.JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_V) n_SetOnSignedListener_Lcom_github_gcacace_signaturepad_views_SignaturePad_OnSignedListener_);
			return cb_setOnSignedListener_Lcom_github_gcacace_signaturepad_views_SignaturePad_OnSignedListener_;
		}

		/// <summary>
		/// Entry point for Java calls to `setOnSignedListener`. The incoming listener handle is
		/// wrapped as an `IOnSignedListener` before dispatching to the virtual method.
		/// </summary>
		static void n_SetOnSignedListener_Lcom_github_gcacace_signaturepad_views_SignaturePad_OnSignedListener_ (System.IntPtr jnienv, System.IntPtr native__this, System.IntPtr native_listener)
		{
			var __this = Java.Lang.Object.GetObject<SignaturePad> (jnienv, native__this, Android.Runtime.JniHandleOwnership.DoNotTransfer);
			// If the Java listener has no managed peer, the `Register` attribute on
			// `IOnSignedListener` names `IOnSignedListenerInvoker` as the type to wrap it in.
			var listener = Java.Lang.Object.GetObject<SignaturePad.IOnSignedListener> (native_listener, Android.Runtime.JniHandleOwnership.DoNotTransfer);
			__this.SetOnSignedListener (listener);
		}

		[Android.Runtime.Register ("setOnSignedListener", "(Lcom/github/gcacace/signaturepad/views/SignaturePad$OnSignedListener;)V", "GetSetOnSignedListener_Lcom_github_gcacace_signaturepad_views_SignaturePad_OnSignedListener_Handler")]
		public virtual unsafe void SetOnSignedListener (SignaturePad.IOnSignedListener listener)
		{
			try {
				Java.Interop.JniArgumentValue* __args = stackalloc Java.Interop.JniArgumentValue [1];
				// The cast to `Java.Lang.Object` gives the listener's handle. Both the invoker and
				// the implementor in this class derive from it. A null listener is sent as Java
				// null.
				__args [0] = new Java.Interop.JniArgumentValue (listener == null ? System.IntPtr.Zero : ((Java.Lang.Object) listener).Handle);
				_members.InstanceMethods.InvokeVirtualVoidMethod ("setOnSignedListener.(Lcom/github/gcacace/signaturepad/views/SignaturePad$OnSignedListener;)V", this, __args);
			} finally {
				// Keeps the listener wrapper alive until the Java call returns.
				System.GC.KeepAlive (listener);
			}
		}

		static System.Delegate GetSetPenColor_IHandler ()
		{
			if (cb_setPenColor_I == null)
				cb_setPenColor_I = Android.Runtime.JNINativeWrapper.CreateDelegate ((_JniMarshal_PPI_V) n_SetPenColor_I);
			return cb_setPenColor_I;
		}

		/// <summary>
		/// Entry point for Java calls to `setPenColor`. The int colour is forwarded unchanged.
		/// </summary>
		static void n_SetPenColor_I (System.IntPtr jnienv, System.IntPtr native__this, int color)
		{
			var __this = Java.Lang.Object.GetObject<SignaturePad> (jnienv, native__this, Android.Runtime.JniHandleOwnership.DoNotTransfer);
			__this.SetPenColor (color);
		}

		[Android.Runtime.Register ("setPenColor", "(I)V", "GetSetPenColor_IHandler")]
		public virtual unsafe void SetPenColor (int color)
		{
			Java.Interop.JniArgumentValue* __args = stackalloc Java.Interop.JniArgumentValue [1];
			__args [0] = new Java.Interop.JniArgumentValue (color);
			_members.InstanceMethods.InvokeVirtualVoidMethod ("setPenColor.(I)V", this, __args);
		}

		static System.Delegate GetSetPenColorRes_IHandler ()
		{
			if (cb_setPenColorRes_I == null)
				cb_setPenColorRes_I = Android.Runtime.JNINativeWrapper.CreateDelegate ((_JniMarshal_PPI_V) n_SetPenColorRes_I);
			return cb_setPenColorRes_I;
		}

		/// <summary>
		/// Entry point for Java calls to `setPenColorRes`. This is a separate Java method from
		/// `setPenColor`, so the two int arguments are not interchangeable.
		/// </summary>
		static void n_SetPenColorRes_I (System.IntPtr jnienv, System.IntPtr native__this, int colorRes)
		{
			var __this = Java.Lang.Object.GetObject<SignaturePad> (jnienv, native__this, Android.Runtime.JniHandleOwnership.DoNotTransfer);
			__this.SetPenColorRes (colorRes);
		}

		[Android.Runtime.Register ("setPenColorRes", "(I)V", "GetSetPenColorRes_IHandler")]
		public virtual unsafe void SetPenColorRes (int colorRes)
		{
			Java.Interop.JniArgumentValue* __args = stackalloc Java.Interop.JniArgumentValue [1];
			__args [0] = new Java.Interop.JniArgumentValue (colorRes);
			_members.InstanceMethods.InvokeVirtualVoidMethod ("setPenColorRes.(I)V", this, __args);
		}

		static System.Delegate GetSetVelocityFilterWeight_FHandler ()
		{
			if (cb_setVelocityFilterWeight_F == null)
				cb_setVelocityFilterWeight_F = Android.Runtime.JNINativeWrapper.CreateDelegate ((_JniMarshal_PPF_V) n_SetVelocityFilterWeight_F);
			return cb_setVelocityFilterWeight_F;
		}

		/// <summary>
		/// Entry point for Java calls to `setVelocityFilterWeight`. It forwards the float to the
		/// virtual method.
		/// </summary>
		static void n_SetVelocityFilterWeight_F (System.IntPtr jnienv, System.IntPtr native__this, float velocityFilterWeight)
		{
			var __this = Java.Lang.Object.GetObject<SignaturePad> (jnienv, native__this, Android.Runtime.JniHandleOwnership.DoNotTransfer);
			__this.SetVelocityFilterWeight (velocityFilterWeight);
		}

		[Android.Runtime.Register ("setVelocityFilterWeight", "(F)V", "GetSetVelocityFilterWeight_FHandler")]
		public virtual unsafe void SetVelocityFilterWeight (float velocityFilterWeight)
		{
			Java.Interop.JniArgumentValue* __args = stackalloc Java.Interop.JniArgumentValue [1];
			__args [0] = new Java.Interop.JniArgumentValue (velocityFilterWeight);
			_members.InstanceMethods.InvokeVirtualVoidMethod ("setVelocityFilterWeight.(F)V", this, __args);
		}

		/// <summary>
		/// Adding a handler makes `EventHelper` reuse the shared implementor or create one with
		/// `__CreateIOnSignedListenerImplementor` and install it through `SetOnSignedListener`. The
		/// handler is then appended to `OnClearHandler`.
		/// </summary>
		public event System.EventHandler ClearEvent {
			add {
				Java.Interop.EventHelper.AddEventHandler<SignaturePad.IOnSignedListener, SignaturePad.IOnSignedListenerImplementor> (
						ref weak_implementor_SetOnSignedListener,
						__CreateIOnSignedListenerImplementor,
						SetOnSignedListener,
						__h => __h.OnClearHandler += value);
			}
			// After removing the handler, if `__IsEmpty` reports no handlers left on any of the
			// three events, the Java listener is set to null.
			remove {
				Java.Interop.EventHelper.RemoveEventHandler<SignaturePad.IOnSignedListener, SignaturePad.IOnSignedListenerImplementor> (
						ref weak_implementor_SetOnSignedListener,
						SignaturePad.IOnSignedListenerImplementor.__IsEmpty,
						__v => SetOnSignedListener (null),
						__h => __h.OnClearHandler -= value);
			}
		}

		/// <summary>
		/// Uses the same shared implementor as `ClearEvent` and `StartSigning`, so subscribing here
		/// does not replace handlers on the other two events.
		/// </summary>
		public event System.EventHandler Signed {
			add {
				Java.Interop.EventHelper.AddEventHandler<SignaturePad.IOnSignedListener, SignaturePad.IOnSignedListenerImplementor> (
						ref weak_implementor_SetOnSignedListener,
						__CreateIOnSignedListenerImplementor,
						SetOnSignedListener,
						__h => __h.OnSignedHandler += value);
			}
			remove {
				Java.Interop.EventHelper.RemoveEventHandler<SignaturePad.IOnSignedListener, SignaturePad.IOnSignedListenerImplementor> (
						ref weak_implementor_SetOnSignedListener,
						SignaturePad.IOnSignedListenerImplementor.__IsEmpty,
						__v => SetOnSignedListener (null),
						__h => __h.OnSignedHandler -= value);
			}
		}

		/// <summary>
		/// Same pattern as `Signed`, but it targets `OnStartSigningHandler`.
		/// </summary>
		public event System.EventHandler StartSigning {
			add {
				Java.Interop.EventHelper.AddEventHandler<SignaturePad.IOnSignedListener, SignaturePad.IOnSignedListenerImplementor> (
						ref weak_implementor_SetOnSignedListener,
						__CreateIOnSignedListenerImplementor,
						SetOnSignedListener,
						__h => __h.OnStartSigningHandler += value);
			}
			remove {
				Java.Interop.EventHelper.RemoveEventHandler<SignaturePad.IOnSignedListener, SignaturePad.IOnSignedListenerImplementor> (
						ref weak_implementor_SetOnSignedListener,
						SignaturePad.IOnSignedListenerImplementor.__IsEmpty,
						__v => SetOnSignedListener (null),
						__h => __h.OnStartSigningHandler -= value);
			}
		}

		/// <summary>
		/// Passes this view as the sender, so every handler of the three events receives the view
		/// as its sender argument.
		/// </summary>
		SignaturePad.IOnSignedListenerImplementor __CreateIOnSignedListenerImplementor ()
		{
			return new SignaturePad.IOnSignedListenerImplementor (this);
		}

		/// <summary>
		/// The third `Register` value names the invoker type used to wrap Java listener objects
		/// that have no managed peer.
		/// </summary>
		[Android.Runtime.Register ("com/github/gcacace/signaturepad/views/SignaturePad$OnSignedListener", "", "SignaturePad.Views.SignaturePad/IOnSignedListenerInvoker")]
		public interface IOnSignedListener : Android.Runtime.IJavaObject, System.IDisposable, Java.Interop.IJavaPeerable {

			/// <summary>
			/// Each `Register` names the static handler getter in the invoker that supplies the
			/// native entry point for that callback.
			/// </summary>
			[Android.Runtime.Register ("onClear", "()V", "GetOnClearHandler:SignaturePad.Views.SignaturePad/IOnSignedListenerInvoker, SignaturePad.Droid")]
			void OnClear ();

			[Android.Runtime.Register ("onSigned", "()V", "GetOnSignedHandler:SignaturePad.Views.SignaturePad/IOnSignedListenerInvoker, SignaturePad.Droid")]
			void OnSigned ();

			[Android.Runtime.Register ("onStartSigning", "()V", "GetOnStartSigningHandler:SignaturePad.Views.SignaturePad/IOnSignedListenerInvoker, SignaturePad.Droid")]
			void OnStartSigning ();
		}

		[Android.Runtime.Register ("com/github/gcacace/signaturepad/views/SignaturePad$OnSignedListener", DoNotGenerateAcw = true)]
		internal class IOnSignedListenerInvoker : Java.Lang.Object, IOnSignedListener {

			/// <summary>
			/// Peer data for the listener interface itself. `java_class_ref` from it is used only
			/// by `Validate`.
			/// </summary>
			static readonly Java.Interop.JniPeerMembers _members = new Android.Runtime.XAPeerMembers ("com/github/gcacace/signaturepad/views/SignaturePad$OnSignedListener", typeof (IOnSignedListenerInvoker));

			static System.IntPtr java_class_ref {
				get { return _members.JniPeerType.PeerReference.Handle; }
			}

			public override Java.Interop.JniPeerMembers JniPeerMembers {
				get { return _members; }
			}

			/// <summary>
			/// Returns the runtime class of the wrapped object, looked up in the constructor,
			/// rather than the interface's class.
			/// </summary>
			protected override System.IntPtr ThresholdClass {
				get { return class_ref; }
			}

			protected override System.Type ThresholdType {
				get { return _members.ManagedPeerType; }
			}

			/// <summary>
			/// Global reference to the wrapped object's class. This instance owns it and releases
			/// it in `Dispose`.
			/// </summary>
			System.IntPtr class_ref;

			public static IOnSignedListener GetObject (System.IntPtr handle, Android.Runtime.JniHandleOwnership transfer)
			{
				return Java.Lang.Object.GetObject<IOnSignedListener> (handle, transfer);
			}

			/// <summary>
			/// Runs before the base constructor takes the handle. It throws `InvalidCastException`
			/// if the object does not implement the Java listener interface, naming the actual
			/// class.
			/// </summary>
			static System.IntPtr Validate (System.IntPtr handle)
			{
				if (!Android.Runtime.JNIEnv.IsInstanceOf (handle, java_class_ref))
					throw new System.InvalidCastException (string.Format ("Unable to convert instance of type '{0}' to type '{1}'.",
								Android.Runtime.JNIEnv.GetClassNameFromInstance (handle), "com.github.gcacace.signaturepad.views.SignaturePad.OnSignedListener"));
				return handle;
			}

			protected override void Dispose (bool disposing)
			{
				// The global reference is deleted only if present and then zeroed, so a second
				// `Dispose` does not delete it again.
				if (class_ref != System.IntPtr.Zero)
					Android.Runtime.JNIEnv.DeleteGlobalRef (class_ref);
				class_ref = System.IntPtr.Zero;
				base.Dispose (disposing);
			}

			public IOnSignedListenerInvoker (System.IntPtr handle, Android.Runtime.JniHandleOwnership transfer) : base (Validate (handle), transfer)
			{
				// `GetObjectClass` returns a local reference that is valid only for the current
				// native frame. It is promoted to a global reference for later method lookups,
				// then the local one is freed.
				System.IntPtr local_ref = Android.Runtime.JNIEnv.GetObjectClass (Handle);
				class_ref = Android.Runtime.JNIEnv.NewGlobalRef (local_ref);
				Android.Runtime.JNIEnv.DeleteLocalRef (local_ref);
			}

			static System.Delegate cb_onClear;

			static System.Delegate GetOnClearHandler ()
			{
				if (cb_onClear == null)
					cb_onClear = Android.Runtime.JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_V) n_OnClear);
				return cb_onClear;
			}

			/// <summary>
			/// Entry point for Java calls to `onClear` on a managed listener implementation. It
			/// dispatches through the interface to whichever managed object is the peer.
			/// </summary>
			static void n_OnClear (System.IntPtr jnienv, System.IntPtr native__this)
			{
				var __this = Java.Lang.Object.GetObject<IOnSignedListener> (jnienv, native__this, Android.Runtime.JniHandleOwnership.DoNotTransfer);
				__this.OnClear ();
			}

			/// <summary>
			/// Method ID for `onClear`, looked up on first call from the wrapped object's class and
			/// then reused.
			/// </summary>
			System.IntPtr id_onClear;

			public void OnClear ()
			{
				if (id_onClear == System.IntPtr.Zero)
					id_onClear = Android.Runtime.JNIEnv.GetMethodID (class_ref, "onClear", "()V");
				// Calls the Java object's `onClear` through JNI with no arguments.
				Android.Runtime.JNIEnv.CallVoidMethod (Handle, id_onClear);
			}

			static System.Delegate cb_onSigned;

			static System.Delegate GetOnSignedHandler ()
			{
				if (cb_onSigned == null)
					cb_onSigned = Android.Runtime.JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_V) n_OnSigned);
				return cb_onSigned;
			}

			/// <summary>
			/// Entry point for Java calls to `onSigned` on a managed listener. It dispatches
			/// through the interface.
			/// </summary>
			static void n_OnSigned (System.IntPtr jnienv, System.IntPtr native__this)
			{
				var __this = Java.Lang.Object.GetObject<IOnSignedListener> (jnienv, native__this, Android.Runtime.JniHandleOwnership.DoNotTransfer);
				__this.OnSigned ();
			}

			/// <summary>
			/// Cached on first use, like `id_onClear`.
			/// </summary>
			System.IntPtr id_onSigned;

			public void OnSigned ()
			{
				if (id_onSigned == System.IntPtr.Zero)
					id_onSigned = Android.Runtime.JNIEnv.GetMethodID (class_ref, "onSigned", "()V");
				Android.Runtime.JNIEnv.CallVoidMethod (Handle, id_onSigned);
			}

			static System.Delegate cb_onStartSigning;

			static System.Delegate GetOnStartSigningHandler ()
			{
				if (cb_onStartSigning == null)
					cb_onStartSigning = Android.Runtime.JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_V) n_OnStartSigning);
				return cb_onStartSigning;
			}

			/// <summary>
			/// Entry point for Java calls to `onStartSigning` on a managed listener.
			/// </summary>
			static void n_OnStartSigning (System.IntPtr jnienv, System.IntPtr native__this)
			{
				var __this = Java.Lang.Object.GetObject<IOnSignedListener> (jnienv, native__this, Android.Runtime.JniHandleOwnership.DoNotTransfer);
				__this.OnStartSigning ();
			}

			/// <summary>
			/// Cached on first use, like `id_onClear`.
			/// </summary>
			System.IntPtr id_onStartSigning;

			public void OnStartSigning ()
			{
				if (id_onStartSigning == System.IntPtr.Zero)
					id_onStartSigning = Android.Runtime.JNIEnv.GetMethodID (class_ref, "onStartSigning", "()V");
				Android.Runtime.JNIEnv.CallVoidMethod (Handle, id_onStartSigning);
			}
		}

		[Android.Runtime.Register ("mono/com/github/gcacace/signaturepad/views/SignaturePad_OnSignedListenerImplementor")]
		internal sealed class IOnSignedListenerImplementor : Java.Lang.Object, IOnSignedListener {

			/// <summary>
			/// The object passed as sender to every handler. For the view's events this is the view
			/// itself.
			/// </summary>
			object sender;

			/// <summary>
			/// Multicast delegates that the view's event accessors add to and remove from. Any of
			/// the three may be null.
			/// </summary>
			public System.EventHandler OnClearHandler;
			public System.EventHandler OnSignedHandler;
			public System.EventHandler OnStartSigningHandler;

			/// <summary>
			/// Creates the Java wrapper object through its no-argument constructor. The wrapper
			/// takes over the returned local reference, and `FinishCreateInstance` then runs that
			/// constructor against the handle.
			/// </summary>
			public IOnSignedListenerImplementor (object sender)
				: base (
					Android.Runtime.JNIEnv.StartCreateInstance ("mono/com/github/gcacace/signaturepad/views/SignaturePad_OnSignedListenerImplementor", "()V"),
					Android.Runtime.JniHandleOwnership.TransferLocalRef)
			{
				Android.Runtime.JNIEnv.FinishCreateInstance (Handle, "()V");
				this.sender = sender;
			}

			public void OnClear ()
			{
				// Copying the delegate to a local before the null check means a handler removed
				// between the check and the call cannot cause a null invocation.
				var __h = OnClearHandler;
				if (__h != null)
					__h (sender, new System.EventArgs ());
			}

			public void OnSigned ()
			{
				var __h = OnSignedHandler;
				if (__h != null)
					__h (sender, new System.EventArgs ());
			}

			public void OnStartSigning ()
			{
				var __h = OnStartSigningHandler;
				if (__h != null)
					__h (sender, new System.EventArgs ());
			}

			/// <summary>
			/// True only when all three handler fields are null. For example, with handlers on
			/// `Signed` and `StartSigning` and only the `Signed` one removed, this returns false
			/// and the Java listener stays attached.
			/// </summary>
			internal static bool __IsEmpty (IOnSignedListenerImplementor value)
			{
				return value.OnClearHandler == null && value.OnSignedHandler == null && value.OnStartSigningHandler == null;
			}
		}
	}
}
