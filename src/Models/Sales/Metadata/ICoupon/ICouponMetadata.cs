/*
 * Metadata of type "ICoupon" holding a list of boarding passes, each carrying coupons. The list is
 * never null, because every path that sets it falls back to an empty list. Merge combines two
 * metadata objects by barcode reading. It renumbers source coupons to follow the destination's
 * highest position and keeps one coupon per CouponRef on a shared pass.
 */
using Newtonsoft.Json;

namespace Weltetor.Wildcat.Shared.Models.Sales.Metadata.ICoupon;

public class ICouponMetadata : IMetadata
{
    private List<BoardingPass> _boardingPasses;
    
    [JsonConstructor]
    public ICouponMetadata(List<BoardingPass>? boardingPasses)
    {
        _boardingPasses = boardingPasses ?? new List<BoardingPass>();
    }

    public ICouponMetadata()
    {
        _boardingPasses = new List<BoardingPass>();
    }

    #region Accessors
    public IReadOnlyList<BoardingPass> BoardingPasses => _boardingPasses;

    #endregion Accessors
    /// <summary>
    /// If one side is null, the other is returned as is, and two nulls give null. Otherwise a new
    /// object is returned that reuses the input passes and coupons. Source coupon positions and the
    /// coupons of matching destination passes are changed in place.
    /// </summary>
    public static ICouponMetadata? Merge(ICouponMetadata sourceMetadata, ICouponMetadata destinationMetadata)
    {
        ICouponMetadata newMetadata = new ICouponMetadata();
        if (sourceMetadata == null && destinationMetadata == null)
        {
            return null;
        }

        if (sourceMetadata == null && destinationMetadata != null)
        {
            return destinationMetadata;
        }

        if (sourceMetadata != null && destinationMetadata == null)
        {
            return sourceMetadata;
        }

        if (sourceMetadata != null && destinationMetadata != null)
        {
            List<Coupon> sourceCoupons = sourceMetadata.BoardingPasses?.SelectMany(boardingPass => boardingPass.Coupons)
                .ToList();

            List<Coupon> destinationCoupons = destinationMetadata.BoardingPasses?.SelectMany(boardingPass => boardingPass.Coupons).ToList();

            // For example, destination positions 1, 2 and 3 with source positions 2 and 1 make the
            // source coupons 4 (was 1) and 5 (was 2). With no destination coupons, numbering
            // starts at 1.
            int maxPosition = destinationCoupons is { Count: > 0 } ? destinationCoupons.Max(dc => dc.Position) : 0;
            foreach (Coupon coupon in sourceCoupons!.OrderBy(sc => sc.Position).ToList())
            {
                coupon.SetPosition(maxPosition + 1);
                maxPosition++;
            }

            Dictionary<string, BoardingPass> boardingPassesLookup = new();

            // Dictionary.Add throws ArgumentException if two destination passes share a barcode
            // reading.
            foreach (var boardingPass in destinationMetadata.BoardingPasses)
            {
                boardingPassesLookup.Add(boardingPass.BarcodeReading, boardingPass);
            }

            foreach (var sourceBp in sourceMetadata.BoardingPasses)
            {
                if (boardingPassesLookup.TryGetValue(sourceBp.BarcodeReading, out BoardingPass? targetBp))
                {
                    // Destination coupons come first, so for a shared CouponRef the destination's
                    // coupon is kept and the already renumbered source coupon is dropped.
                    var coupons = targetBp.Coupons
                        .Concat(sourceBp.Coupons)
                        .GroupBy(coupon => coupon.CouponRef)
                        .Select(group => group.First())
                        .ToList();
                    targetBp.SetCoupons(coupons); 
                    boardingPassesLookup[targetBp.BarcodeReading] = targetBp;
                }
                else
                {
                    boardingPassesLookup.Add(sourceBp.BarcodeReading, sourceBp);
                }
            }

            newMetadata.SetBoardingPasses(new List<BoardingPass>(boardingPassesLookup.Values));
        }
        
        return newMetadata;
    }

    public void SetBoardingPasses(List<BoardingPass>? boardingPasses)
    {
        _boardingPasses = boardingPasses ?? new List<BoardingPass>();
    }

    /// <summary>
    /// Appends a pass built from the arguments and returns that same instance.
    /// </summary>
    public BoardingPass AddBoardingPass(int position, string barcodeReading, string barcodeFormat)
    {
        var boardingPass = new BoardingPass(position, barcodeReading, barcodeFormat);
        _boardingPasses.Add(boardingPass);
        return boardingPass;
    }

    public void RemoveBoardingPass(BoardingPass boardingPass)
    {
        _boardingPasses?.Remove(boardingPass);
    }

    public string GetMetadataType()
    {
        return "ICoupon";
    }
}
