/*
 * Exposes request details of the calling client: HTTP context, accept language, client id and
 * name, version text and parsed version, and user agent.
 */
using System;
using Weltetor.Wildcat.Shared.Models.HttpContexts;

namespace Weltetor.Wildcat.Shared.Models.ClientContexts;

public interface IClientContext
{
    HttpContext HttpContext { get; }
    string? AcceptLanguage { get; }
    Guid? ClientId { get; }
    string? Client { get; }
    string? ClientVersion { get; }
    string? UserAgent { get; }
    Version? ParsedClientVersion { get; }
}
