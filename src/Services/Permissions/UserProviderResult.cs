using Weltetor.Wildcat.Shared.Models.HttpContexts;

namespace Weltetor.Wildcat.Shared.Services.Permissions;

/// <summary>
/// The user provider result.
/// </summary>
/// <param name="UserId">
/// The user id.
/// </param>
/// <param name="Type">
/// The type.
/// </param>
public record UserProviderResult(string UserId, HttpContextTypes Type);
