/*
 * Wraps a Java object of the SafetyDetectClient class so managed code can call it through the
 * ISafetyDetectClient interface, and exposes static callbacks through which Java can call a
 * managed implementation of that interface. The constructor first checks that the handle's class
 * matches, then keeps a global reference to the object's runtime class in class_ref. Each member
 * resolves its Java method ID against class_ref on first use and caches it. It then invokes the
 * method and wraps the returned local reference in a Task that takes ownership of it. Array
 * arguments are copied back after each call in both directions, and Dispose releases class_ref.
 */
#pragma warning disable 1591

using System;
using Android.Runtime;
using Java.Interop;

namespace Galvorio.Torrelio.Support.Api.Safetydetect
{
	/// <summary>
	/// DoNotGenerateAcw=true means no Android callable wrapper class is produced for this type; it
	/// only adapts an existing Java object to the managed interface.
	/// </summary>
	[global::Android.Runtime.Register ("com/galvorio/torrelio/support/api/safetydetect/SafetyDetectClient", DoNotGenerateAcw=true)]
	internal class ISafetyDetectClientInvoker : global::Java.Lang.Object, global::Galvorio.Torrelio.Support.Api.Safetydetect.ISafetyDetectClient {
		/// <summary>
		/// The class handle comes from the static _members, so Validate can check a handle's type
		/// before any instance (and its own class_ref) exists.
		/// </summary>
		static IntPtr java_class_ref {
			get {
				return _members.JniPeerType.PeerReference.Handle;
			}
		}

