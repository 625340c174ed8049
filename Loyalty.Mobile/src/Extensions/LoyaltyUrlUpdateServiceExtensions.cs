/*
 * Wraps a network request so that a failure can trigger a check for a new service URL, followed by
 * a retry. Before the request it reads whether the URL is already marked as changed. If it was, or
 * the device is offline, or the check finds no new URL, the request's own exception is rethrown.
 * When the check reports a new URL, the whole wrapper runs again and so reads the flag afresh.
 */
using System;
using System.Threading.Tasks;
using Loyalty.Mobile.Services.Abstract;
using Plugin.Connectivity.Abstractions;

namespace Loyalty.Mobile.Extensions
{
    public static class LoyaltyUrlUpdateServiceExtensions
    {
        public static async Task<T> WithUrlCheck<T>(this IUrlUpdateService urlUpdateService, Func<Task<T>> requestFunc,
            IConnectivity connectivity)
        {
            // Read before the request so that a failure after an already-changed URL is not
            // checked a second time.
            var hasNewUrlRequested = await urlUpdateService.GetIsChangedAsync();
            try
            {
                return await requestFunc();
            }
            catch (Exception ex)
            {
                if (hasNewUrlRequested) throw;

                var hasNewUrldChecked = false;
                if (connectivity.IsConnected)
                    try
                    {
                        hasNewUrldChecked = await urlUpdateService.CheckUrlAsync().ConfigureAwait(false);
                    }
                    catch
                    {
                        // If the URL check itself fails, the request's exception is thrown in its
                        // place, from this point.
                        throw ex;
                    }

                if (!hasNewUrldChecked) throw;

                // There is no retry count here: the recursion ends when a request succeeds or a
                // later failure meets the flag set, no connection, or a negative check.
                return await urlUpdateService.WithUrlCheck(requestFunc, connectivity);
            }
        }

        /// <summary>
        /// Same flow as the overload above, for requests that return no value.
        /// </summary>
        public static async Task WithUrlCheck(this IUrlUpdateService urlUpdateService, Func<Task> requestFunc,
            IConnectivity connectivity)
        {
            var hasNewUrlRequested = await urlUpdateService.GetIsChangedAsync();
            try
            {
                await requestFunc();
            }
            catch (Exception ex)
            {
                if (hasNewUrlRequested) throw;

                var hasNewUrlChecked = false;
                if (connectivity.IsConnected)
                    try
                    {
                        hasNewUrlChecked = await urlUpdateService.CheckUrlAsync().ConfigureAwait(false);
                    }
                    catch
                    {
                        throw ex;
                    }

                if (!hasNewUrlChecked) throw;

                await urlUpdateService.WithUrlCheck(requestFunc, connectivity);
            }
        }
    }
}
