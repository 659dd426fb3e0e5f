/*
 * Turns HTTP responses into the application's result wrappers by checking the status code first
 * and then deserializing the JSON body with options supplied by the caller. Failures in either
 * step surface as APICallException. A non-success status yields a failed result that names the
 * reason. A body that will not parse as the expected typed or paginated shape is parsed again as a
 * plain result, so that its messages reach the exception.
 */
using Welvevex.Matchreporting.Application.Wrapper;
using Welvevex.Matchreporting.Client.Infrastructure.Exceptions;
using System;
using System.Net;
using System.Net.Http;
using System.Text.Json;
using System.Threading.Tasks;

namespace Welvevex.Matchreporting.Client.Infrastructure.Extensions
{
    public static class HttpClientExtensions
    {
        public static async Task<IResult<T>> ToResult<T>(this HttpResponseMessage response, JsonSerializerOptions options)
        {
            CheckResponse(response);
            try
            {
                return JsonSerializer.Deserialize<Result<T>>(await response.Content.ReadAsStringAsync(), options);
            }
            catch (Exception ex)
            {
                // The body is read again and parsed as an untyped result; if that parse also
                // throws, its exception escapes instead of an APICallException.
                throw new APICallException(await ToResult(response, options), ex);
            }
        }

        public static async Task<IResult> ToResult(this HttpResponseMessage response, JsonSerializerOptions options)
        {
            CheckResponse(response);
            return JsonSerializer.Deserialize<Result>(await response.Content.ReadAsStringAsync(), options);
        }

        public static async Task<PaginatedResult<T>> ToPaginatedResult<T>(this HttpResponseMessage response, JsonSerializerOptions options)
        {
            CheckResponse(response);
            try
            {
                return JsonSerializer.Deserialize<PaginatedResult<T>>(await response.Content.ReadAsStringAsync(), options);
            }
            catch (Exception ex)
            {
                throw new APICallException(await ToResult(response, options), ex);
            }
        }

        internal static void CheckResponse(this HttpResponseMessage response)
        {
            if (!response.IsSuccessStatusCode)
            {
                // Only 400, 401 and 403 get specific reasons; every other non-success code shares
                // the generic one.
                string exceptionReason = response.StatusCode switch
                {
                    HttpStatusCode.BadRequest => "Bad Request",
                    HttpStatusCode.Unauthorized => "Unauthorized",
                    HttpStatusCode.Forbidden => "Forbidden",
                    _ => "Unkown error",
                };
                throw new APICallException(Result.Fail(exceptionReason));
            }
        }
    }
}
