/*
 * Parameterless OperationCanceledException subtype, letting catch blocks tell this cancellation
 * apart.
 */
using System;

namespace Loyalty.Mobile.Exceptions
{
    public class OperationCanceledByUserException : OperationCanceledException
    {
        public OperationCanceledByUserException() : base()
        {

        }
    }
}
