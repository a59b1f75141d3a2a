namespace Weltetor.Wildcat.Shared.Enums;

/// <summary>
/// Identifies a kind of basis combination used to dynamically formulate a monetary basis based on the combination of <see cref="SaleSourceTypes"/> and <see cref="SaleSourceValueTypes"/>
/// <para>Do not set a value of any entity as this type as they will be out-rightly not materialised for evaluation</para>
/// </summary>
public enum BasisTypes
{
  /// <summary>
  /// A trailing comma after the last member is allowed and does not create a value.
  /// </summary>
  OrderBasis = 0,
  OrderBasisSummation = 1,
}
