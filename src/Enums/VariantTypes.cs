namespace Weltetor.Wildcat.Shared.Enums;

public enum VariantTypes
{
    /// <summary>
    /// Member values are implicit from zero, so the position of each variant is its persisted
    /// value; append new variants after MultiProduct.
    /// </summary>
    Standard, // normal weighted screen
    Glass, // used only when settle by glasses
    Bottle, // used only when settle by bottles
    Volume, // ONLY when priced by Liters
    Weight, // ONLY when priced by Kgs
    TimeBased, // ONLY when priced by Time
    TopUp, // Wallet Top-Up Amount (must be tiered pricing on all)
    MultiProduct
}
