/*
 * Declares a nested Style class whose static constructor refreshes Android resource IDs before its
 * first use.
 */
#pragma warning disable 1591

namespace Loyalty.Mobile.DalriVel.Droid {
	public partial class Resource {
		
		public partial class Style {
			
			static Style() {
				Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			/// <summary>
			/// The private constructor keeps Style from being instantiated outside itself.
			/// </summary>
			private Style() {
			}
		}
	}
}
#pragma warning restore 1591
