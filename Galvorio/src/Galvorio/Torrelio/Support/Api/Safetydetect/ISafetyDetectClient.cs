/*
 * Declares the managed view of a Java client interface whose operations each return a Task object.
 * Register attributes map every member to a Java method name and JNI signature, and name a handler
 * on the invoker class given in the attribute's third argument, which supplies the JNI plumbing
 * for Java objects implementing the interface. The three get-prefixed Java methods appear as
 * read-only properties and the rest as methods. Results are the Java-bound Task type rather than
 * .NET tasks, so completion handling goes through that type.
 */
using System;
using System.Runtime.CompilerServices;
using Android.Runtime;

namespace Galvorio.Torrelio.Support.Api.Safetydetect {
	// Metadata.xml XPath interface reference: path="/api/package[@name='com.galvorio.torrelio.support.api.safetydetect']/interface[@name='SafetyDetectClient']"
	[Register ("com/galvorio/torrelio/support/api/safetydetect/SafetyDetectClient", "", "Galvorio.Torrelio.Support.Api.Safetydetect.ISafetyDetectClientInvoker")]
	public interface ISafetyDetectClient : IJavaObject {

		/// <summary>
		/// Read-only property for Java getWifiDetectStatus, which takes no arguments and returns a
		/// Task.
		/// </summary>
		Galvorio.Hmf.Tasks.Task? WifiDetectStatus {
			[Register ("getWifiDetectStatus", "()Lcom/galvorio/hmf/tasks/Task;", "GetGetWifiDetectStatusHandler:Galvorio.Torrelio.Support.Api.Safetydetect.ISafetyDetectClientInvoker, Galvorio.Torrelio.Safetydetect")] get;
		}

		/// <summary>
		/// Every member here returns a nullable Task, mirroring a Java object return that may be
		/// null.
		/// </summary>
		[Register ("enableAppsCheck", "()Lcom/galvorio/hmf/tasks/Task;", "GetEnableAppsCheckHandler:Galvorio.Torrelio.Support.Api.Safetydetect.ISafetyDetectClientInvoker, Galvorio.Torrelio.Safetydetect")]
		Galvorio.Hmf.Tasks.Task? EnableAppsCheck ();

		[Register ("isVerifyAppsCheck", "()Lcom/galvorio/hmf/tasks/Task;", "GetIsVerifyAppsCheckHandler:Galvorio.Torrelio.Support.Api.Safetydetect.ISafetyDetectClientInvoker, Galvorio.Torrelio.Safetydetect")]
		Galvorio.Hmf.Tasks.Task? IsVerifyAppsCheck ();

		/// <summary>
		/// Takes one string, passed to Java initAntiFraud as java.lang.String.
		/// </summary>
		[Register ("initAntiFraud", "(Ljava/lang/String;)Lcom/galvorio/hmf/tasks/Task;", "GetInitAntiFraud_Ljava_lang_String_Handler:Galvorio.Torrelio.Support.Api.Safetydetect.ISafetyDetectClientInvoker, Galvorio.Torrelio.Safetydetect")]
		Galvorio.Hmf.Tasks.Task? InitAntiFraud (string? p0);

		[Register ("releaseAntiFraud", "()Lcom/galvorio/hmf/tasks/Task;", "GetReleaseAntiFraudHandler:Galvorio.Torrelio.Support.Api.Safetydetect.ISafetyDetectClientInvoker, Galvorio.Torrelio.Safetydetect")]
		Galvorio.Hmf.Tasks.Task? ReleaseAntiFraud ();

		/// <summary>
		/// InitUrlCheck and ShutdownUrlCheck both take no arguments and return a Task.
		/// </summary>
		[Register ("initUrlCheck", "()Lcom/galvorio/hmf/tasks/Task;", "GetInitUrlCheckHandler:Galvorio.Torrelio.Support.Api.Safetydetect.ISafetyDetectClientInvoker, Galvorio.Torrelio.Safetydetect")]
		Galvorio.Hmf.Tasks.Task? InitUrlCheck ();

		[Register ("shutdownUrlCheck", "()Lcom/galvorio/hmf/tasks/Task;", "GetShutdownUrlCheckHandler:Galvorio.Torrelio.Support.Api.Safetydetect.ISafetyDetectClientInvoker, Galvorio.Torrelio.Safetydetect")]
		Galvorio.Hmf.Tasks.Task? ShutdownUrlCheck ();

