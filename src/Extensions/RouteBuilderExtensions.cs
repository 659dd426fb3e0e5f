/*
 * Builds relative URLs with query strings through a fluent chain. A base path starts a
 * StringBuilder ending in '?', each Append call adds one encoded parameter or nothing, and
 * EndQueryParams returns the text. For example "api/x".StartQueryParams().AppendSearch("a
 * b").EndQueryParams() gives "api/x?&searchString=a%20b", and with no parameters the result keeps
 * a trailing '?'.
 */
using System.Linq;
using System.Text;

namespace Welvevex.Matchreporting.Client.Infrastructure.Extensions
{
    public static class RouteBuilderExtensions
    {
        public static StringBuilder StartQueryParams(this string @this)
        {
            var sb = new StringBuilder(@this);
            sb.Append('?');
            return sb;
        }

        public static StringBuilder AppendQueryParam(this StringBuilder @this, string paramName, object paramValue)
        {
            // Strings are skipped when null, empty or whitespace; other values are skipped only
            // when null, so numbers such as 0 are still written.
            if (paramValue is string s ? !string.IsNullOrWhiteSpace(s) : paramValue != null)
            {
                // Every parameter starts with '&', giving URLs like
                // "api/x?&pageNumber=1&pageSize=10". Values are URL encoded.
                @this.Append($"&{paramName}={Uri.EscapeDataString(paramValue.ToString()!)}");
            }
            return @this;
        }

        /// <summary>
        /// Both values are ints and never null, so paging parameters are always appended, even 0.
        /// </summary>
        public static StringBuilder AppendPaging(this StringBuilder @this, int pageNumber, int pageSize)
        {
            @this.AppendQueryParam("pageNumber", pageNumber);
            @this.AppendQueryParam("pageSize", pageSize);
            return @this;
        }

        public static StringBuilder AppendOrderBy(this StringBuilder @this, string[] orderBy)
        {
            // A null or empty array adds nothing.
            if (orderBy != null && orderBy.Any())
            {
                // {"Date desc","Name"} becomes "orderBy=Date desc,Name" before URL encoding.
                @this.AppendQueryParam("orderBy", string.Join(',', orderBy));
            }
            return @this;
        }

        public static StringBuilder AppendSearch(this StringBuilder @this, string search)
        {
            if (!string.IsNullOrWhiteSpace(search))
            {
                @this.AppendQueryParam("searchString", search);
            }
            return @this;
        }

        public static string EndQueryParams(this StringBuilder @this)
        {
            return @this.ToString();
        }
    }
}
