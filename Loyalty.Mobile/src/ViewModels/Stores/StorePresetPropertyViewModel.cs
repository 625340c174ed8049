/*
 * Store property tagged with a preset type, which JSON reads through SafeToInnerEnumConverter.
 */
using Loyalty.Mobile.Converters;
using Loyalty.Mobile.Enums;
using Newtonsoft.Json;
using SQLite;

namespace Loyalty.Mobile.ViewModels.Stores
{
	public class StorePresetPropertyViewModel : StoreBasePropertyViewModel
	{
		[JsonConverter(typeof(SafeToInnerEnumConverter<PresetPropertyType>))]
		public virtual PresetPropertyType PresetPropertyType { get; set; }
	}
}
