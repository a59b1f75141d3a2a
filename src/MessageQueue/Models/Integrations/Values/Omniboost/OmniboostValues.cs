/*
 * Holds two optional ids for the Omniboost integration. Either may be null, including after the
 * empty constructor.
 */
using System;

namespace Weltetor.Wildcat.Shared.MessageQueue.Models.Integrations.Values.Omniboost;

public class OmniboostValues
{
    public OmniboostValues(Guid? apiTokenId, Guid? wayOfPaymentId)
    {
        ApiTokenId = apiTokenId;
        WayOfPaymentId = wayOfPaymentId;
    }

    public OmniboostValues()
    {
    }

    public Guid? ApiTokenId { get; set; }
    public Guid? WayOfPaymentId { get; set; }
}