		/// <summary>
		/// Every instance returns the same static _members, which is keyed by the Java class name
		/// at the end of the file.
		/// </summary>
		[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
		[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
		public override global::Java.Interop.JniPeerMembers JniPeerMembers {
			get {
				return _members;
			}
		}

		/// <summary>
		/// This returns the per-instance class_ref, the runtime class of the wrapped object, rather
		/// than the static class from _members.
		/// </summary>
		[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
		[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
		protected override IntPtr ThresholdClass {
			get {
				return class_ref;
			}
		}

		[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
		[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
		protected override global::System.Type ThresholdType {
			get {
				return _members.ManagedPeerType;
			}
		}

		/// <summary>
		/// A JNI global reference owned by this instance, created in the constructor and deleted in
		/// Dispose; every method ID below is looked up against it, so it must stay valid for as
		/// long as members are called.
		/// </summary>
		IntPtr class_ref;

		/// <summary>
		/// Returns a managed peer for the handle typed as the interface; transfer states whether
		/// ownership of the JNI reference passes to that peer.
		/// </summary>
		public static ISafetyDetectClient GetObject (IntPtr handle, Android.Runtime.JniHandleOwnership transfer)
		{
			return global::Java.Lang.Object.GetObject<Galvorio.Torrelio.Support.Api.Safetydetect.ISafetyDetectClient>(handle, transfer);
		}

		/// <summary>
		/// This runs as the base-constructor argument, so a handle whose object is not an instance
		/// of the Java class throws InvalidCastException before any peer is built around it; the
		/// message names the actual class found.
		/// </summary>
		static IntPtr Validate (IntPtr handle)
		{
			if (!Android.Runtime.JNIEnv.IsInstanceOf (handle, java_class_ref))
				throw new InvalidCastException (string.Format ("Unable to convert instance of type '{0}' to type '{1}'.",
						Android.Runtime.JNIEnv.GetClassNameFromInstance (handle), "com.galvorio.torrelio.support.api.safetydetect.SafetyDetectClient"));
			return handle;
		}

		/// <summary>
		/// class_ref is zeroed after its global reference is deleted, so a second Dispose call
		/// skips the delete; the base class then handles the object's own handle.
		/// </summary>
		protected override void Dispose (bool disposing)
		{
			if (this.class_ref != IntPtr.Zero)
				Android.Runtime.JNIEnv.DeleteGlobalRef (this.class_ref);
			this.class_ref = IntPtr.Zero;
			base.Dispose (disposing);
		}

		/// <summary>
		/// GetObjectClass returns a local reference that is only valid in the current JNI frame.
		/// Promoting it to a global reference lets method lookups work later from any call.
		/// Deleting the local copy afterwards keeps the JNI local-reference table from growing.
		/// </summary>
		public ISafetyDetectClientInvoker (IntPtr handle, Android.Runtime.JniHandleOwnership transfer) : base (Validate (handle), transfer)
		{
			IntPtr local_ref = Android.Runtime.JNIEnv.GetObjectClass (((global::Java.Lang.Object) this).Handle);
			this.class_ref = Android.Runtime.JNIEnv.NewGlobalRef (local_ref);
			Android.Runtime.JNIEnv.DeleteLocalRef (local_ref);
		}

		/// <summary>
		/// A single delegate cached per type and shared by all instances, built on first request of
		/// the handler below.
		/// </summary>
		static Delegate cb_getMaliciousAppsList;
#pragma warning disable 0169
		/// <summary>
		/// The delegate shape is (JNIEnv pointer, Java this, returned object reference); wrapping
		/// through JNINativeWrapper.CreateDelegate lets managed exceptions be handled at the native
		/// boundary instead of unwinding into Java.
		/// </summary>
		static Delegate GetGetMaliciousAppsListHandler ()
		{
			if (cb_getMaliciousAppsList == null)
				cb_getMaliciousAppsList = Android.Runtime.JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr>) n_GetMaliciousAppsList);
			return cb_getMaliciousAppsList;
		}

		/// <summary>
		/// The Java this reference belongs to the caller, so DoNotTransfer is used and the peer
		/// must not delete it. The Task result is turned into a fresh local reference that Java
		/// receives as the return value.
		/// </summary>
		static IntPtr n_GetMaliciousAppsList (IntPtr jnienv, IntPtr native__this)
		{
			var __this = global::Java.Lang.Object.GetObject<Galvorio.Torrelio.Support.Api.Safetydetect.ISafetyDetectClient> (jnienv, native__this, Android.Runtime.JniHandleOwnership.DoNotTransfer);
			return Android.Runtime.JNIEnv.ToLocalJniHandle (__this.MaliciousAppsList);
		}
#pragma warning restore 0169

		/// <summary>
		/// Zero means not yet resolved; each instance keeps its own copy because IDs are looked up
		/// against that instance's class_ref.
		/// </summary>
		IntPtr id_getMaliciousAppsList;
		/// <summary>
		/// Maps to the Java getter with descriptor "()L...Task;", which takes no arguments and
		/// returns an object. Each read makes a new Java call and a new wrapper. TransferLocalRef
		/// gives that wrapper ownership of the returned local reference, so nothing here deletes
		/// it.
		/// </summary>
		public global::Galvorio.Hmf.Tasks.Task MaliciousAppsList {
			get {
				if (id_getMaliciousAppsList == IntPtr.Zero)
					id_getMaliciousAppsList = JNIEnv.GetMethodID (class_ref, "getMaliciousAppsList", "()Lcom/galvorio/hmf/tasks/Task;");
				return global::Java.Lang.Object.GetObject<Galvorio.Hmf.Tasks.Task> (JNIEnv.CallObjectMethod  (Handle, id_getMaliciousAppsList), JniHandleOwnership.TransferLocalRef);
			}
		}

		static Delegate cb_getRiskToken;
#pragma warning disable 0169
		static Delegate GetGetRiskTokenHandler ()
		{
			if (cb_getRiskToken == null)
				cb_getRiskToken = Android.Runtime.JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr>) n_GetRiskToken);
			return cb_getRiskToken;
		}

		/// <summary>
		/// Same bridge as the other no-argument callbacks: unwrap this without taking ownership,
		/// read RiskToken, hand back a new local reference.
		/// </summary>
		static IntPtr n_GetRiskToken (IntPtr jnienv, IntPtr native__this)
		{
			var __this = global::Java.Lang.Object.GetObject<Galvorio.Torrelio.Support.Api.Safetydetect.ISafetyDetectClient> (jnienv, native__this, Android.Runtime.JniHandleOwnership.DoNotTransfer);
			return Android.Runtime.JNIEnv.ToLocalJniHandle (__this.RiskToken);
		}
#pragma warning restore 0169

		IntPtr id_getRiskToken;
		/// <summary>
		/// Each access calls getRiskToken again instead of reusing an earlier Task.
		/// </summary>
		public global::Galvorio.Hmf.Tasks.Task RiskToken {
			get {
				if (id_getRiskToken == IntPtr.Zero)
					id_getRiskToken = JNIEnv.GetMethodID (class_ref, "getRiskToken", "()Lcom/galvorio/hmf/tasks/Task;");
				return global::Java.Lang.Object.GetObject<Galvorio.Hmf.Tasks.Task> (JNIEnv.CallObjectMethod  (Handle, id_getRiskToken), JniHandleOwnership.TransferLocalRef);
			}
		}

		static Delegate cb_getWifiDetectStatus;
#pragma warning disable 0169
		static Delegate GetGetWifiDetectStatusHandler ()
		{
			if (cb_getWifiDetectStatus == null)
				cb_getWifiDetectStatus = Android.Runtime.JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr>) n_GetWifiDetectStatus);
			return cb_getWifiDetectStatus;
		}

		static IntPtr n_GetWifiDetectStatus (IntPtr jnienv, IntPtr native__this)
		{
			var __this = global::Java.Lang.Object.GetObject<Galvorio.Torrelio.Support.Api.Safetydetect.ISafetyDetectClient> (jnienv, native__this, Android.Runtime.JniHandleOwnership.DoNotTransfer);
			return Android.Runtime.JNIEnv.ToLocalJniHandle (__this.WifiDetectStatus);
		}
#pragma warning restore 0169

