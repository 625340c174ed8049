/*
 * Holds one purchase record; FormatDate shows its start date as day.month.year, without the time
 * of day.
 */
using System;

namespace Business.Services.Models
{
    public class Buy
    {
        public int Id { get; set; }
        public DateTime StartDate { get; set; }
        public string FormatDate => StartDate.Date.ToString("dd.MM.yyyy");
        public int Quantity { get; set; }
        public ProductApiModel Product { get; set; }
    }
}
