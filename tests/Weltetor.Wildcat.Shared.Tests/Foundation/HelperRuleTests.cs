/*
 * These are plain unit checks on static helpers with no host. They cover the claim and
 * legacy-permission maps, deterministic and merged GUIDs, time zone conversion and offsets, enum
 * display names, the mapping from gRPC status to HTTP status, and product type predicates.
 */
using System.Net;
using Grpc.Core;
using Weltetor.Wildcat.Shared.Enums;
using Weltetor.Wildcat.Shared.Extensions;
using Weltetor.Wildcat.Shared.Services.Permissions;
using Xunit;

namespace Weltetor.Wildcat.Shared.Tests.Foundation;

public class HelperRuleTests
{
    [Fact]
    public void Claim_catalogue_maps_claims_and_legacy_ids_both_ways()
    {
        var id = Claims.LegacyPermissionIdsByClaim[Claims.ManageIntegration];

        Assert.Equal(Constants.Permissions.ManageIntegrationId, id);
        Assert.Equal(Claims.ManageIntegration, Claims.ClaimsByLegacyPermissionId[id]);
        // A round trip for one claim plus equal counts means the two dictionaries are expected to
        // be exact inverses.
        Assert.Equal(Claims.LegacyPermissionIdsByClaim.Count, Claims.ClaimsByLegacyPermissionId.Count);
    }

    [Fact]
    public void Deterministic_guids_time_zones_display_names_and_grpc_statuses()
    {
        // Surrounding spaces and letter case are ignored here, while StringToGuid below keeps
        // case.
        Assert.Equal(" OrderApp ".ToDeterministicGuid(), "orderapp".ToDeterministicGuid());
        Assert.Equal("a".StringToGuid(), "a".StringToGuid());
        Assert.NotEqual("a".StringToGuid(), "A".StringToGuid());
        var a = Guid.NewGuid();
        var b = Guid.NewGuid();
        // The merge does not depend on argument order, and merging an id with itself gives
        // Guid.Empty.
        Assert.Equal(a.MergeGuid(b), b.MergeGuid(a));
        Assert.Equal(Guid.Empty, a.MergeGuid(a));

        var summer = new DateTime(2026, 7, 1, 10, 0, 0, DateTimeKind.Utc);
        // In summer, Stockholm is UTC+2, so 10:00 UTC reads as 12.
        Assert.Equal(12, summer.ConvertFromUtc("Europe/Stockholm").Hour);
        // This mixes a Windows zone id with an IANA one. 10:00 UTC becomes 12:00 local. Six months
        // later the time is still 12:00 local, but it is winter at UTC+1, so converting back gives
        // 11:00 UTC.
        Assert.Equal(11, summer.ConvertFromUtc("W. Europe Standard Time").AddMonths(6).ConvertToUtc("Europe/Stockholm").Hour);
        Assert.Equal(TimeSpan.FromHours(1), new DateTime(2026, 1, 1).GetOffset("Europe/Stockholm"));

        Assert.Equal("MPS Gift Card", ProductTypes.MpsGiftCard.GetDisplayName());
        // Volume has no separate display text, so its name comes back unchanged.
        Assert.Equal("Volume", ProductTypes.Volume.GetDisplayName());

        // Cancelled maps to the non-standard 499, and FailedPrecondition maps to 400.
        Assert.Equal((HttpStatusCode)499, StatusCode.Cancelled.ToHttpStatusCode());
        Assert.Equal(HttpStatusCode.BadRequest, StatusCode.FailedPrecondition.ToHttpStatusCode());
        Assert.Equal(HttpStatusCode.Unauthorized, StatusCode.Unauthenticated.ToHttpStatusCode());
    }

    [Fact]
    public void Product_types_tell_system_products_and_gift_cards()
    {
        Assert.True(ProductTypes.Deposit.IsSystemProductType());
        Assert.True(ProductTypes.MealGiftCard.IsGiftCardProductType());
        Assert.False(ProductTypes.Standard.IsSystemProductType());
        Assert.False(ProductTypes.Standard.IsGiftCardProductType());
    }
}