		IntPtr id_getWifiDetectStatus;
		/// <summary>
		/// Follows the same lazy-ID, call, and wrap path as MaliciousAppsList, against the Java
		/// getter getWifiDetectStatus.
		/// </summary>
		public global::Galvorio.Hmf.Tasks.Task WifiDetectStatus {
			get {
				if (id_getWifiDetectStatus == IntPtr.Zero)
					id_getWifiDetectStatus = JNIEnv.GetMethodID (class_ref, "getWifiDetectStatus", "()Lcom/galvorio/hmf/tasks/Task;");
				return global::Java.Lang.Object.GetObject<Galvorio.Hmf.Tasks.Task> (JNIEnv.CallObjectMethod  (Handle, id_getWifiDetectStatus), JniHandleOwnership.TransferLocalRef);
			}
		}

		static Delegate cb_enableAppsCheck;
#pragma warning disable 0169
		static Delegate GetEnableAppsCheckHandler ()
		{
			if (cb_enableAppsCheck == null)
				cb_enableAppsCheck = Android.Runtime.JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr>) n_EnableAppsCheck);
			return cb_enableAppsCheck;
		}

		static IntPtr n_EnableAppsCheck (IntPtr jnienv, IntPtr native__this)
		{
			var __this = global::Java.Lang.Object.GetObject<Galvorio.Torrelio.Support.Api.Safetydetect.ISafetyDetectClient> (jnienv, native__this, Android.Runtime.JniHandleOwnership.DoNotTransfer);
			return Android.Runtime.JNIEnv.ToLocalJniHandle (__this.EnableAppsCheck ());
		}
#pragma warning restore 0169

		IntPtr id_enableAppsCheck;
		/// <summary>
		/// A method rather than a property because its Java name lacks the get prefix; the call
		/// path is otherwise identical to the getters above.
		/// </summary>
		public global::Galvorio.Hmf.Tasks.Task EnableAppsCheck ()
		{
			if (id_enableAppsCheck == IntPtr.Zero)
				id_enableAppsCheck = JNIEnv.GetMethodID (class_ref, "enableAppsCheck", "()Lcom/galvorio/hmf/tasks/Task;");
			return global::Java.Lang.Object.GetObject<Galvorio.Hmf.Tasks.Task> (JNIEnv.CallObjectMethod  (Handle, id_enableAppsCheck), JniHandleOwnership.TransferLocalRef);
		}

		static Delegate cb_initAntiFraud_Ljava_lang_String_;
#pragma warning disable 0169
		static Delegate GetInitAntiFraud_Ljava_lang_String_Handler ()
		{
			if (cb_initAntiFraud_Ljava_lang_String_ == null)
				cb_initAntiFraud_Ljava_lang_String_ = Android.Runtime.JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr, IntPtr>) n_InitAntiFraud_Ljava_lang_String_);
			return cb_initAntiFraud_Ljava_lang_String_;
		}

		/// <summary>
		/// The Java string argument is read into a managed string without taking its reference,
		/// since Java still owns it for the length of the call.
		/// </summary>
		static IntPtr n_InitAntiFraud_Ljava_lang_String_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			var __this = global::Java.Lang.Object.GetObject<Galvorio.Torrelio.Support.Api.Safetydetect.ISafetyDetectClient> (jnienv, native__this, Android.Runtime.JniHandleOwnership.DoNotTransfer);
			var p0 = Android.Runtime.JNIEnv.GetString (native_p0, Android.Runtime.JniHandleOwnership.DoNotTransfer);
			return Android.Runtime.JNIEnv.ToLocalJniHandle (__this.InitAntiFraud (p0));
		}
#pragma warning restore 0169

		IntPtr id_initAntiFraud_Ljava_lang_String_;
		/// <summary>
		/// The descriptor "(Ljava/lang/String;)..." takes one string, so one JValue slot is
		/// stack-allocated and filled in parameter order.
		/// </summary>
		public unsafe global::Galvorio.Hmf.Tasks.Task InitAntiFraud (string p0)
		{
			if (id_initAntiFraud_Ljava_lang_String_ == IntPtr.Zero)
				id_initAntiFraud_Ljava_lang_String_ = JNIEnv.GetMethodID (class_ref, "initAntiFraud", "(Ljava/lang/String;)Lcom/galvorio/hmf/tasks/Task;");
			// NewString creates a Java string as a local reference. It is deleted only after the
			// result has been wrapped, because Java may still read it during CallObjectMethod.
			IntPtr native_p0 = JNIEnv.NewString (p0);
			JValue* __args = stackalloc JValue [1];
			__args [0] = new JValue (native_p0);
			var __rm = global::Java.Lang.Object.GetObject<global::Galvorio.Hmf.Tasks.Task> (JNIEnv.CallObjectMethod  (Handle, id_initAntiFraud_Ljava_lang_String_, __args), JniHandleOwnership.TransferLocalRef);
			JNIEnv.DeleteLocalRef (native_p0);
			return __rm;
		}

		static Delegate cb_initUrlCheck;
