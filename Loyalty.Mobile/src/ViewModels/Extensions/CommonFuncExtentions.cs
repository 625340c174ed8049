/*
 * Wraps delegates in try/catch so a caller can run a sync or async operation, route its result to
 * a success callback and route any exception to a handler instead of letting it propagate.
 * Exceptions are swallowed when no handler is given. The typed overloads return the value the
 * operation produced, or the starting default if the operation itself failed. The overloads differ
 * in whether callbacks are sync or async, and in whether a cancellation token suppresses the
 * exception handler.
 */
using System;
using System.Threading.Tasks;

namespace Loyalty.Mobile.ViewModels.Extensions
{
    public static class CommonFuncExtentions
    {
        /// <summary>
        /// The success handler runs inside the try, so an exception it throws also goes to
        /// exceptionHandler. By then data already holds the operation's result, which is still
        /// returned.
        /// </summary>
        public static async Task<T> WithTryAsync<T>(this Func<Task<T>> operation, Action<T> successHandler, Action<Exception> exceptionHandler)
        {
            T data = default(T);
            try
            {
                // A null operation makes await throw NullReferenceException, which is caught and passed
                // to exceptionHandler.
                data = await operation?.Invoke();
                successHandler?.Invoke(data);
            }
            catch (Exception e)
            {
                exceptionHandler?.Invoke(e);
            }
            return data;
        }

        public static async Task<T> WithTryAsync<T>(this Func<Task<T>> operation, Func<T, Task> successHandler, Action<Exception> exceptionHandler, System.Threading.CancellationToken token)
        {
            T data = default(T);
            try
            {
                data = await operation?.Invoke();
                await successHandler?.Invoke(data);
            }
            catch (Exception e)
            {
                // Once the token is cancelled, any exception is dropped without calling
                // exceptionHandler, including one caused by the cancellation itself, and data is
                // returned as it stands.
                if (token.IsCancellationRequested)
                {
                    return data;
                }
                exceptionHandler?.Invoke(e);
            }
            return data;
        }

        public static async Task<T> WithTryAsync<T>(this Func<Task<T>> operation, Func<T, Task> successHandler, Func<Exception, Task> exceptionHandler)
        {
            T data = default;
            try
            {
                data = await operation?.Invoke();
                // The fallback to Task.CompletedTask lets successHandler be null without awaiting
                // a null task.
                await (successHandler?.Invoke(data) ?? Task.CompletedTask);
            }
            catch (Exception e)
            {
                if(exceptionHandler != null)
                {
                    await exceptionHandler.Invoke(e);
                }
            }
            return data;
        }

        /// <summary>
        /// Same as the overload above, but defaultResult is returned when the call fails.
        /// </summary>
        public static async Task<T> WithTryAsync<T>(this Func<Task<T>> operation, Func<T, Task> successHandler = null, Func<Exception, Task> exceptionHandler = null, T defaultResult = default)
        {
            // If the operation succeeds but successHandler throws, data already holds the
            // operation's result, so that result rather than defaultResult is returned.
            T data = defaultResult;
            try
            {
                data = await operation?.Invoke();
                await (successHandler?.Invoke(data) ?? Task.CompletedTask);
            }
            catch (Exception e)
            {
                if (exceptionHandler != null)
                {
                    await exceptionHandler.Invoke(e);
                }
            }
            return data;
        }

        /// <summary>
        /// successHandler runs only after the operation completes without throwing.
        /// </summary>
        public static async Task WithTryAsync(this Func<Task> operation, Action successHandler = null, Action<Exception> exceptionHandler = null)
        {
            try
            {
                await operation?.Invoke();
                successHandler?.Invoke();
            }
            catch (Exception e)
            {
                exceptionHandler?.Invoke(e);
            }
        }

        public static async Task WithTryAsync(this Func<Task> operation, Func<Task> successHandler, Action<Exception> exceptionHandler)
        {
            try
            {
                await operation?.Invoke();                
                if (successHandler != null)
                {
                    // The success callback runs inside the try, so its failure also reaches
                    // exceptionHandler.
                    await successHandler?.Invoke();
                }
            }
            catch (Exception e)
            {
                exceptionHandler?.Invoke(e);
            }
        }

        /// <summary>
        /// Every exception is swallowed, including a null operation.
        /// </summary>
        public static async Task WithTryAsync(this Func<Task> operation)
        {
            try
            {
                await operation?.Invoke();
            }
            catch
            { }
        }

        /// <summary>
        /// Any exception yields default(T), for example 0 for int or null for a reference type. A
        /// null operation ends the same way, because its NullReferenceException is caught.
        /// </summary>
        public static T WithTry<T>(this Func<T> operation)
        {
            T data = default;
            try
            {
                data = operation.Invoke();
            }
            catch
            { }
            return data;
        }

        /// <summary>
        /// successHandler runs only if action completes. An exception from either goes to
        /// exceptionHandler, or is dropped when that is null.
        /// </summary>
        public static void WithTry(this Action action, Action successHandler = null, Action<Exception> exceptionHandler = null)
        {
            try
            {
                action.Invoke();
                successHandler?.Invoke();
            }
            catch (Exception e)
            {
                exceptionHandler?.Invoke(e);
            }
        }
    }
}
