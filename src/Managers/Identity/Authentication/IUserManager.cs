/*
 * Contract for access lookups: a set of access claims, and the ReportAccessPermissions for a
 * single report identified by its Guid, both cancellable through an optional token.
 */
using Welvevex.Matchreporting.Shared.Requests.Identity;
using System;
using System.Collections.Generic;
using System.Security.Claims;
using System.Threading;
using System.Threading.Tasks;

namespace Welvevex.Matchreporting.Client.Infrastructure.Managers.Identity.Authentication
{
    public interface IUserManager : IManager
    {
        Task<IEnumerable<Claim>> GetAccessClaims(CancellationToken cancellationToken = default);

        Task<ReportAccessPermissions> GetAccessFor(Guid reportId, CancellationToken cancellationToken = default);
    }
}
