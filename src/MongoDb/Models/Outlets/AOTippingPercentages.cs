/*
 * Immutable set of three tip percentage slots, each an enable flag paired with an integer value,
 * embedded in OutletOrderFormatSettings. The constructor copies the six arguments without checking
 * them. A disabled slot still keeps its number, and zero or negative values are stored as given.
 */
using Weltetor.Wildcat.Shared.Dtos;

namespace Weltetor.Wildcat.Shared.MongoDb.Models.Outlets;
public class AOTippingPercentages : IDto
{
    [System.Text.Json.Serialization.JsonConstructor]
    public AOTippingPercentages(
        bool percentage1Enabled,
        int percentage1Value,
        bool percentage2Enabled,
        int percentage2Value,
        bool percentage3Enabled,
        int percentage3Value
        )
    {
        Percentage1Enabled = percentage1Enabled;
        Percentage1Value = percentage1Value;
        Percentage2Enabled = percentage2Enabled;
        Percentage2Value = percentage2Value;
        Percentage3Enabled = percentage3Enabled;
        Percentage3Value = percentage3Value;
    }
    #region Properties
    public bool Percentage1Enabled { get; }
    public int Percentage1Value { get; }
    public bool Percentage2Enabled { get; }
    public int Percentage2Value { get; }
    public bool Percentage3Enabled { get; }
    public int Percentage3Value { get; }
    #endregion Properties
}
