#pragma warning disable 1591

namespace Loyalty.Mobile.JALLEVIO.Droid
{
	public partial class Resource
	{
		public partial class Drawable
		{
			// aapt resource value: 0x7f0801f1
			public const int ic_hidePassword = 2131165425;

			// aapt resource value: 0x7f0801f2
			public const int ic_showPassword = 2131165426;

			// aapt resource value: 0x7f0801f3
			public const int icon_map_pin_default = 2131165427;

			// aapt resource value: 0x7f0801f4
			public const int icon_map_pin_favorite = 2131165428;
		}

		public partial class Id
		{
			// aapt resource value: 0x7f090000
			public const int infoWindowSubtitle = 2131296256;

			// aapt resource value: 0x7f090001
			public const int infoWindowTitle = 2131296257;

			// aapt resource value: 0x7f090002
			public const int showRoute = 2131296258;

			// aapt resource value: 0x7f090003
			public const int showRouteParent = 2131296259;

			// aapt resource value: 0x7f090004
			public const int stopwatchSubcriptionValue = 2131296260;

			// aapt resource value: 0x7f090005
			public const int stopwatchSubscription = 2131296261;

			// aapt resource value: 0x7f090006
			public const int stopwatchSubscriptionName = 2131296262;
		}

		public partial class Layout
		{
			// aapt resource value: 0x7f0c0000
			public const int custom_info_window_with_header = 2131492864;

			// aapt resource value: 0x7f0c0001
			public const int custom_info_window_without_header = 2131492865;
		}

		public partial class String
		{
			// aapt resource value: 0x7f120000
			public const int app_name = 2131886080;

			// aapt resource value: 0x7f120001
			public const int app_name_desc = 2131886081;
		}
	}
}
#pragma warning restore 1591