#pragma warning disable 0169
		static Delegate GetInitUrlCheckHandler ()
		{
			if (cb_initUrlCheck == null)
				cb_initUrlCheck = Android.Runtime.JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr>) n_InitUrlCheck);
			return cb_initUrlCheck;
		}

		static IntPtr n_InitUrlCheck (IntPtr jnienv, IntPtr native__this)
		{
			var __this = global::Java.Lang.Object.GetObject<Galvorio.Torrelio.Support.Api.Safetydetect.ISafetyDetectClient> (jnienv, native__this, Android.Runtime.JniHandleOwnership.DoNotTransfer);
			return Android.Runtime.JNIEnv.ToLocalJniHandle (__this.InitUrlCheck ());
		}
#pragma warning restore 0169

		IntPtr id_initUrlCheck;
		/// <summary>
		/// Same no-argument pattern; the cached ID is only valid for this instance's class_ref.
		/// </summary>
		public global::Galvorio.Hmf.Tasks.Task InitUrlCheck ()
		{
			if (id_initUrlCheck == IntPtr.Zero)
				id_initUrlCheck = JNIEnv.GetMethodID (class_ref, "initUrlCheck", "()Lcom/galvorio/hmf/tasks/Task;");
			return global::Java.Lang.Object.GetObject<Galvorio.Hmf.Tasks.Task> (JNIEnv.CallObjectMethod  (Handle, id_initUrlCheck), JniHandleOwnership.TransferLocalRef);
		}

		static Delegate cb_initUserDetect;
#pragma warning disable 0169
		static Delegate GetInitUserDetectHandler ()
		{
			if (cb_initUserDetect == null)
				cb_initUserDetect = Android.Runtime.JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr>) n_InitUserDetect);
			return cb_initUserDetect;
		}

		static IntPtr n_InitUserDetect (IntPtr jnienv, IntPtr native__this)
		{
			var __this = global::Java.Lang.Object.GetObject<Galvorio.Torrelio.Support.Api.Safetydetect.ISafetyDetectClient> (jnienv, native__this, Android.Runtime.JniHandleOwnership.DoNotTransfer);
			return Android.Runtime.JNIEnv.ToLocalJniHandle (__this.InitUserDetect ());
		}
#pragma warning restore 0169

		IntPtr id_initUserDetect;
		/// <summary>
		/// Resolves initUserDetect once per instance, then returns a fresh Task on every call.
		/// </summary>
		public global::Galvorio.Hmf.Tasks.Task InitUserDetect ()
		{
			if (id_initUserDetect == IntPtr.Zero)
				id_initUserDetect = JNIEnv.GetMethodID (class_ref, "initUserDetect", "()Lcom/galvorio/hmf/tasks/Task;");
			return global::Java.Lang.Object.GetObject<Galvorio.Hmf.Tasks.Task> (JNIEnv.CallObjectMethod  (Handle, id_initUserDetect), JniHandleOwnership.TransferLocalRef);
		}

		static Delegate cb_isVerifyAppsCheck;
#pragma warning disable 0169
		static Delegate GetIsVerifyAppsCheckHandler ()
		{
			if (cb_isVerifyAppsCheck == null)
				cb_isVerifyAppsCheck = Android.Runtime.JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr>) n_IsVerifyAppsCheck);
			return cb_isVerifyAppsCheck;
		}

		static IntPtr n_IsVerifyAppsCheck (IntPtr jnienv, IntPtr native__this)
		{
			var __this = global::Java.Lang.Object.GetObject<Galvorio.Torrelio.Support.Api.Safetydetect.ISafetyDetectClient> (jnienv, native__this, Android.Runtime.JniHandleOwnership.DoNotTransfer);
			return Android.Runtime.JNIEnv.ToLocalJniHandle (__this.IsVerifyAppsCheck ());
		}
#pragma warning restore 0169

		IntPtr id_isVerifyAppsCheck;
		/// <summary>
		/// Despite the is prefix, the descriptor shows a Task return rather than a Java boolean, so
		/// the answer is not available as a plain value here.
		/// </summary>
		public global::Galvorio.Hmf.Tasks.Task IsVerifyAppsCheck ()
		{
			if (id_isVerifyAppsCheck == IntPtr.Zero)
				id_isVerifyAppsCheck = JNIEnv.GetMethodID (class_ref, "isVerifyAppsCheck", "()Lcom/galvorio/hmf/tasks/Task;");
			return global::Java.Lang.Object.GetObject<Galvorio.Hmf.Tasks.Task> (JNIEnv.CallObjectMethod  (Handle, id_isVerifyAppsCheck), JniHandleOwnership.TransferLocalRef);
		}

		static Delegate cb_releaseAntiFraud;
