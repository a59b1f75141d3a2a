namespace Weltetor.Wildcat.Shared.Extensions.Orders;

/// <summary>
///     The order operation class that used for sorting models
/// </summary>
public class OrderOperation
{
    /// <summary>
    ///     The property that will be sorted with
    /// </summary>
    public string OrderBy { get; set; } = null!;

    /// <summary>
    ///     How it will be ordered ascending or descending
    /// </summary>
    public bool OrderAscending { get; set; }
}
