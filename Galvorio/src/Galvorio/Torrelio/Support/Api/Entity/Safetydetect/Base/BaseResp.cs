/*
 * Exposes a Java response object's error reason string and integer return code to managed code
 * through JNI, and lets Java call back into managed overrides of them. Property accessors look up
 * Java methods by name and signature in the static _members table and invoke them virtually on
 * this object's handle. Each cb_ field caches a delegate built by its handler method around a
 * static n_ callback, which finds the managed peer of the Java object and goes through the virtual
 * property, so subclass overrides run. Construction attaches a new Java instance unless a handle
 * already exists.
 */
using System;
using System.Runtime.CompilerServices;
using Android.Runtime;

namespace Galvorio.Torrelio.Support.Api.Entity.Safetydetect.Base {
	[Register ("com/galvorio/torrelio/support/api/entity/safetydetect/base/BaseResp", DoNotGenerateAcw=true)]
	public class BaseResp : global::Java.Lang.Object {
		internal static IntPtr class_ref {
			get {
				return _members.JniPeerType.PeerReference.Handle;
			}
		}

		[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
		[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Advanced)]
		protected override IntPtr ThresholdClass {
			get { return _members.JniPeerType.PeerReference.Handle; }
		}

		[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
		[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Advanced)]
		protected override global::System.Type ThresholdType {
			get { return _members.ManagedPeerType; }
		}

		/// <summary>
		/// Wraps an existing Java reference, for example when GetObject surfaces a Java object as
		/// this type; transfer decides whether the wrapper takes over that reference.
		/// </summary>
		protected BaseResp (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer)
		{
		}

		[Register (".ctor", "()V", "")]
		public unsafe BaseResp ()
			: base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			// A nonzero handle here means the object is already bound to a Java instance, so a
			// second one is not created.
			if (Handle != IntPtr.Zero)
				return;

			// Passing the runtime type rather than BaseResp lets a managed subclass be
			// instantiated as its own Java type.
			var __r = _members.InstanceMethods.StartCreateInstance ("()V", this.GetType (), null);
			// The handle must be set before FinishCreateInstance, which runs the "()V" constructor
			// on it; TransferLocalRef hands the returned local reference to this wrapper.
			SetHandle (__r.Handle, JniHandleOwnership.TransferLocalRef);
			_members.InstanceMethods.FinishCreateInstance ("()V", this, null);
		}

		static Delegate? cb_getErrorReason;
#pragma warning disable 0169
		/// <summary>
		/// Named in the getter's Register attribute, so the runtime calls it when registering
		/// native methods for a subclass that overrides ErrorReason; the delegate is built once and
		/// then reused.
		/// </summary>
		static Delegate GetGetErrorReasonHandler ()
		{
			if (cb_getErrorReason == null)
				cb_getErrorReason = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_L) n_GetErrorReason);
			return cb_getErrorReason;
		}

		/// <summary>
		/// Runs when Java calls getErrorReason: DoNotTransfer leaves the JVM's reference alone, and
		/// the string goes back as a new local reference, with a null reason becoming a Java null.
		/// </summary>
		static IntPtr n_GetErrorReason (IntPtr jnienv, IntPtr native__this)
		{
			global::Galvorio.Torrelio.Support.Api.Entity.Safetydetect.Base.BaseResp __this = global::Java.Lang.Object.GetObject<global::Galvorio.Torrelio.Support.Api.Entity.Safetydetect.Base.BaseResp> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			return JNIEnv.NewString (__this.ErrorReason);
		}
#pragma warning restore 0169

		static Delegate? cb_setErrorReason_Ljava_lang_String_;
#pragma warning disable 0169
		static Delegate GetSetErrorReason_Ljava_lang_String_Handler ()
		{
			if (cb_setErrorReason_Ljava_lang_String_ == null)
				cb_setErrorReason_Ljava_lang_String_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_V) n_SetErrorReason_Ljava_lang_String_);
			return cb_setErrorReason_Ljava_lang_String_;
		}

		static void n_SetErrorReason_Ljava_lang_String_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			global::Galvorio.Torrelio.Support.Api.Entity.Safetydetect.Base.BaseResp __this = global::Java.Lang.Object.GetObject<global::Galvorio.Torrelio.Support.Api.Entity.Safetydetect.Base.BaseResp> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			// The argument reference belongs to the JVM, so it is converted without being
			// released.
			string? p0 = JNIEnv.GetString (native_p0, JniHandleOwnership.DoNotTransfer);
			__this.ErrorReason = p0;
		}