#pragma warning disable 0169
		static Delegate GetReleaseAntiFraudHandler ()
		{
			if (cb_releaseAntiFraud == null)
				cb_releaseAntiFraud = Android.Runtime.JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr>) n_ReleaseAntiFraud);
			return cb_releaseAntiFraud;
		}

		static IntPtr n_ReleaseAntiFraud (IntPtr jnienv, IntPtr native__this)
		{
			var __this = global::Java.Lang.Object.GetObject<Galvorio.Torrelio.Support.Api.Safetydetect.ISafetyDetectClient> (jnienv, native__this, Android.Runtime.JniHandleOwnership.DoNotTransfer);
			return Android.Runtime.JNIEnv.ToLocalJniHandle (__this.ReleaseAntiFraud ());
		}
#pragma warning restore 0169

		IntPtr id_releaseAntiFraud;
		/// <summary>
		/// Same path as the other no-argument calls; calling it does not reset any state held by
		/// this wrapper.
		/// </summary>
		public global::Galvorio.Hmf.Tasks.Task ReleaseAntiFraud ()
		{
			if (id_releaseAntiFraud == IntPtr.Zero)
				id_releaseAntiFraud = JNIEnv.GetMethodID (class_ref, "releaseAntiFraud", "()Lcom/galvorio/hmf/tasks/Task;");
			return global::Java.Lang.Object.GetObject<Galvorio.Hmf.Tasks.Task> (JNIEnv.CallObjectMethod  (Handle, id_releaseAntiFraud), JniHandleOwnership.TransferLocalRef);
		}

		static Delegate cb_shutdownUrlCheck;
#pragma warning disable 0169
		static Delegate GetShutdownUrlCheckHandler ()
		{
			if (cb_shutdownUrlCheck == null)
				cb_shutdownUrlCheck = Android.Runtime.JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr>) n_ShutdownUrlCheck);
			return cb_shutdownUrlCheck;
		}

		static IntPtr n_ShutdownUrlCheck (IntPtr jnienv, IntPtr native__this)
		{
			var __this = global::Java.Lang.Object.GetObject<Galvorio.Torrelio.Support.Api.Safetydetect.ISafetyDetectClient> (jnienv, native__this, Android.Runtime.JniHandleOwnership.DoNotTransfer);
			return Android.Runtime.JNIEnv.ToLocalJniHandle (__this.ShutdownUrlCheck ());
		}
#pragma warning restore 0169

		IntPtr id_shutdownUrlCheck;
		/// <summary>
		/// Same lazy-lookup-and-wrap path, against shutdownUrlCheck.
		/// </summary>
		public global::Galvorio.Hmf.Tasks.Task ShutdownUrlCheck ()
		{
			if (id_shutdownUrlCheck == IntPtr.Zero)
				id_shutdownUrlCheck = JNIEnv.GetMethodID (class_ref, "shutdownUrlCheck", "()Lcom/galvorio/hmf/tasks/Task;");
			return global::Java.Lang.Object.GetObject<Galvorio.Hmf.Tasks.Task> (JNIEnv.CallObjectMethod  (Handle, id_shutdownUrlCheck), JniHandleOwnership.TransferLocalRef);
		}

		static Delegate cb_shutdownUserDetect;
#pragma warning disable 0169
		static Delegate GetShutdownUserDetectHandler ()
		{
			if (cb_shutdownUserDetect == null)
				cb_shutdownUserDetect = Android.Runtime.JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr>) n_ShutdownUserDetect);
			return cb_shutdownUserDetect;
		}

		static IntPtr n_ShutdownUserDetect (IntPtr jnienv, IntPtr native__this)
		{
			var __this = global::Java.Lang.Object.GetObject<Galvorio.Torrelio.Support.Api.Safetydetect.ISafetyDetectClient> (jnienv, native__this, Android.Runtime.JniHandleOwnership.DoNotTransfer);
			return Android.Runtime.JNIEnv.ToLocalJniHandle (__this.ShutdownUserDetect ());
		}
#pragma warning restore 0169

		IntPtr id_shutdownUserDetect;
		/// <summary>
		/// Same pattern; the returned Task wraps a reference this wrapper does not delete.
		/// </summary>
		public global::Galvorio.Hmf.Tasks.Task ShutdownUserDetect ()
		{
			if (id_shutdownUserDetect == IntPtr.Zero)
				id_shutdownUserDetect = JNIEnv.GetMethodID (class_ref, "shutdownUserDetect", "()Lcom/galvorio/hmf/tasks/Task;");
			return global::Java.Lang.Object.GetObject<Galvorio.Hmf.Tasks.Task> (JNIEnv.CallObjectMethod  (Handle, id_shutdownUserDetect), JniHandleOwnership.TransferLocalRef);
		}

		static Delegate cb_sysIntegrity_arrayBLjava_lang_String_;
