/*
 * Holds one boarding pass's position, barcode reading and barcode format, plus a changeable list
 * of coupons. Coupons is a read-only view over that same list, so AddCoupon, RemoveCoupon and
 * SetCoupons changes show through it at once. SetCoupons stores the caller's list itself rather
 * than a copy.
 */
using System.Collections.Generic;

namespace Weltetor.Wildcat.Shared.Models.Sales.Metadata.ICoupon;

public class BoardingPass
{
    private List<Coupon> _coupons;

    [Newtonsoft.Json.JsonConstructor]
    public BoardingPass(int position,
        string barcodeReading,
        string barcodeFormat,
        List<Coupon> coupons)
    {
        Position = position;
        BarcodeReading = barcodeReading;
        BarcodeFormat = barcodeFormat;
        // A null list becomes empty, and SetCoupons does the same, so AddCoupon and RemoveCoupon
        // never meet a null list.
        _coupons = coupons ?? [];
    }

    public BoardingPass(int position,
        string barcodeReading,
        string barcodeFormat)
    {
        Position = position;
        BarcodeReading = barcodeReading;
        BarcodeFormat = barcodeFormat;
        _coupons = new List<Coupon>();
    }

    public int Position { get; }
    public string BarcodeReading { get; }
    public string BarcodeFormat { get; }
    public IReadOnlyList<Coupon> Coupons => _coupons;

    public void SetCoupons(List<Coupon> coupons)
    {
        _coupons = coupons ?? new();
    }

    public void AddCoupon(Coupon coupon)
    {
        _coupons.Add(coupon);
    }

    public void RemoveCoupon(Coupon coupon)
    {
        _coupons.Remove(coupon);
    }
}
