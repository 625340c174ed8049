/*
 * Maps a FeedbackReasons row with a caller-given Id and a Caption the table requires to be
 * non-null.
 */
using Loyalty.Mobile.DAL.Model.Abstract;
using SQLite;

namespace Loyalty.Mobile.DAL.Model
{
    [Table("FeedbackReasons")]
    public class FeedbackReasonModel : IEntity
    {
        [PrimaryKey]
        public long? Id { get; set; }

        [NotNull]
        public string Caption { get; set; }
    }
}
