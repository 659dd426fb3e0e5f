/*
 * Wraps every MediatR request so that failures are shown to the user as an error snackbar and
 * written to the log instead of being thrown on. A returned IResult with Succeeded false is
 * reported and then passed through unchanged. A thrown exception is caught, and default(TResponse)
 * is returned, which is null for reference-type responses, so callers must check for it.
 */
using MudBlazor;
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using MediatR;
using Microsoft.Extensions.Localization;
using Microsoft.Extensions.Logging;
using Welvevex.Matchreporting.Application.Wrapper;
using Welvevex.Matchreporting.Client.Infrastructure.Exceptions;

namespace Welvevex.Matchreporting.Client.Infrastructure.Handlers;

public class ErrorPipelineBehavior<TRequest, TResponse> : IPipelineBehavior<TRequest, TResponse> where TRequest : IRequest<TResponse>
{
    private readonly ISnackbar _snackBar;
    private readonly ILogger _logger;
    private readonly IStringLocalizer<ErrorPipelineBehavior<TRequest, TResponse>> _localizer;

    public ErrorPipelineBehavior(ILogger<ErrorPipelineBehavior<TRequest, TResponse>> logger, IStringLocalizer<ErrorPipelineBehavior<TRequest, TResponse>> localizer, ISnackbar snackBar)
    {
        _logger = logger;
        _localizer = localizer;
        _snackBar = snackBar;
    }

    public async Task<TResponse> Handle(TRequest request, RequestHandlerDelegate<TResponse> next, CancellationToken cancellationToken)
    {
        try
        {
            var response = await next();

            // The property pattern matches only results that report failure; successful results
            // and responses that are not an IResult go straight back. Several messages are joined
            // with newlines, so two messages give a two-line error, and no messages give the
            // localized fallback text.
            if (response is IResult { Succeeded: false } commandResult)
            {
                var message = commandResult.Messages.Any()
                        ? string.Join('\n', commandResult.Messages)
                        : _localizer["Oops something went wrong."];
                _snackBar.Add(message, Severity.Error);
                _logger.LogError(message);
            }

            return response;
        }
        catch (APICallException customException)
        {
            // An APICallException carries a result whose messages are shown the same way as those
            // of a failed result.
            var message = customException.Result.Messages.Any()
                        ? string.Join('\n', customException.Result.Messages)
                        : _localizer["Oops something went wrong."];
            _snackBar.Add(message, Severity.Error);
            _logger.LogError(message);
        }
        catch (Exception exception)
        {
            // Any other exception, cancellation included, shows only the generic text to the user;
            // the log entry gets the exception itself.
            var message = _localizer["Oops something went wrong."];
            _snackBar.Add(message, Severity.Error);
            _logger.LogError(exception, message);
        }

        return default;
    }
}
