/*
 * Managed counterpart of a Java class that holds two integer level constants, plus the JNI
 * plumbing that lets the runtime bind instances of it. The shared _members object names the Java
 * class once, and class_ref, JniPeerMembers, ThresholdClass and ThresholdType all read from it.
 * The parameterless constructor creates a Java-side instance through _members and attaches its
 * handle to this wrapper. The (IntPtr, JniHandleOwnership) constructor instead wraps a Java object
 * that already exists.
 */
using System;
using Android.Runtime;
using Java.Interop;

namespace Galvorio.Torrelio.Support.Api.Safetydetect
{
	// Metadata.xml XPath class reference: path="/api/package[@name='com.galvorio.torrelio.support.api.safetydetect']/class[@name='AppsCheckConstants']"
	[global::Android.Runtime.Register ("com/galvorio/torrelio/support/api/safetydetect/AppsCheckConstants", DoNotGenerateAcw=true)]
	public class AppsCheckConstants : global::Java.Lang.Object {
		/// <summary>
		/// Being const, these values are copied into calling code at compile time, so a change here
		/// reaches callers only after they are rebuilt; the attribute ties each one to the Java
		/// field of the given name.
		/// </summary>
		[global::Android.Runtime.RegisterAttribute ("VIRUS_LEVEL_RISK")]
		public const int VirusLevelRisk = (int) 1;
		[global::Android.Runtime.RegisterAttribute ("VIRUS_LEVEL_VIRUS")]
		public const int VirusLevelVirus = (int) 2;

		/// <summary>
		/// Holds the same Java class name as the Register attribute on the class and resolves
		/// members against that class, so the two strings have to stay identical.
		/// </summary>
		static readonly JniPeerMembers _members = new XAPeerMembers ("com/galvorio/torrelio/support/api/safetydetect/AppsCheckConstants", typeof (global::Galvorio.Torrelio.Support.Api.Safetydetect.AppsCheckConstants));
		internal static IntPtr class_ref {
			get {
				return global::Galvorio.Torrelio.Support.Api.Safetydetect.AppsCheckConstants._members.JniPeerType.PeerReference.Handle;
			}
		}

		[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
		[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
		public override global::Java.Interop.JniPeerMembers JniPeerMembers {
			get {
				return global::Galvorio.Torrelio.Support.Api.Safetydetect.AppsCheckConstants._members;
			}
		}

		[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
		[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
		protected override IntPtr ThresholdClass {
			get { return _members.JniPeerType.PeerReference.Handle; }
		}

		[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
		[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
		protected override global::System.Type ThresholdType {
			get { return _members.ManagedPeerType; }
		}

		protected AppsCheckConstants (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer)
		{
		}

		// Metadata.xml XPath constructor reference: path="/api/package[@name='com.galvorio.torrelio.support.api.safetydetect']/class[@name='AppsCheckConstants']/[last()]"
		[Register (".ctor", "()V", "")]
		public unsafe AppsCheckConstants () : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			// If a handle is already set when this body runs, the method returns early and no
			// second Java object is made.
			if (Handle != IntPtr.Zero)
				return;

			try {

				// Passing this.GetType() lets a subclass be created as its own type; SetHandle
				// sits between Start and Finish and takes over the returned local reference, so
				// FinishCreateInstance acts on a wrapper that already has its handle.
				var __r = _members.InstanceMethods.StartCreateInstance ("()V", this.GetType (), null);
				SetHandle (__r.Handle, JniHandleOwnership.TransferLocalRef);
				_members.InstanceMethods.FinishCreateInstance ("()V", this, null);
			} finally {
			}
		}

	}
}
