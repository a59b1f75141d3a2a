namespace Weltetor.Wildcat.Shared.RateLimiting.Admission;

/// <summary>An admission query, one per concern: the route template (it carries the matrix endpoint identifier every route declares), the exact normalised request identifier recorded on exact-operation entries, whether the request is unmatched, whether it is a provider callback, and the additional policies to evaluate.</summary>
public sealed record AdmissionRequest(string Route, string ExactRequest, bool Unmatched, bool Callback, IReadOnlyList<string> ExtraPolicies);