#pragma warning disable 0169
		static Delegate GetSysIntegrity_arrayBLjava_lang_String_Handler ()
		{
			if (cb_sysIntegrity_arrayBLjava_lang_String_ == null)
				cb_sysIntegrity_arrayBLjava_lang_String_ = Android.Runtime.JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr, IntPtr, IntPtr>) n_SysIntegrity_arrayBLjava_lang_String_);
			return cb_sysIntegrity_arrayBLjava_lang_String_;
		}

		/// <summary>
		/// The Java byte array is copied into a new managed array before the call. After the
		/// managed SysIntegrity returns, its contents are copied back into the Java array. Writes
		/// the implementation makes to p0 are therefore visible to the Java caller, and a null
		/// array skips the copy-back.
		/// </summary>
		static IntPtr n_SysIntegrity_arrayBLjava_lang_String_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0, IntPtr native_p1)
		{
			var __this = global::Java.Lang.Object.GetObject<Galvorio.Torrelio.Support.Api.Safetydetect.ISafetyDetectClient> (jnienv, native__this, Android.Runtime.JniHandleOwnership.DoNotTransfer);
			byte[] p0 = (byte[]) Android.Runtime.JNIEnv.GetArray (native_p0, Android.Runtime.JniHandleOwnership.DoNotTransfer, typeof (byte));
			var p1 = Android.Runtime.JNIEnv.GetString (native_p1, Android.Runtime.JniHandleOwnership.DoNotTransfer);
			IntPtr __ret = Android.Runtime.JNIEnv.ToLocalJniHandle (__this.SysIntegrity (p0, p1));
			if (p0 != null)
				Android.Runtime.JNIEnv.CopyArray (p0, native_p0);
			return __ret;
		}
#pragma warning restore 0169

		/// <summary>
		/// Separate from the request-object overload's ID because both Java methods are named
		/// sysIntegrity and differ only in descriptor.
		/// </summary>
		IntPtr id_sysIntegrity_arrayBLjava_lang_String_;
		/// <summary>
		/// NewArray copies p0 into a new Java byte[]; with 16 managed bytes, Java receives a
		/// byte[16]. After the call, CopyArray writes the Java array back into p0, so bytes changed
		/// on the Java side appear in the caller's array. The copy-back and local-reference delete
		/// run only when p0 is not null, and the string reference is always deleted.
		/// </summary>
		public unsafe global::Galvorio.Hmf.Tasks.Task SysIntegrity (byte[] p0, string p1)
		{
			if (id_sysIntegrity_arrayBLjava_lang_String_ == IntPtr.Zero)
				id_sysIntegrity_arrayBLjava_lang_String_ = JNIEnv.GetMethodID (class_ref, "sysIntegrity", "([BLjava/lang/String;)Lcom/galvorio/hmf/tasks/Task;");
			IntPtr native_p0 = JNIEnv.NewArray (p0);
			IntPtr native_p1 = JNIEnv.NewString (p1);
			JValue* __args = stackalloc JValue [2];
			__args [0] = new JValue (native_p0);
			__args [1] = new JValue (native_p1);
			var __rm = global::Java.Lang.Object.GetObject<global::Galvorio.Hmf.Tasks.Task> (JNIEnv.CallObjectMethod  (Handle, id_sysIntegrity_arrayBLjava_lang_String_, __args), JniHandleOwnership.TransferLocalRef);
			// The copy-back must run before DeleteLocalRef; once the reference is deleted the Java
			// array can no longer be read.
			if (p0 != null) {
				JNIEnv.CopyArray (native_p0, p0);
				JNIEnv.DeleteLocalRef (native_p0);
			}
			JNIEnv.DeleteLocalRef (native_p1);
			return __rm;
		}

		static Delegate cb_sysIntegrity_Lcom_galvorio_torrelio_support_api_entity_safetydetect_SysIntegrityRequest_;
