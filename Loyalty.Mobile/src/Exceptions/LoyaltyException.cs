/*
 * Exception for data-contract serialization, holding a numeric code under the "loyalty-code"
 * member and its own Message property, which hides the base one.
 */
using System;
using System.Runtime.Serialization;

namespace Loyalty.Mobile.Exceptions
{
	[DataContract]
    public class LoyaltyException : Exception
    {
		[DataMember(Name = "loyalty-code")]
        public int LoyaltyCode { get; set; }
		[DataMember]
        public string Message { get; set; }

		public LoyaltyException(string message)
        {
			Message = message;
        }
        public LoyaltyException()
        { }
    }
}
