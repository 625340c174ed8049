/*
 * Every public overload forwards to SendAsync, and they differ only in which of token, application
 * version, API version and parameters they pass. SendAsync builds the query, creates a short-lived
 * HttpClient over one shared handler, and adds the headers. The caller's delegate then picks the
 * HTTP method and sends to the final URI. The body is read once, and either parsed or handed to
 * GetException. CheckAliveAsync stands apart: it adds no headers and reports failure as false
 * instead of throwing.
 */
using Loyalty.Mobile.Exceptions;
using Loyalty.Mobile.ViewModels.Exceptions;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;

namespace Loyalty.Mobile.Services
{
    /// <summary>
    /// Runs one HTTP call for RemoteDataService: supplies the client with the headers and the URI
    /// with the query parameters, reads the JSON answer and turns a failure into the exceptions the
    /// callers tell apart.
    /// </summary>
    public static class RestClientFuncExtensions
    {
        /// <summary>
        /// A single handler serves every client; clients are built with disposeHandler false so
        /// disposing one leaves the handler and its pooled connections for the next call.
        /// </summary>
        private static readonly HttpClientHandler _handler = new HttpClientHandler();

        public static Task<T> WithAuthorization<T>(Func<HttpClient, Uri, Task<HttpResponseMessage>> request, string url,
            string token, string companyId, IEnumerable<Tuple<string, object>> parameters = null, string apiVersion = null)
        {
            return SendAsync<T>(request, url, parameters, token, companyId, null, apiVersion);
        }

        /// <summary>
        /// With a single string, the generic overload sends it as the API version header.
        /// </summary>
        public static Task<T> WithAuthorization<T>(Func<HttpClient, Uri, Task<HttpResponseMessage>> request, string url,
            string token, string companyId, string apiVersion)
        {
            return SendAsync<T>(request, url, null, token, companyId, null, apiVersion);
        }

        public static Task WithAuthorization(Func<HttpClient, Uri, Task<HttpResponseMessage>> request, string url,
            string token, string companyId, IEnumerable<Tuple<string, object>> parameters = null)
        {
            // T is HttpResponseMessage, so a successful call returns without reading or parsing
            // the body, while a failure still goes through GetException.
            return SendAsync<HttpResponseMessage>(request, url, parameters, token, companyId, null, null);
        }

        /// <summary>
        /// Here the single string goes to the application version header, not the API version one
        /// as in the generic overload with one string.
        /// </summary>
        public static Task WithAuthorization(Func<HttpClient, Uri, Task<HttpResponseMessage>> request, string url,
            string token, string companyId, string applicationVersion)
        {
            return SendAsync<HttpResponseMessage>(request, url, null, token, companyId, applicationVersion, null);
        }

        public static Task<T> WithoutAuthorization<T>(Func<HttpClient, Uri, Task<HttpResponseMessage>> request, string url,
            string companyId, string applicationVersion, IEnumerable<Tuple<string, object>> parameters = null)
        {
            // No token is passed, so no Authorization header is sent.
            return SendAsync<T>(request, url, parameters, null, companyId, applicationVersion, null);
        }

        /// <summary>
        /// True when the address answers with a success status; any failure gives false.
        /// </summary>
        public static async Task<bool> CheckAliveAsync(Func<HttpClient, Uri, Task<HttpResponseMessage>> request, string url)
        {
            try
            {
                // A fresh client per probe, with the same timeout as ordinary requests.
                using (var client = new HttpClient(_handler, false) { Timeout = TimeSpan.FromSeconds(Constants.cRequestTimeOutSeconds) })
                using (var response = await request(client, new Uri(url)).ConfigureAwait(false))
                    return response.IsSuccessStatusCode;
            }
            catch
            {
                // Every exception counts as not alive: a timeout, a malformed URL or a network
                // error alike.
                return false;
            }
        }