#pragma warning disable 0169
		static Delegate GetSysIntegrity_Lcom_galvorio_torrelio_support_api_entity_safetydetect_SysIntegrityRequest_Handler ()
		{
			if (cb_sysIntegrity_Lcom_galvorio_torrelio_support_api_entity_safetydetect_SysIntegrityRequest_ == null)
				cb_sysIntegrity_Lcom_galvorio_torrelio_support_api_entity_safetydetect_SysIntegrityRequest_ = Android.Runtime.JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr, IntPtr>) n_SysIntegrity_Lcom_galvorio_torrelio_support_api_entity_safetydetect_SysIntegrityRequest_);
			return cb_sysIntegrity_Lcom_galvorio_torrelio_support_api_entity_safetydetect_SysIntegrityRequest_;
		}

		/// <summary>
		/// The request argument is wrapped as a managed peer without taking ownership, because the
		/// reference belongs to the Java caller.
		/// </summary>
		static IntPtr n_SysIntegrity_Lcom_galvorio_torrelio_support_api_entity_safetydetect_SysIntegrityRequest_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			var __this = global::Java.Lang.Object.GetObject<Galvorio.Torrelio.Support.Api.Safetydetect.ISafetyDetectClient> (jnienv, native__this, Android.Runtime.JniHandleOwnership.DoNotTransfer);
			var p0 = global::Java.Lang.Object.GetObject<global::Galvorio.Torrelio.Support.Api.Entity.Safetydetect.SysIntegrityRequest> (native_p0, Android.Runtime.JniHandleOwnership.DoNotTransfer);
			return Android.Runtime.JNIEnv.ToLocalJniHandle (__this.SysIntegrity (p0));
		}
#pragma warning restore 0169

		IntPtr id_sysIntegrity_Lcom_galvorio_torrelio_support_api_entity_safetydetect_SysIntegrityRequest_;
		/// <summary>
		/// The request is already a Java peer, so its existing handle is passed directly. No new
		/// local reference is made here, so there is nothing to delete afterwards, and a null
		/// request is sent to Java as a null reference.
		/// </summary>
		public unsafe global::Galvorio.Hmf.Tasks.Task SysIntegrity (global::Galvorio.Torrelio.Support.Api.Entity.Safetydetect.SysIntegrityRequest p0)
		{
			if (id_sysIntegrity_Lcom_galvorio_torrelio_support_api_entity_safetydetect_SysIntegrityRequest_ == IntPtr.Zero)
				id_sysIntegrity_Lcom_galvorio_torrelio_support_api_entity_safetydetect_SysIntegrityRequest_ = JNIEnv.GetMethodID (class_ref, "sysIntegrity", "(Lcom/galvorio/torrelio/support/api/entity/safetydetect/SysIntegrityRequest;)Lcom/galvorio/hmf/tasks/Task;");
			JValue* __args = stackalloc JValue [1];
			__args [0] = new JValue (p0 == null ? IntPtr.Zero : ((global::Java.Lang.Object) p0).Handle);
			return global::Java.Lang.Object.GetObject<global::Galvorio.Hmf.Tasks.Task> (JNIEnv.CallObjectMethod  (Handle, id_sysIntegrity_Lcom_galvorio_torrelio_support_api_entity_safetydetect_SysIntegrityRequest_, __args), JniHandleOwnership.TransferLocalRef);
		}

		static Delegate cb_urlCheck_Ljava_lang_String_Ljava_lang_String_arrayI;
#pragma warning disable 0169
		static Delegate GetUrlCheck_Ljava_lang_String_Ljava_lang_String_arrayIHandler ()
		{
			if (cb_urlCheck_Ljava_lang_String_Ljava_lang_String_arrayI == null)
				cb_urlCheck_Ljava_lang_String_Ljava_lang_String_arrayI = Android.Runtime.JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr, IntPtr, IntPtr, IntPtr>) n_UrlCheck_Ljava_lang_String_Ljava_lang_String_arrayI);
			return cb_urlCheck_Ljava_lang_String_Ljava_lang_String_arrayI;
		}

		/// <summary>
		/// Both strings are read as managed copies and the int array is copied in. After UrlCheck
		/// returns, the array is copied back so changes made by the managed code reach the Java
		/// array; a null array skips that step.
		/// </summary>
		static IntPtr n_UrlCheck_Ljava_lang_String_Ljava_lang_String_arrayI (IntPtr jnienv, IntPtr native__this, IntPtr native_p0, IntPtr native_p1, IntPtr native_p2)
		{
			var __this = global::Java.Lang.Object.GetObject<Galvorio.Torrelio.Support.Api.Safetydetect.ISafetyDetectClient> (jnienv, native__this, Android.Runtime.JniHandleOwnership.DoNotTransfer);
			var p0 = Android.Runtime.JNIEnv.GetString (native_p0, Android.Runtime.JniHandleOwnership.DoNotTransfer);
			var p1 = Android.Runtime.JNIEnv.GetString (native_p1, Android.Runtime.JniHandleOwnership.DoNotTransfer);
			int[] p2 = (int[]) Android.Runtime.JNIEnv.GetArray (native_p2, Android.Runtime.JniHandleOwnership.DoNotTransfer, typeof (int));
			IntPtr __ret = Android.Runtime.JNIEnv.ToLocalJniHandle (__this.UrlCheck (p0, p1, p2));
			if (p2 != null)
				Android.Runtime.JNIEnv.CopyArray (p2, native_p2);
			return __ret;
		}