		[Register ("urlCheck", "(Ljava/lang/String;Ljava/lang/String;[I)Lcom/galvorio/hmf/tasks/Task;", "GetUrlCheck_Ljava_lang_String_Ljava_lang_String_arrayIHandler:Galvorio.Torrelio.Support.Api.Safetydetect.ISafetyDetectClientInvoker, Galvorio.Torrelio.Safetydetect")]
		Galvorio.Hmf.Tasks.Task? UrlCheck (string? p0, string? p1, params int[]? p2);

		/// <summary>
		/// Java overload of sysIntegrity taking a byte array and a string; the signature keeps it
		/// apart from the request-object form below.
		/// </summary>
		[Register ("sysIntegrity", "([BLjava/lang/String;)Lcom/galvorio/hmf/tasks/Task;", "GetSysIntegrity_arrayBLjava_lang_String_Handler:Galvorio.Torrelio.Support.Api.Safetydetect.ISafetyDetectClientInvoker, Galvorio.Torrelio.Safetydetect")]
		Galvorio.Hmf.Tasks.Task? SysIntegrity (byte[]? p0, string? p1);

		/// <summary>
		/// Same Java name as above, selected by its single SysIntegrityRequest parameter.
		/// </summary>
		[Register ("sysIntegrity", "(Lcom/galvorio/torrelio/support/api/entity/safetydetect/SysIntegrityRequest;)Lcom/galvorio/hmf/tasks/Task;", "GetSysIntegrity_Lcom_galvorio_torrelio_support_api_entity_safetydetect_SysIntegrityRequest_Handler:Galvorio.Torrelio.Support.Api.Safetydetect.ISafetyDetectClientInvoker, Galvorio.Torrelio.Safetydetect")]
		Galvorio.Hmf.Tasks.Task? SysIntegrity (global::Galvorio.Torrelio.Support.Api.Entity.Safetydetect.SysIntegrityRequest? p0);

		/// <summary>
		/// Getter-only, like the other get-prefixed Java methods in this interface.
		/// </summary>
		Galvorio.Hmf.Tasks.Task? MaliciousAppsList {
			[Register ("getMaliciousAppsList", "()Lcom/galvorio/hmf/tasks/Task;", "GetGetMaliciousAppsListHandler:Galvorio.Torrelio.Support.Api.Safetydetect.ISafetyDetectClientInvoker, Galvorio.Torrelio.Safetydetect")] get;
		}

		/// <summary>
		/// Passes one string to Java userDetection and returns its Task.
		/// </summary>
		[Register ("userDetection", "(Ljava/lang/String;)Lcom/galvorio/hmf/tasks/Task;", "GetUserDetection_Ljava_lang_String_Handler:Galvorio.Torrelio.Support.Api.Safetydetect.ISafetyDetectClientInvoker, Galvorio.Torrelio.Safetydetect")]
		Galvorio.Hmf.Tasks.Task? UserDetection (string? p0);

		[Register ("initUserDetect", "()Lcom/galvorio/hmf/tasks/Task;", "GetInitUserDetectHandler:Galvorio.Torrelio.Support.Api.Safetydetect.ISafetyDetectClientInvoker, Galvorio.Torrelio.Safetydetect")]
		Galvorio.Hmf.Tasks.Task? InitUserDetect ();

		[Register ("shutdownUserDetect", "()Lcom/galvorio/hmf/tasks/Task;", "GetShutdownUserDetectHandler:Galvorio.Torrelio.Support.Api.Safetydetect.ISafetyDetectClientInvoker, Galvorio.Torrelio.Safetydetect")]
		Galvorio.Hmf.Tasks.Task? ShutdownUserDetect ();

		/// <summary>
		/// RiskToken maps to getRiskToken, taking no arguments and returning a Task.
		/// </summary>
		Galvorio.Hmf.Tasks.Task? RiskToken {
			[Register ("getRiskToken", "()Lcom/galvorio/hmf/tasks/Task;", "GetGetRiskTokenHandler:Galvorio.Torrelio.Support.Api.Safetydetect.ISafetyDetectClientInvoker, Galvorio.Torrelio.Safetydetect")] get;
		}
	}
}
