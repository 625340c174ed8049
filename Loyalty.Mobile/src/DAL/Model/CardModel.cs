/*
 * Maps one card row in the Cards table and, through IOrderedEntity, carries an OrderNumber. Id has
 * no AutoIncrement, so each row keeps the Id it is given.
 */
using Loyalty.Mobile.DAL.Model.Abstract;
using SQLite;
using System;

namespace Loyalty.Mobile.DAL.Model
{
    [Table("Cards")]
    public class CardModel : IOrderedEntity
    {
        [PrimaryKey]
        public long? Id { get; set; }

        public string Number { get; set; }

        public bool IsActive { get; set; }

        public bool IsBlocked { get; set; }

        public bool CanPayBonuses { get; set; }

        public bool CanAccrualBonuses { get; set; }

        public string ReasonBlocking { get; set; }

        public DateTime? ActivationDate { get; set; }

        /// <summary>
        /// NotNull makes this column reject null, unlike the nullable ActivationDate above.
        /// </summary>
        [NotNull]
        public DateTime ExpirationDate { get; set; }

        public bool IsMainCard { get; set; }

        public int OrderNumber { get; set; }

        public bool IsVirtual { get; set; }
    }
}