#pragma warning restore 0169

		IntPtr id_urlCheck_Ljava_lang_String_Ljava_lang_String_arrayI;
		/// <summary>
		/// Because p2 is params, a caller can write UrlCheck(a, b, 1, 3), which builds int[]{1, 3}
		/// and sends Java an int[2]. The three JValue slots follow the descriptor's order of
		/// string, string, int array.
		/// </summary>
		public unsafe global::Galvorio.Hmf.Tasks.Task UrlCheck (string p0, string p1, params int[] p2)
		{
			if (id_urlCheck_Ljava_lang_String_Ljava_lang_String_arrayI == IntPtr.Zero)
				id_urlCheck_Ljava_lang_String_Ljava_lang_String_arrayI = JNIEnv.GetMethodID (class_ref, "urlCheck", "(Ljava/lang/String;Ljava/lang/String;[I)Lcom/galvorio/hmf/tasks/Task;");
			IntPtr native_p0 = JNIEnv.NewString (p0);
			IntPtr native_p1 = JNIEnv.NewString (p1);
			IntPtr native_p2 = JNIEnv.NewArray (p2);
			JValue* __args = stackalloc JValue [3];
			__args [0] = new JValue (native_p0);
			__args [1] = new JValue (native_p1);
			__args [2] = new JValue (native_p2);
			var __rm = global::Java.Lang.Object.GetObject<global::Galvorio.Hmf.Tasks.Task> (JNIEnv.CallObjectMethod  (Handle, id_urlCheck_Ljava_lang_String_Ljava_lang_String_arrayI, __args), JniHandleOwnership.TransferLocalRef);
			// The strings are not read back, so their local references are released right after
			// the call. The array is copied back first and only then released.
			JNIEnv.DeleteLocalRef (native_p0);
			JNIEnv.DeleteLocalRef (native_p1);
			if (p2 != null) {
				JNIEnv.CopyArray (native_p2, p2);
				JNIEnv.DeleteLocalRef (native_p2);
			}
			return __rm;
		}

		static Delegate cb_userDetection_Ljava_lang_String_;
#pragma warning disable 0169
		/// <summary>
		/// The delegate shape adds one IntPtr for the single string parameter before the return
		/// value.
		/// </summary>
		static Delegate GetUserDetection_Ljava_lang_String_Handler ()
		{
			if (cb_userDetection_Ljava_lang_String_ == null)
				cb_userDetection_Ljava_lang_String_ = Android.Runtime.JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr, IntPtr>) n_UserDetection_Ljava_lang_String_);
			return cb_userDetection_Ljava_lang_String_;
		}

		static IntPtr n_UserDetection_Ljava_lang_String_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			var __this = global::Java.Lang.Object.GetObject<Galvorio.Torrelio.Support.Api.Safetydetect.ISafetyDetectClient> (jnienv, native__this, Android.Runtime.JniHandleOwnership.DoNotTransfer);
			var p0 = Android.Runtime.JNIEnv.GetString (native_p0, Android.Runtime.JniHandleOwnership.DoNotTransfer);
			return Android.Runtime.JNIEnv.ToLocalJniHandle (__this.UserDetection (p0));
		}
#pragma warning restore 0169

		IntPtr id_userDetection_Ljava_lang_String_;
		/// <summary>
		/// Same single-string marshalling as InitAntiFraud: create the Java string, call, wrap the
		/// result, then delete the string's local reference.
		/// </summary>
		public unsafe global::Galvorio.Hmf.Tasks.Task UserDetection (string p0)
		{
			if (id_userDetection_Ljava_lang_String_ == IntPtr.Zero)
				id_userDetection_Ljava_lang_String_ = JNIEnv.GetMethodID (class_ref, "userDetection", "(Ljava/lang/String;)Lcom/galvorio/hmf/tasks/Task;");
			IntPtr native_p0 = JNIEnv.NewString (p0);
			JValue* __args = stackalloc JValue [1];
			__args [0] = new JValue (native_p0);
			var __rm = global::Java.Lang.Object.GetObject<global::Galvorio.Hmf.Tasks.Task> (JNIEnv.CallObjectMethod  (Handle, id_userDetection_Ljava_lang_String_, __args), JniHandleOwnership.TransferLocalRef);
			JNIEnv.DeleteLocalRef (native_p0);
			return __rm;
		}

		/// <summary>
		/// Static peer members keyed by the Java class name. java_class_ref, JniPeerMembers and
		/// ThresholdType all read from it, so it must be initialized before any validation or
		/// lookup runs.
		/// </summary>
		static readonly JniPeerMembers _members = new XAPeerMembers ("com/galvorio/torrelio/support/api/safetydetect/SafetyDetectClient", typeof (ISafetyDetectClientInvoker));
	}
}
