/*
 * One accounting category for the obsolete Mews integration, made up of an id, a name and an
 * optional external code.
 */
using System;

namespace Weltetor.Wildcat.Shared.MessageQueue.Models.Integrations.Values.Mews;
[Obsolete("Mews is no longer supported")]
public class MewsAccountingCategory
{
    public MewsAccountingCategory(Guid id, string name, string? externalCode)
    {
        Id = id;
        Name = name;
        ExternalCode = externalCode;
    }

    public MewsAccountingCategory()
    {
    }

    public Guid Id { get; set; }
    public string Name { get; set; }
    public string? ExternalCode { get; set; }
}
