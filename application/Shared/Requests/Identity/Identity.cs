namespace Welvevex.Matchreporting.Shared.Requests.Identity;

public record PermissionResponseItem(string Type, string Value);

/// <summary>
/// The kinds of access a person or a role can be given on a report or an automation.
/// </summary>
public enum ReportAccess
{
    Read,
    Answer,
    Review
}

/// <summary>
/// The access the current user holds on one report, through grants to the user or the user's roles.
/// </summary>
public class ReportAccessPermissions
{
    public Guid ReportId { get; set; }

    public bool CanRead { get; set; }

    public bool CanAnswer { get; set; }

    public bool CanReview { get; set; }
}
