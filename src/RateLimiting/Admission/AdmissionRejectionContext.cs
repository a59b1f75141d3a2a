namespace Weltetor.Wildcat.Shared.RateLimiting.Admission;

/// <summary>The redacted, low-cardinality request detail attached to rejection telemetry: the matrix rule set (what the limit is enforced against) plus the request's method, route template, trusted client details and authenticated account. Deliberately excludes the query string, request path and the Authorization header, so session tokens and identifiers cannot leak into rejection logs.</summary>
public sealed record AdmissionRejectionContext(AdmissionRuleSet RuleSet, string Method, string RouteTemplate, string Client, string ClientVersion, string OutletId, string TenantId, string UserAgent);
