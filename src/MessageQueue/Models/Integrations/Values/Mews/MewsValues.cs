/*
 * Groups one Mews configuration with its list of accounting categories. The empty constructor
 * leaves both null, so readers should check them before use.
 */
using System;
using System.Collections.Generic;

namespace Weltetor.Wildcat.Shared.MessageQueue.Models.Integrations.Values.Mews;
[Obsolete("Mews is no longer supported")]
public class MewsValues
{
    public MewsValues(
        MewsConfiguration configuration,
        List<MewsAccountingCategory> accountingCategories
    )
    {
        Configuration = configuration;
        AccountingCategories = accountingCategories;
    }

    public MewsValues()
    {
    }

    public MewsConfiguration Configuration { get; set; }
    public List<MewsAccountingCategory> AccountingCategories { get; set; }
}
