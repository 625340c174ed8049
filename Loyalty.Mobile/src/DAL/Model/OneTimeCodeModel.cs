/*
 * Stores a one-time code in OneTimeCodes: its CodeFormat, text, expiry moment and error-correction
 * level as text. Id is AutoIncrement, so SQLite assigns it on insert.
 */
using SQLite;
using System;
using Loyalty.Mobile.DAL.Model.Abstract;
using Loyalty.Mobile.Enums;

namespace Loyalty.Mobile.DAL.Model
{
    [Table("OneTimeCodes")]
    public class OneTimeCodeModel : IEntity
    {
        [PrimaryKey, AutoIncrement]
        public long? Id { get; set; }

        public CodeFormat CodeType { get; set; }

        public string Code { get; set; }

        public DateTime ExpirationDateTime { get; set; }

        public string ErrorCorrectionLevel { get; set; }
    }
}
