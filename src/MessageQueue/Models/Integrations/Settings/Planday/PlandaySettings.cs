/*
 * Describes a Planday integration: an optional token and app id, switches for exporting revenue
 * and importing labour costs, an optional revenue unit, department ids, and a nested access token
 * object with a stored birthday timestamp.
 */
using System;
using System.Collections.Generic;

namespace Weltetor.Wildcat.Shared.MessageQueue.Models.Integrations.Settings.Planday;

public class PlandayAccessToken
{
    public PlandayAccessToken(string? idToken, string? accessToken, long expiresIn, string? tokenType, string? refreshToken)
    {
        IdToken = idToken;
        AccessToken = accessToken;
        ExpiresIn = expiresIn;
        TokenType = tokenType;
        RefreshToken = refreshToken;
    }

    public PlandayAccessToken()
    {
    }

    public string? IdToken { get; set; }
    public string? AccessToken { get; set; }
    /// <summary>
    /// ExpiresIn is a non-nullable long, so an instance built with the empty constructor reports 0.
    /// </summary>
    public long ExpiresIn { get; set; }
    public string? TokenType { get; set; }
    public string? RefreshToken { get; set; }
}

public class PlandaySettings
{
    /// <summary>
    /// The constructor takes a non-nullable List&lt;long&gt;, but the property allows null, and the
    /// empty constructor leaves it null. Readers should handle both null and an empty list.
    /// </summary>
    public PlandaySettings(string? token, string? appId, bool exportRevenue, bool importLabourCosts, long? revenueUnitId, PlandayAccessToken? accessToken, DateTime accessTokenBirthday, List<long> departmentIds)
    {
        Token = token;
        AppId = appId;
        ExportRevenue = exportRevenue;
        ImportLabourCosts = importLabourCosts;
        RevenueUnitId = revenueUnitId;
        AccessToken = accessToken;
        AccessTokenBirthday = accessTokenBirthday;
        DepartmentIds = departmentIds;
    }

    public PlandaySettings()
    {
    }

    public string? Token { get; set; }
    public string? AppId { get; set; }
    public bool ExportRevenue { get; set; }
    public bool ImportLabourCosts { get; set; }
    public long? RevenueUnitId { get; set; }
    public PlandayAccessToken? AccessToken { get; set; }
    /// <summary>
    /// This is a non-nullable DateTime, so an empty instance holds DateTime.MinValue until it is
    /// set.
    /// </summary>
    public DateTime AccessTokenBirthday { get; set; }
    public List<long>? DepartmentIds { get; set; }
}
