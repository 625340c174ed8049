#pragma warning disable 1591

namespace Loyalty.Mobile.JALLEVIO.Droid
{
	/// <summary>
	///  Auto-generated class by Xamarin. Represents application resources
	/// </summary>
	public partial class Resource
	{
		/// <summary>
		///  Inner class. There is a child class inside Resource for each of the possible resource folders.
		///  Note that this class will have a compiler error, if you place a file in an xml- resource
		///  to support a specific output (like bool, color, string, dimen, etc.) resource .
		///  The resource values files must all have the same resource keys!
		/// </summary>
		public partial class Styleable
		{
			private Styleable()
			{
			}
		}
    
		/// <summary>
		///  Auto-generated class by Xamarin. Represents application resources
		/// </summary>
		public partial class Xml
		{
			// aapt resource value: 0x7f130000
			public const int image_share_filepaths = 2131951616;
			
			// aapt resource value: 0x7f130001
			public const int standalone_badge = 2131951617;
			
			// aapt resource value: 0x7f130002
			public const int standalone_badge_gravity_bottom_end = 2131951618;
			
			// aapt resource value: 0x7f130003
			public const int standalone_badge_gravity_bottom_start = 2131951619;
			
			// aapt resource value: 0x7f130004
			public const int standalone_badge_gravity_top_start = 2131951620;
			
			// aapt resource value: 0x7f130005
			public const int standalone_badge_offset = 2131951621;
			
			// aapt resource value: 0x7f130006
			public const int xamarin_essentials_fileprovider_file_paths = 2131951622;
			
			static Xml()
			{
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Xml()
			{
			}
		}
	}
}
#pragma warning restore 1591
