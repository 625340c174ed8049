/*
 * Maps Java class names in three packages to managed types so the runtime can pick the right
 * wrapper for a Java object. RegisterPackages hands the package names and one lookup function per
 * package to TypeManager. When a class from one of those packages is met, the matching function
 * builds its name table on first use and passes it to Lookup, which turns the managed name found
 * there into a Type. The tables are static fields that stay null until their package is first
 * asked for.
 */
using System;
using System.Runtime.CompilerServices;
using System.Diagnostics.CodeAnalysis;

namespace Java.Interop {
	internal class __TypeRegistrations {
		static string[] package_com_galvorio_torrelio_support_api_entity_safetydetect_base_mappings;
		static string[] package_com_galvorio_torrelio_support_api_entity_safetydetect_mappings;
		static string[] package_com_galvorio_torrelio_support_api_safetydetect_mappings;

		public static void RegisterPackages ()
		{
			// Order matters: the i-th package here is served by the i-th function in the array
			// passed next, so the two lists must be kept in step.
			var packages = new string[] {
		                "com/galvorio/torrelio/support/api/entity/safetydetect/base",
		                "com/galvorio/torrelio/support/api/entity/safetydetect",
		                "com/galvorio/torrelio/support/api/safetydetect",
			};
			TypeManager.RegisterPackages (packages, new System.Converter <string, Type>[] {
				lookup_com_galvorio_torrelio_support_api_entity_safetydetect_base_package,
				lookup_com_galvorio_torrelio_support_api_entity_safetydetect_package,
				lookup_com_galvorio_torrelio_support_api_safetydetect_package,
			});
		}

		/// <summary>
		/// Returns null both when the Java name has no entry and when Type.GetType cannot find the
		/// named type, since that overload returns null rather than throwing.
		/// </summary>
		static Type Lookup (string[] mappings, string javaType)
		{
			var managedType = TypeManager.LookupTypeMapping (mappings, javaType);
			if (managedType != null)
				return System.Type.GetType (managedType);
			return null;
		}

		static Type lookup_com_galvorio_torrelio_support_api_entity_safetydetect_base_package (string klass)
		{
			// Each entry reads "java/class/Name:Managed.Type.Name"; for example the BaseResp Java
			// name pairs with Galvorio.Torrelio.Support.Api.Entity.Safetydetect.Base.BaseResp. The
			// array is built on the first call only and reused after that.
			if (package_com_galvorio_torrelio_support_api_entity_safetydetect_base_mappings == null)
				package_com_galvorio_torrelio_support_api_entity_safetydetect_base_mappings = new string[] {
					"com/galvorio/torrelio/support/api/entity/safetydetect/base/BaseResp:Galvorio.Torrelio.Support.Api.Entity.Safetydetect.Base.BaseResp",
				};
			return Lookup (package_com_galvorio_torrelio_support_api_entity_safetydetect_base_mappings, klass);
		}

		static Type lookup_com_galvorio_torrelio_support_api_entity_safetydetect_package (string klass)
		{
			// A Java class added to this package needs its own entry here, otherwise Lookup
			// returns null for it.
			if (package_com_galvorio_torrelio_support_api_entity_safetydetect_mappings == null)
				package_com_galvorio_torrelio_support_api_entity_safetydetect_mappings = new string[] {
					"com/galvorio/torrelio/support/api/entity/safetydetect/MaliciousAppsData:Galvorio.Torrelio.Support.Api.Entity.Safetydetect.MaliciousAppsData",
					"com/galvorio/torrelio/support/api/entity/safetydetect/MaliciousAppsListResp:Galvorio.Torrelio.Support.Api.Entity.Safetydetect.MaliciousAppsListResp",
					"com/galvorio/torrelio/support/api/entity/safetydetect/RiskTokenResponse:Galvorio.Torrelio.Support.Api.Entity.Safetydetect.RiskTokenResponse",
					"com/galvorio/torrelio/support/api/entity/safetydetect/SysIntegrityRequest:Galvorio.Torrelio.Support.Api.Entity.Safetydetect.SysIntegrityRequest",
					"com/galvorio/torrelio/support/api/entity/safetydetect/SysIntegrityResp:Galvorio.Torrelio.Support.Api.Entity.Safetydetect.SysIntegrityResp",
					"com/galvorio/torrelio/support/api/entity/safetydetect/UrlCheckResponse:Galvorio.Torrelio.Support.Api.Entity.Safetydetect.UrlCheckResponse",
					"com/galvorio/torrelio/support/api/entity/safetydetect/UrlCheckThreat:Galvorio.Torrelio.Support.Api.Entity.Safetydetect.UrlCheckThreat",
					"com/galvorio/torrelio/support/api/entity/safetydetect/UserDetectResponse:Galvorio.Torrelio.Support.Api.Entity.Safetydetect.UserDetectResponse",
					"com/galvorio/torrelio/support/api/entity/safetydetect/VerifyAppsCheckEnabledResp:Galvorio.Torrelio.Support.Api.Entity.Safetydetect.VerifyAppsCheckEnabledResp",
					"com/galvorio/torrelio/support/api/entity/safetydetect/WifiDetectResponse:Galvorio.Torrelio.Support.Api.Entity.Safetydetect.WifiDetectResponse",
				};
			return Lookup (package_com_galvorio_torrelio_support_api_entity_safetydetect_mappings, klass);
		}

		static Type lookup_com_galvorio_torrelio_support_api_safetydetect_package (string klass)
		{
			// The AppsCheckConstants entry links the Java class from the first file to its managed
			// wrapper.
			if (package_com_galvorio_torrelio_support_api_safetydetect_mappings == null)
				package_com_galvorio_torrelio_support_api_safetydetect_mappings = new string[] {
					"com/galvorio/torrelio/support/api/safetydetect/AppsCheckConstants:Galvorio.Torrelio.Support.Api.Safetydetect.AppsCheckConstants",
					"com/galvorio/torrelio/support/api/safetydetect/SafetyDetect:Galvorio.Torrelio.Support.Api.Safetydetect.SafetyDetect",
					"com/galvorio/torrelio/support/api/safetydetect/SafetyDetectStatusCodes:Galvorio.Torrelio.Support.Api.Safetydetect.SafetyDetectStatusCodes",
				};
			return Lookup (package_com_galvorio_torrelio_support_api_safetydetect_mappings, klass);
		}
	}
}
