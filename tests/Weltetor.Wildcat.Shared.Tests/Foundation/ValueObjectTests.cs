/*
 * Checks that the shared value objects and message models keep their values through protobuf and
 * Newtonsoft JSON round trips, and that their constructors refuse invalid input. Two helpers
 * serialize a value and read it back. The equality assertions then rely on the value objects
 * comparing by content. A final test covers reading and writing GeoJSON and its coordinate order.
 */
using Newtonsoft.Json;
using ProtoBuf;
using Weltetor.Wildcat.Shared.Enums;
using Weltetor.Wildcat.Shared.Exceptions;
using Weltetor.Wildcat.Shared.MessageQueue.Events.Outlets.Clients;
using Weltetor.Wildcat.Shared.MessageQueue.Models.Outlets;
using Weltetor.Wildcat.Shared.MessageQueue.Models.Sales.Checkouts;
using Weltetor.Wildcat.Shared.ValueObjects;
using Xunit;

namespace Weltetor.Wildcat.Shared.Tests.Foundation;

public class ValueObjectTests
{
    /// <summary>
    /// Writes with protobuf-net into memory and reads back a new instance. The stream must be
    /// rewound before reading, or deserialization would start at its end.
    /// </summary>
    private static T ProtoRoundTrip<T>(T value)
    {
        using var stream = new MemoryStream();
        Serializer.Serialize(stream, value);
        stream.Position = 0;
        return Serializer.Deserialize<T>(stream);
    }

    /// <summary>
    /// Round trip through Newtonsoft JSON with its default settings.
    /// </summary>
    private static T JsonRoundTrip<T>(T value) => JsonConvert.DeserializeObject<T>(JsonConvert.SerializeObject(value))!;

    [Fact]
    public void Value_objects_validate_and_survive_protobuf_and_json()
    {
        var opening = new OpenHourDefinition(OpeningHoursStates.Opened, DayOfWeekTypes.Monday,
            new Period(new DateTime(2026, 1, 1, 0, 0, 0, DateTimeKind.Utc), new DateTime(2026, 12, 31, 0, 0, 0, DateTimeKind.Utc)),
            new TimePeriod(new WorkTime(8, 30), new WorkTime(9)));
        // The invoice email is given with surrounding spaces, and an assertion below expects it
        // stored trimmed.
        var company = new CompanyInfo(Guid.NewGuid(), "Krog AB", "556677-8899",
            new GeneralAddress("Storgatan 1", "111 22", "Stockholm", "SE"), new EmailAddress(" kassa@krog.se "), null, null);
        var address = new Address("Storgatan 1", "111 22", "Stockholm", "SE", new Location(59.33m, 18.06m));

        Assert.Equal(opening, ProtoRoundTrip(opening));
        Assert.Equal(opening, JsonRoundTrip(opening));
        Assert.Equal(company, ProtoRoundTrip(company));
        Assert.Equal(company, JsonRoundTrip(company));
        Assert.Equal("kassa@krog.se", company.InvoiceEmail.Email);
        // A null invoice email must come back from JSON as EmailAddress.Unknown, not as null.
        var withoutInvoiceEmail = new CompanyInfo(Guid.NewGuid(), "Krog AB", null, GeneralAddress.Unknown, null!, null, null);
        Assert.Equal(EmailAddress.Unknown, JsonRoundTrip(withoutInvoiceEmail).InvoiceEmail);
        Assert.Equal(EmailAddress.Unknown, System.Text.Json.JsonSerializer.Deserialize<EmailAddress>(System.Text.Json.JsonSerializer.Serialize(EmailAddress.Unknown)));
        Assert.Equal(address, ProtoRoundTrip(address));
        Assert.Equal(new TelephoneNumber("+46701234567"), JsonRoundTrip(new TelephoneNumber("+46701234567")));
        Assert.Equal(new Password("hemligt"), ProtoRoundTrip(new Password("hemligt")));
        // Norway yields Norwegian, but a lowercase Finnish country code yields the fallback that
        // was passed in, English.
        Assert.Equal(LanguageCode.Norwegian, LanguageCode.Create(CountryCode.NO, LanguageCode.English));
        Assert.Equal(LanguageCode.English, LanguageCode.Create(new CountryCode("fi"), LanguageCode.English));
    }

