/*
 * Stores string key/value pairs in bulk and reads one value by key.
 */
using System.Collections.Generic;

namespace Loyalty.Mobile.Services.Abstract
{
    public interface IDataShareService
    {
        void Set(IEnumerable<(string, string)> pairs);

        string Get(string key);
    }
}
