using System.Text.Json;
using System.Text.Json.Serialization;

namespace Welvevex.Matchreporting.Infrastructure.Shared.Extensions;

/// <summary>
/// The JSON settings that the client and the server share.
/// </summary>
public static class JsonSerializerOptionsExtensions
{
    public static JsonSerializerOptions ApplySharedOptions(this JsonSerializerOptions options)
    {
        options.PropertyNamingPolicy = JsonNamingPolicy.CamelCase;
        options.PropertyNameCaseInsensitive = true;
        options.Converters.Add(new JsonStringEnumConverter());
        return options;
    }
}
