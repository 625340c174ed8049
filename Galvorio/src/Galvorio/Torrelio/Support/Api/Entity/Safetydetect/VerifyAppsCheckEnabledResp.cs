/*
 * Adds a boolean Result to BaseResp's error reason and return code, for a Java subclass that is
 * built from one string. Its own _members table names its Java class, so Result and the
 * constructor resolve there while inherited properties keep using BaseResp's table. When Java
 * calls getResult or setResult on an overriding managed subclass, the cached delegates route to
 * n_GetResult and n_SetResult_Z, which go through the virtual Result property.
 */
using System;
using System.Runtime.CompilerServices;
using Android.Runtime;

namespace Galvorio.Torrelio.Support.Api.Entity.Safetydetect {
	[Register ("com/galvorio/torrelio/support/api/entity/safetydetect/VerifyAppsCheckEnabledResp", DoNotGenerateAcw=true)]
	public class VerifyAppsCheckEnabledResp : global::Galvorio.Torrelio.Support.Api.Entity.Safetydetect.Base.BaseResp {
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

		protected VerifyAppsCheckEnabledResp (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer)
		{
		}

		/// <summary>
		/// Chaining to the protected wrapper constructor with a zero handle keeps BaseResp() from
		/// creating a "()V" Java instance, leaving this constructor to create the only one.
		/// </summary>
		[Register (".ctor", "(Ljava/lang/String;)V", "")]
		public unsafe VerifyAppsCheckEnabledResp (string? p0)
			: base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			if (Handle != IntPtr.Zero)
				return;

			// p0 becomes a local Java string reference; finally deletes it whether or not the Java
			// constructor succeeds, after it has been passed to both creation steps.
			IntPtr native_p0 = JNIEnv.NewString (p0);
			try {
				JValue* __args = stackalloc JValue [1];
				__args [0] = new JValue (native_p0);
				// The signature picks the Java constructor taking one String; the same __args must
				// go to FinishCreateInstance, which runs that constructor.
				var __r = _members.InstanceMethods.StartCreateInstance ("(Ljava/lang/String;)V", this.GetType (), __args);
				SetHandle (__r.Handle, JniHandleOwnership.TransferLocalRef);
				_members.InstanceMethods.FinishCreateInstance ("(Ljava/lang/String;)V", this, __args);
			} finally {
				JNIEnv.DeleteLocalRef (native_p0);
			}
		}

		static Delegate? cb_getResult;
#pragma warning disable 0169
		static Delegate GetGetResultHandler ()
		{
			if (cb_getResult == null)
				cb_getResult = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_Z) n_GetResult);
			return cb_getResult;
		}

		/// <summary>
		/// Java boolean results travel as bool here, matching the delegate shape _JniMarshal_PP_Z
		/// declared for this callback.
		/// </summary>
		static bool n_GetResult (IntPtr jnienv, IntPtr native__this)
		{
			global::Galvorio.Torrelio.Support.Api.Entity.Safetydetect.VerifyAppsCheckEnabledResp __this = global::Java.Lang.Object.GetObject<global::Galvorio.Torrelio.Support.Api.Entity.Safetydetect.VerifyAppsCheckEnabledResp> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			return __this.Result;
		}
#pragma warning restore 0169

		static Delegate? cb_setResult_Z;
#pragma warning disable 0169
		static Delegate GetSetResult_ZHandler ()
		{
			if (cb_setResult_Z == null)
				cb_setResult_Z = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPZ_V) n_SetResult_Z);
			return cb_setResult_Z;
		}

		static void n_SetResult_Z (IntPtr jnienv, IntPtr native__this, bool p0)
		{
			global::Galvorio.Torrelio.Support.Api.Entity.Safetydetect.VerifyAppsCheckEnabledResp __this = global::Java.Lang.Object.GetObject<global::Galvorio.Torrelio.Support.Api.Entity.Safetydetect.VerifyAppsCheckEnabledResp> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			__this.Result = p0;
		}
#pragma warning restore 0169

		/// <summary>
		/// Reads and writes go to Java's getResult and setResult, where Z in the signatures is the
		/// JNI code for boolean.
		/// </summary>
		public virtual unsafe bool Result {
			[Register ("getResult", "()Z", "GetGetResultHandler")]
			get {
				const string __id = "getResult.()Z";

				var __rm = _members.InstanceMethods.InvokeVirtualBooleanMethod (__id, this, null);
				return __rm;
			}
			[Register ("setResult", "(Z)V", "GetSetResult_ZHandler")]
			set {
				const string __id = "setResult.(Z)V";
				JValue* __args = stackalloc JValue [1];
				__args [0] = new JValue (value);
				_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
			}
		}

		/// <summary>
		/// Kept separate from BaseResp's table, because getResult and the String constructor are
		/// looked up on this subclass's Java class, not the base class.
		/// </summary>
		static readonly JniPeerMembers _members = new XAPeerMembers ("com/galvorio/torrelio/support/api/entity/safetydetect/VerifyAppsCheckEnabledResp", typeof (VerifyAppsCheckEnabledResp));

		[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Advanced)]
		[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
		public override global::Java.Interop.JniPeerMembers JniPeerMembers {
			get { return _members; }
		}
	}
}
