/*
 * Favorite-category payload: a maximum count, a last-change date, a change delay, the current date
 * and the list of categories.
 */
using System;
using System.Runtime.Serialization;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Loyalty.Mobile.Services.DTOs
{
    [DataContract]
    public class FavoriteCategoriesDTO
    {
        /// <summary>
        /// The property name MaxCategoriesCount differs from its wire name "MaxCount".
        /// </summary>
        [DataMember(Name = "MaxCount")]
        public int MaxCategoriesCount { get; set; }

        /// <summary>
        /// Nullable, so a missing or null "changeddate" stays null rather than becoming
        /// DateTime.MinValue.
        /// </summary>
        [DataMember(Name = "changeddate")]
        public virtual Nullable<DateTime> ChangedDate { get; set; }

        [DataMember(Name = "changedelay")]
        public virtual Int32 ChangeDelay { get; set; }

        [DataMember(Name = "currentdate")]
        public virtual DateTime CurrentDate { get; set; }

        [DataMember(Name = "Categories")]
        public List<FavoriteCategoryDTO> Categories { get; set; }
    }

    [DataContract]
    public class FavoriteCategoryDTO
    {
        [DataMember(Name = "ID")]
        public virtual long ID { get; set; }

        [DataMember(Name = "Name")]
        public virtual string Name { get; set; }

        [DataMember(Name = "Description")]
        public virtual string Description { get; set; }

        /// <summary>
        /// DateSelect is nullable, but DateFrom and DateTo are not, so those two become
        /// DateTime.MinValue when absent.
        /// </summary>
        [DataMember(Name = "DateSelect")]
        public virtual DateTime? DateSelect { get; set; }

        [DataMember(Name = "DateFrom")]
        public virtual DateTime DateFrom { get; set; }

        [DataMember(Name = "DateTo")]
        public virtual DateTime DateTo { get; set; }
    }
}
