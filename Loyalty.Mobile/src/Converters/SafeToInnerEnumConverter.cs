using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System;

namespace Loyalty.Mobile.Converters
{
    /// <summary>
    /// Reads an enum by name; a value the enum does not know gives its default instead of an error.
    /// </summary>
    public class SafeToInnerEnumConverter<T> : StringEnumConverter where T : struct
    {
        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            try
            {
                return base.ReadJson(reader, objectType, existingValue, serializer);
            }
            catch (JsonSerializationException)
            {
                return default(T);
            }
        }
    }
}
