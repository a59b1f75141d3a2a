/*
 * General Mews configuration: the enterprise name, an environment flag and an optional tax code.
 * The type is marked obsolete, so references to it raise compiler warnings.
 */
using System;

namespace Weltetor.Wildcat.Shared.MessageQueue.Models.Integrations.Values.Mews;
[Obsolete("Mews is no longer supported")]
public class MewsConfiguration
{
    public MewsConfiguration(string enterpriseName, bool isNetEnvironment, string? taxCode, TimeSpan editableHistoryInterval)
    {
        EnterpriseName = enterpriseName;
        IsNetEnvironment = isNetEnvironment;
        TaxCode = taxCode;
        EditableHistoryInterval = editableHistoryInterval;
    }

    public MewsConfiguration()
    {
    }

    public string EnterpriseName { get; set; }
    public bool IsNetEnvironment { get; set; }
    public string? TaxCode { get; set; }
    /// <summary>
    /// This is a TimeSpan, so an empty instance holds TimeSpan.Zero.
    /// </summary>
    public TimeSpan EditableHistoryInterval { get; set; }
}
