/*
 * Exception for failed API calls; it keeps the failed result and uses its messages, joined by
 * single spaces, as its text.
 */
using Welvevex.Matchreporting.Application.Wrapper;
using System;

namespace Welvevex.Matchreporting.Client.Infrastructure.Exceptions
{
    public class APICallException : Exception
    {
        public APICallException(IResult result, Exception ex = null) : base(string.Join(' ', result.Messages), ex)
        {
            Result = result;
        }

        public IResult Result { get; private set; }
    }
}
