/*
 * Holds a Stammy checkout id and user, fixed at construction, plus an optional terminal id that
 * SetTerminalId can set or clear later. Equals matches all three, and GetMetadataType tags it
 * "StammyWallet".
 */
using System;

namespace Weltetor.Wildcat.Shared.Models.Sales.Metadata.Wallets.Stammy;

public class StammyWalletMetadata : IMetadata
{
    [Newtonsoft.Json.JsonConstructor]
    public StammyWalletMetadata(string stammyCheckOutId, string stammyUser, Guid? terminalId)
    {
        StammyCheckOutId = stammyCheckOutId;
        StammyUser = stammyUser;
        TerminalId = terminalId;
    }

    /// <summary>
    /// Leaves TerminalId null.
    /// </summary>
    public StammyWalletMetadata(string stammyCheckOutId, string stammyUser)
    {
        StammyCheckOutId = stammyCheckOutId;
        StammyUser = stammyUser;
    }

    public string StammyCheckOutId { get; }
    public string StammyUser { get; }

    public Guid? TerminalId { get; private set; }

    public void SetTerminalId(Guid? terminalId)
    {
        TerminalId = terminalId;
    }

    /// <summary>
    /// Two null terminal ids are equal through Nullable equality. The argument's checkout id and
    /// user are dereferenced, so nulls there throw.
    /// </summary>
    public override bool Equals(object? obj)
    {
        return (obj is StammyWalletMetadata stammyWalletMetadata) &&
            stammyWalletMetadata.StammyCheckOutId.Equals(StammyCheckOutId) &&
            stammyWalletMetadata.StammyUser.Equals(StammyUser) &&
            stammyWalletMetadata.TerminalId.Equals(TerminalId);
    }

    public override int GetHashCode()
    {
        return base.GetHashCode();
    }

    public string GetMetadataType()
    {
        return "StammyWallet";
    }
}
