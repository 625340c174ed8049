/*
 * Adds an integer WifiDetectStatus to BaseResp's fields, for a Java subclass built from one
 * string. The constructor creates the Java object through this class's own _members table, and the
 * property getter and setter call getWifiDetectStatus and setWifiDetectStatus on that class. For
 * Java calls to an overriding managed subclass, the handler methods build and cache delegates
 * around n_GetWifiDetectStatus and n_SetWifiDetectStatus_I, which resolve the managed peer and use
 * the virtual property.
 */
using System;
using System.Runtime.CompilerServices;
using Android.Runtime;

namespace Galvorio.Torrelio.Support.Api.Entity.Safetydetect {
	[Register ("com/galvorio/torrelio/support/api/entity/safetydetect/WifiDetectResponse", DoNotGenerateAcw=true)]
	public class WifiDetectResponse : global::Galvorio.Torrelio.Support.Api.Entity.Safetydetect.Base.BaseResp {
		/// <summary>
		/// Java class handle for WifiDetectResponse, distinct from BaseResp.class_ref.
		/// </summary>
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
		/// Used when an existing Java reference is wrapped; the public constructor below instead
		/// chains to BaseResp's wrapper form with a zero handle so that no base instance is made.
		/// </summary>
		protected WifiDetectResponse (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer)
		{
		}

		[Register (".ctor", "(Ljava/lang/String;)V", "")]
		public unsafe WifiDetectResponse (string? p0)
			: base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			// Skips creation when a handle is already attached.
			if (Handle != IntPtr.Zero)
				return;

			IntPtr native_p0 = JNIEnv.NewString (p0);
			try {
				JValue* __args = stackalloc JValue [1];
				__args [0] = new JValue (native_p0);
				var __r = _members.InstanceMethods.StartCreateInstance ("(Ljava/lang/String;)V", this.GetType (), __args);
				SetHandle (__r.Handle, JniHandleOwnership.TransferLocalRef);
				_members.InstanceMethods.FinishCreateInstance ("(Ljava/lang/String;)V", this, __args);
			} finally {
				// Releases the temporary Java string for p0 once both creation calls have used it,
				// and also when either of them throws.
				JNIEnv.DeleteLocalRef (native_p0);
			}
		}

		static Delegate? cb_getWifiDetectStatus;
#pragma warning disable 0169
		static Delegate GetGetWifiDetectStatusHandler ()
		{
			if (cb_getWifiDetectStatus == null)
				cb_getWifiDetectStatus = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_I) n_GetWifiDetectStatus);
			return cb_getWifiDetectStatus;
		}

		static int n_GetWifiDetectStatus (IntPtr jnienv, IntPtr native__this)
		{
			global::Galvorio.Torrelio.Support.Api.Entity.Safetydetect.WifiDetectResponse __this = global::Java.Lang.Object.GetObject<global::Galvorio.Torrelio.Support.Api.Entity.Safetydetect.WifiDetectResponse> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			return __this.WifiDetectStatus;
		}
#pragma warning restore 0169

		static Delegate? cb_setWifiDetectStatus_I;
#pragma warning disable 0169
		static Delegate GetSetWifiDetectStatus_IHandler ()
		{
			if (cb_setWifiDetectStatus_I == null)
				cb_setWifiDetectStatus_I = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPI_V) n_SetWifiDetectStatus_I);
			return cb_setWifiDetectStatus_I;
		}

		static void n_SetWifiDetectStatus_I (IntPtr jnienv, IntPtr native__this, int p0)
		{
			global::Galvorio.Torrelio.Support.Api.Entity.Safetydetect.WifiDetectResponse __this = global::Java.Lang.Object.GetObject<global::Galvorio.Torrelio.Support.Api.Entity.Safetydetect.WifiDetectResponse> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			// Assigns through the virtual property, so a managed override of the setter receives
			// the value Java passed.
			__this.WifiDetectStatus = p0;
		}
#pragma warning restore 0169

		public virtual unsafe int WifiDetectStatus {
			[Register ("getWifiDetectStatus", "()I", "GetGetWifiDetectStatusHandler")]
			get {
				const string __id = "getWifiDetectStatus.()I";

				// Calls getWifiDetectStatus virtually on this object's handle and returns the int
				// unchanged; the range and meaning of the status come from the Java side.
				var __rm = _members.InstanceMethods.InvokeVirtualInt32Method (__id, this, null);
				return __rm;
			}
			[Register ("setWifiDetectStatus", "(I)V", "GetSetWifiDetectStatus_IHandler")]
			set {
				const string __id = "setWifiDetectStatus.(I)V";
				JValue* __args = stackalloc JValue [1];
				__args [0] = new JValue (value);
				_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
			}
		}

		static readonly JniPeerMembers _members = new XAPeerMembers ("com/galvorio/torrelio/support/api/entity/safetydetect/WifiDetectResponse", typeof (WifiDetectResponse));

		[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Advanced)]
		[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
		public override global::Java.Interop.JniPeerMembers JniPeerMembers {
			get { return _members; }
		}
	}
}