#pragma warning restore 0169

		public virtual unsafe string? ErrorReason {
			[Register ("getErrorReason", "()Ljava/lang/String;", "GetGetErrorReasonHandler")]
			get {
				const string __id = "getErrorReason.()Ljava/lang/String;";

				var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, null);
				// TransferLocalRef makes GetString release the local reference returned by
				// getErrorReason once it has been converted.
				return JNIEnv.GetString (__rm.Handle, JniHandleOwnership.TransferLocalRef);
			}
			[Register ("setErrorReason", "(Ljava/lang/String;)V", "GetSetErrorReason_Ljava_lang_String_Handler")]
			set {
				const string __id = "setErrorReason.(Ljava/lang/String;)V";
				// The Java copy of value is deleted in finally even when setErrorReason throws, so
				// repeated sets do not pile up local references.
				IntPtr native_value = JNIEnv.NewString (value);
				try {
					JValue* __args = stackalloc JValue [1];
					__args [0] = new JValue (native_value);
					_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
				} finally {
					JNIEnv.DeleteLocalRef (native_value);
				}
			}
		}

		static Delegate? cb_getRtnCode;
#pragma warning disable 0169
		static Delegate GetGetRtnCodeHandler ()
		{
			if (cb_getRtnCode == null)
				cb_getRtnCode = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_I) n_GetRtnCode);
			return cb_getRtnCode;
		}

		static int n_GetRtnCode (IntPtr jnienv, IntPtr native__this)
		{
			global::Galvorio.Torrelio.Support.Api.Entity.Safetydetect.Base.BaseResp __this = global::Java.Lang.Object.GetObject<global::Galvorio.Torrelio.Support.Api.Entity.Safetydetect.Base.BaseResp> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			return __this.RtnCode;
		}
#pragma warning restore 0169

		static Delegate? cb_setRtnCode_I;
#pragma warning disable 0169
		static Delegate GetSetRtnCode_IHandler ()
		{
			if (cb_setRtnCode_I == null)
				cb_setRtnCode_I = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPI_V) n_SetRtnCode_I);
			return cb_setRtnCode_I;
		}

		static void n_SetRtnCode_I (IntPtr jnienv, IntPtr native__this, int p0)
		{
			global::Galvorio.Torrelio.Support.Api.Entity.Safetydetect.Base.BaseResp __this = global::Java.Lang.Object.GetObject<global::Galvorio.Torrelio.Support.Api.Entity.Safetydetect.Base.BaseResp> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			__this.RtnCode = p0;
		}
#pragma warning restore 0169

		public virtual unsafe int RtnCode {
			[Register ("getRtnCode", "()I", "GetGetRtnCodeHandler")]
			get {
				const string __id = "getRtnCode.()I";

				var __rm = _members.InstanceMethods.InvokeVirtualInt32Method (__id, this, null);
				return __rm;
			}
			[Register ("setRtnCode", "(I)V", "GetSetRtnCode_IHandler")]
			set {
				const string __id = "setRtnCode.(I)V";
				// An int goes into the JValue directly, so unlike the string setter there is no
				// reference to release.
				JValue* __args = stackalloc JValue [1];
				__args [0] = new JValue (value);
				_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
			}
		}

		/// <summary>
		/// Binds the Java class name to this managed type; every "name.signature" key used above is
		/// resolved against this class.
		/// </summary>
		static readonly JniPeerMembers _members = new XAPeerMembers ("com/galvorio/torrelio/support/api/entity/safetydetect/base/BaseResp", typeof (BaseResp));

		[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Advanced)]
		[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
		public override global::Java.Interop.JniPeerMembers JniPeerMembers {
			// Exposes this type's member table through the base class's JniPeerMembers property.
			get { return _members; }
		}
	}
}
