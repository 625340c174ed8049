using System;
using System.Threading.Tasks;

namespace Loyalty.Mobile.ViewModels.Extensions
{
    /// <summary>
    /// Wrappers that run a call and pass any exception to a handler instead of throwing it.
    /// </summary>
    public static class CommonFuncExtentions
    {
        public static async Task<T> WithTryAsync<T>(this Func<Task<T>> func, Action<T> successAction, Action<Exception> alertAction)
        {
            T data = default(T);
            try
            {
                // A null func makes await throw NullReferenceException, which is caught and passed
                // to alertAction.
                data = await func?.Invoke();
                successAction?.Invoke(data);
            }
            catch (Exception e)
            {
                alertAction?.Invoke(e);
            }
            return data;
        }

        public static async Task<T> WithTryAsync<T>(this Func<Task<T>> func, Func<T, Task> succesFunc, Action<Exception> alertAction, System.Threading.CancellationToken token)
        {
            T data = default(T);
            try
            {
                data = await func?.Invoke();
                await succesFunc?.Invoke(data);
            }
            catch (Exception e)
            {
                // An exception after cancellation is swallowed without calling the alert, and
                // default(T) is returned.
                if (token.IsCancellationRequested)
                {
                    return data;
                }
                alertAction?.Invoke(e);
            }
            return data;
        }

        public static async Task<T> WithTryAsync<T>(this Func<Task<T>> func, Func<T, Task> succesFunc, Func<Exception, Task> alertAction)
        {
            T data = default;
            try
            {
                data = await func?.Invoke();
                // The success task is not awaited, so exceptions it throws later are not caught
                // here.
                succesFunc?.Invoke(data);
            }
            catch (Exception e)
            {
                if(alertAction != null)
                {
                    await alertAction.Invoke(e);
                }
            }
            return data;
        }

        /// <summary>
        /// Same as the overload above, but defaultValue is returned when the call fails.
        /// </summary>
        public static async Task<T> WithTryAsync<T>(this Func<Task<T>> func, Func<T, Task> succesFunc, Func<Exception, Task> alertAction, T defaultValue)
        {
            T data = defaultValue;
            try
            {
                data = await func?.Invoke();
                succesFunc?.Invoke(data);
            }
            catch (Exception e)
            {
                if (alertAction != null)
                {
                    await alertAction.Invoke(e);
                }
            }
            return data;
        }

        public static async Task WithTryAsync(this Func<Task> func, Action successAction, Action<Exception> alertAction)
        {
            try
            {
                await func?.Invoke();
                successAction?.Invoke();
            }
            catch (Exception e)
            {
                alertAction?.Invoke(e);
            }
        }

        public static async Task WithTryAsync(this Func<Task> func, Func<Task> successAction, Action<Exception> alertAction)
        {
            try
            {
                await func?.Invoke();                
                if (successAction != null)
                {
                    // The success callback runs inside the try, so its failure also reaches
                    // alertAction.
                    await successAction?.Invoke();
                }
            }
            catch (Exception e)
            {
                alertAction?.Invoke(e);
            }
        }

        /// <summary>
        /// Every exception is swallowed, including a null func.
        /// </summary>
        public static async Task WithTryAsync(this Func<Task> func)
        {
            try
            {
                await func?.Invoke();
            }
            catch
            { }
        }

        /// <summary>
        /// Returns default(T) on any exception, so a failure cannot be told apart from a default
        /// result.
        /// </summary>
        public static T WithTry<T>(this Func<T> func)
        {
            T data = default;
            try
            {
                data = func.Invoke();
            }
            catch
            { }
            return data;
        }

        public static void WithTry(this Action action, Action successAction, Action<Exception> faultAction)
        {
            try
            {
                action.Invoke();
                successAction?.Invoke();
            }
            catch (Exception e)
            {
                faultAction?.Invoke(e);
            }
        }
    }
}
