using System;
using System.Net;
using System.Text.RegularExpressions;
using Loyalty.Mobile.Exceptions;
using Loyalty.Mobile.Resources;
using static Loyalty.Mobile.Constants;

namespace Loyalty.Mobile.ViewModels.Exceptions
{
    /// <summary>
    /// Base for mapping a server error reply to an exception; each subclass fixes the status code
    /// and the resource text shown instead of a non-localized server message.
    /// </summary>
    public abstract class ExceptionSource
    {
        private readonly string _defaultMessage;

        public HttpStatusCode Code { get; private set; }

        public ExceptionSource(HttpStatusCode code, string defaultMessage)
        {
            Code = code;
            _defaultMessage = defaultMessage;
        }

        protected (bool Success, string Value) GetMessage(string incomingMessage)
        {
            // With no default text there is nothing to fall back to, so the server message is
            // passed on as a plain Exception.
            if (string.IsNullOrEmpty(_defaultMessage) )
            {
                return (false, incomingMessage);
            }

            // The leading and trailing ".*" do not change whether a match exists; a single Latin
            // letter anywhere in the message is enough to reject it.
            var regex = new Regex(".*[" + cLatinicCharsPattern + "]+.*");
            var matches = regex.Matches(incomingMessage);
            
            // if incoming message contains latinics chars then show default message from resources
            if (matches.Count != 0)
            {
                // Success stays false so the caller raises a plain Exception carrying the resource
                // text, not the server's message.
                return (false, _defaultMessage);
            }

            return (true, incomingMessage);
        }

        public Exception GetException(string message)
        {
            var message2 = GetMessage(message);

            // If the server returned message on latinics chars the we don't care of it, because we can handle that exceptions and show
            // message from resources according to the response error code. In other words according to HttpStatusCode
            if (!message2.Success)
            {
                // Both failure paths land here: the default text, or the raw server message when
                // no default was given.
                return new Exception(message2.Value);
            }

            // if the incoming message is not contains latinics chars - it means that server returned our localized message
            // so we can throw the domain exception with localized message
            return new LoyaltyException(message2.Value);

        }
    }

    public class NotFoundExceptionSource : ExceptionSource
    {
        public NotFoundExceptionSource() : base(HttpStatusCode.NotFound, AppResources.NotFoundExceptionMessage)
        { }
    }


    public class UnauthorizedExceptionSource : ExceptionSource
    {
        public UnauthorizedExceptionSource() : base(HttpStatusCode.Unauthorized, AppResources.UnauthorisedExceptionMessage)
        { }
    }
}
