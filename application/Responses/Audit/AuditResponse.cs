namespace Welvevex.Matchreporting.Application.Responses.Audit;

/// <summary>
/// One request of a user, as kept for that user's audit trail.
/// </summary>
public record AuditResponse(int Id, string UserId, string Type, string Path, DateTime DateTime);
