/*
 * Holds the permission routes UserManager calls: all of the user's permissions, or those for one
 * report.
 */
using System;

namespace Welvevex.Matchreporting.Client.Infrastructure.Routes
{
    public static class UserEndpoint
    {
        public static string Get => "api/user/permissions";

        public static string GetAccess(Guid reportId)
        {
            return $"api/user/permissions/{reportId}";
        }
    }
}
