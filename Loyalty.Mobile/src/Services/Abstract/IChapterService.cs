/*
 * Names a chapter and loads a header and content pair by Id.
 */
using System.Threading.Tasks;

namespace Loyalty.Mobile.Services.Abstract
{
    public interface IChapterService
    {
        string Chapter { get; }

        Task<(string Header, string Content)> GetContent(long id);
    }
}
