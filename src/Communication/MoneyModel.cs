/*
 * Pairs a decimal amount with a currency string as a protobuf contract, tagged 1 and 2, with a
 * private constructor for deserialization.
 */
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.Communication;

[ProtoContract]
public class MoneyModel
{
    public MoneyModel(decimal amount, string currency)
    {
        Amount = amount;
        Currency = currency;
    }

    private MoneyModel()
    {

    }

    [ProtoMember(1)]
    public decimal Amount { get; set; }
    [ProtoMember(2)]
    public string Currency { get; set; }
}
