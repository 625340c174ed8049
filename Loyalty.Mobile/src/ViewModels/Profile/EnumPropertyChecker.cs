/*
 * Accepts an enum property only when its value is a JSON object whose Id and Name both match an
 * entry in Values; null or any other value type fails.
 */
using Loyalty.Mobile.Enums;
using Loyalty.Mobile.Services.DTOs;
using Newtonsoft.Json.Linq;
using System.Linq;

namespace Loyalty.Mobile.ViewModels.Profile
{
	public class EnumPropertyChecker : PropertyCheckBase
	{
		public EnumPropertyChecker()
		{
			PropertyType = PropertyTypes.Enum;
		}

		public override bool Check(PropertyDTO propertyDTO)
		{
			if (propertyDTO.Value is JObject converted)
			{
				var propObj = converted.ToObject<PropertyValueDTO>();
				if (propObj != null)
				{
					return propertyDTO.Values.FirstOrDefault(x => x.Id == propObj.Id && x.Name == propObj.Name) != null;
				}
			}

			return false;
		}
	}
}