    [Fact]
    public void Checkout_and_outlet_messages_survive_protobuf()
    {
        // Only the fields asserted after the round trip hold real values; the rest are null, empty
        // or zero.
        var modification = new CheckoutItemProductModification(Guid.NewGuid(), "Cheddar", null, "", null, "", 5m, 1m, 5m, 1m,
            Quantity.One, Quantity.Zero, "extra", SortPosition.One);
        var item = new CheckoutItem(Guid.NewGuid(), DateTime.UtcNow, DateTime.UtcNow, null, null!, true, Quantity.Two, Quantity.One, null!,
            null!, null!, null!, 250m, 200m, 0m, 0m, 0m, null!, null, null, new List<CheckoutItemProductModification> { modification },
            new List<CheckoutItemSubAddOnProduct>(), new List<CheckoutTax> { new(Guid.NewGuid(), Guid.NewGuid(), new TaxValue(25m)) });
        var fee = new CheckoutFee(Guid.NewGuid(), DateTime.UtcNow, DateTime.UtcNow, Guid.NewGuid(), "Delivery", 50m, 40m,
            new List<CheckoutFeeTax> { new(Guid.NewGuid(), Guid.NewGuid(), new TaxValue(25m)) });
        var checkout = new Checkout(Guid.NewGuid(), Guid.NewGuid(), DateTime.UtcNow, DateTime.UtcNow, default, null!, null, null,
            300m, 60m, 250m, 200m, 0m, 0m, 50m, 40m, null!, null!, default, default, null, Guid.NewGuid(), null!, null, null, null,
            null, null, null, null, null, new List<CheckoutItem> { item }, new List<CheckoutFee> { fee }, new List<CheckoutPayment>(),
            new List<CheckoutTicket>(), new List<CheckoutMetadata>(), null!, new List<CheckoutAttendee>(), 300m);
        var outlet = new Outlet
        {
            Id = Guid.NewGuid(),
            OpeningHours = new List<OutletOpeningHours> { new() { Type = HoursTypes.Exception, Description = "Midsommar", Position = SortPosition.One } },
        };

        // The nested item, its modification, its tax and the fee's tax must all survive one
        // protobuf round trip of the checkout.
        var read = ProtoRoundTrip(checkout);
        var readItem = read.Items.Single();
        Assert.Equal(new TaxValue(25m), readItem.Taxes.Single().TaxValue);
        var readModification = readItem.Modifications.Single();
        Assert.Equal(("Cheddar", 5m, SortPosition.One), (readModification.ItemName, readModification.Cost, readModification.Position));
        Assert.Equal(new TaxValue(25m), read.Fees!.Single().Taxes.Single().TaxValue);
        var readHours = ProtoRoundTrip(outlet).OpeningHours.Single();
        Assert.Equal((HoursTypes.Exception, "Midsommar", SortPosition.One), (readHours.Type, readHours.Description, readHours.Position));
        // The close event is checked field by field rather than through equality.
        var cashBox = new CashBoxCloseEvent(outlet.Id, Guid.NewGuid(), "Till 1", DateTime.UtcNow, Guid.NewGuid(), DateTime.UtcNow);
        var readCashBox = ProtoRoundTrip(cashBox);
        Assert.Equal((cashBox.OutletId, cashBox.PosId, "Till 1", cashBox.UserId), (readCashBox.OutletId, readCashBox.PosId, readCashBox.PosName, readCashBox.UserId));
    }

    [Fact]
    public void Invalid_values_are_refused()
    {
        // The constructor refuses an address with no at-sign, and the static check fails a domain
        // with no dot.
        Assert.Throws<ArgumentException>(() => new EmailAddress("not-an-address"));
        Assert.False(EmailAddress.IsValidEmail("kassa@krog"));
        // Phone numbers must start with a plus and be long enough. These cases fail with
        // BadRequestException, unlike the argument checks around them.
        Assert.Throws<BadRequestException>(() => new TelephoneNumber("0701234567"));
        Assert.Throws<BadRequestException>(() => new TelephoneNumber("+4612"));
        Assert.Throws<ArgumentException>(() => new Password("kort"));
        Assert.Throws<ArgumentException>(() => new Period(DateTime.UtcNow, DateTime.UtcNow.AddDays(-1)));
        // Minute 60 is out of range for a work time.
        Assert.Throws<ArgumentException>(() => new WorkTime(23, 60));
        // Two points are too few for a fence polygon.
        Assert.Throws<BadRequestException>(() => new Geofence(new[] { new Location(1m, 1m), new Location(2m, 2m) }));
    }

    [Fact]
    public void Geofence_reads_and_writes_geojson_longitude_first()
    {
        // GeoJSON positions are longitude then latitude, and the ring repeats its first point to
        // close itself.
        var geoJson = "{\"type\":\"Polygon\",\"coordinates\":[[[18.0,59.0],[18.1,59.0],[18.1,59.1],[18.0,59.0]]]}";
        var fence = Geofence.CreateFromGeoJson(geoJson);

        // The first position [18.0, 59.0] must become latitude 59 and longitude 18.
        Assert.Equal(59.0m, fence.Locations.First().Latitude);
        Assert.Equal(18.0m, fence.Locations.First().Longitude);
        Assert.Equal(fence, Geofence.CreateFromGeoJson(fence.ToGeoJson()));
        // Blank input gives an undefined fence instead of throwing.
        Assert.True(Geofence.CreateFromGeoJson(" ").IsUndefined());
    }
}
