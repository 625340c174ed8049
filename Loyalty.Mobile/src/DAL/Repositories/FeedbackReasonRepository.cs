/*
 * Feedback-reason repository with no members of its own and no interface beyond the generic base.
 */
using Loyalty.Mobile.DAL.Model;
using Loyalty.Mobile.Services.Abstract;

namespace Loyalty.Mobile.DAL.Repositories
{
    public class FeedbackReasonRepository : Repository<FeedbackReasonModel>
    {
        public FeedbackReasonRepository(IDbService dbProvider) : base(dbProvider)
        {

        }
    }
}