        /// <summary>
        /// Parameters whose value is null or empty are left out of the query. An empty body gives
        /// default(T); HttpResponseMessage is returned as it is and a string body that is not JSON
        /// as its text.
        /// </summary>
        private static async Task<T> SendAsync<T>(Func<HttpClient, Uri, Task<HttpResponseMessage>> request, string url,
            IEnumerable<Tuple<string, object>> parameters, string token, string companyId, string applicationVersion, string apiVersion)
        {
            // Values are formatted with the invariant culture, so 1.5 stays "1.5"; a null value
            // becomes an empty string and is dropped. Example: ("page", 2), ("q", null), ("name",
            // "a b") gives page=2&name=a%20b.
            var query = string.Join("&", (parameters ?? Enumerable.Empty<Tuple<string, object>>())
                .Select(x => new { Name = x.Item1, Value = Convert.ToString(x.Item2, CultureInfo.InvariantCulture) })
                .Where(x => !string.IsNullOrEmpty(x.Value))
                .Select(x => $"{Uri.EscapeDataString(x.Name)}={Uri.EscapeDataString(x.Value)}"));

            // The client is disposed after the call, but the shared handler is not.
            using (var client = new HttpClient(_handler, false) { Timeout = TimeSpan.FromSeconds(Constants.cRequestTimeOutSeconds) })
            {
                var headers = client.DefaultRequestHeaders;
                // The bearer header is added only when a token exists, which is how
                // WithoutAuthorization sends none.
                if (!string.IsNullOrEmpty(token))
                    headers.Authorization = new AuthenticationHeaderValue(Constants.cBearerAutorizationName, token);
                // The application id header is sent on every request, with or without
                // authorization.
                headers.Add(Constants.cApplicationIdHeaderName, companyId);
                if (!string.IsNullOrEmpty(applicationVersion))
                    headers.Add(Constants.cVersionHeaderName, applicationVersion);
                if (!string.IsNullOrEmpty(apiVersion))
                    headers.Add(Constants.cApiVersionHeaderName, apiVersion);
                // hCaptchaToken is static state: once it is set, every later request carries it
                // until it is cleared.
                if (!string.IsNullOrEmpty(Constants.hCaptchaToken))
                    headers.Add(Constants.cRequestToken, Constants.hCaptchaToken);

                HttpResponseMessage response;
                try
                {
                    // The "?" is added only when at least one parameter survived the filter.
                    response = await request(client, new Uri(query.Length == 0 ? url : $"{url}?{query}")).ConfigureAwait(false);
                }
                catch (OperationCanceledException ex) when (!(ex.InnerException is TimeoutException))
                {
                    // A cancellation without an inner TimeoutException is reported as
                    // OperationCanceledByUserException; a timeout falls outside this filter and
                    // propagates unchanged.
                    throw new OperationCanceledByUserException();
                }

                // A successful HttpResponseMessage goes back unread and undisposed, so its
                // receiver owns it.
                if (typeof(T) == typeof(HttpResponseMessage) && response.IsSuccessStatusCode)
                    return (T)(object)response;

                string body;
                // The response is disposed right after its text is read; only its status code is
                // used afterwards.
                using (response)
                    body = await response.Content.ReadAsStringAsync().ConfigureAwait(false);

                // Error bodies are read before this check so GetException can take the server's
                // message from them.
                if (!response.IsSuccessStatusCode)
                    throw GetException(response.StatusCode, body);

                // An empty or whitespace body gives default(T), for example null for a class or 0
                // for an int.
                if (string.IsNullOrWhiteSpace(body))
                    return default;

                // For T string, a body that is not a JSON string literal comes back raw, so plain
                // text abc gives abc, while "abc" with quotes goes through JSON and also gives
                // abc.
                if (typeof(T) == typeof(string) && !body.TrimStart().StartsWith("\""))
                    return (T)(object)body;

                // Any other T is parsed by Json.NET with default settings.
                return JsonConvert.DeserializeObject<T>(body);
            }
        }

        /// <summary>
        /// 401 and 404 go through their exception sources; any other status gives the server's
        /// LoyaltyException when the body carries a message.
        /// </summary>
        private static Exception GetException(HttpStatusCode code, string body)
        {
            // Error bodies may not be JSON at all, such as an HTML page; a parse failure leaves
            // error null.
            LoyaltyException error = null;
            try
            {
                error = JsonConvert.DeserializeObject<LoyaltyException>(body);
            }
            catch (JsonException)
            {
            }

            // The fallback message is the enum name, so a 500 with no usable body gives
            // "InternalServerError".
            var message = string.IsNullOrWhiteSpace(error?.Message) ? code.ToString() : error.Message;

            switch (code)
            {
                // Both the 401 and 404 cases take the message built above, whichever way it was
                // found.
                case HttpStatusCode.Unauthorized:
                    return new UnauthorizedExceptionSource().GetException(message);
                case HttpStatusCode.NotFound:
                    return new NotFoundExceptionSource().GetException(message);
                default:
                    // Example: a 500 whose body parses with Message "x" returns the parsed
                    // LoyaltyException itself, while a 500 with an empty body returns
                    // HttpRequestException("InternalServerError").
                    return string.IsNullOrWhiteSpace(error?.Message) ? new HttpRequestException(message) : (Exception)error;
            }
        }
    }
}
