using Newtonsoft.Json;
using ProtoBuf;
using Weltetor.Wildcat.Shared.Enums;
using Weltetor.Wildcat.Shared.Exceptions;
using Weltetor.Wildcat.Shared.ValueObjects;
using Xunit;

namespace Weltetor.Wildcat.Shared.Tests.Foundation;

public class ValueObjectTests
{
    private static T ProtoRoundTrip<T>(T value)
    {
        using var stream = new MemoryStream();
        Serializer.Serialize(stream, value);
        stream.Position = 0;
        return Serializer.Deserialize<T>(stream);
    }

    private static T JsonRoundTrip<T>(T value) => JsonConvert.DeserializeObject<T>(JsonConvert.SerializeObject(value))!;

    [Fact]
    public void Value_objects_validate_and_survive_protobuf_and_json()
    {
        var opening = new OpenHourDefinition(OpeningHoursStates.Opened, DayOfWeekTypes.Monday,
            new Period(new DateTime(2026, 1, 1, 0, 0, 0, DateTimeKind.Utc), new DateTime(2026, 12, 31, 0, 0, 0, DateTimeKind.Utc)),
            new TimePeriod(new WorkTime(8, 30), new WorkTime(9)));
        var company = new CompanyInfo(Guid.NewGuid(), "Krog AB", "556677-8899",
            new GeneralAddress("Storgatan 1", "111 22", "Stockholm", "SE"), new EmailAddress(" kassa@krog.se "), null, null);
        var address = new Address("Storgatan 1", "111 22", "Stockholm", "SE", new Location(59.33m, 18.06m));

        Assert.Equal(opening, ProtoRoundTrip(opening));
        Assert.Equal(opening, JsonRoundTrip(opening));
        Assert.Equal(company, ProtoRoundTrip(company));
        Assert.Equal(company, JsonRoundTrip(company));
        Assert.Equal("kassa@krog.se", company.InvoiceEmail.Email);
        var withoutInvoiceEmail = new CompanyInfo(Guid.NewGuid(), "Krog AB", null, GeneralAddress.Unknown, null!, null, null);
        Assert.Equal(EmailAddress.Unknown, JsonRoundTrip(withoutInvoiceEmail).InvoiceEmail);
        Assert.Equal(EmailAddress.Unknown, System.Text.Json.JsonSerializer.Deserialize<EmailAddress>(System.Text.Json.JsonSerializer.Serialize(EmailAddress.Unknown)));
        Assert.Equal(address, ProtoRoundTrip(address));
        Assert.Equal(new TelephoneNumber("+46701234567"), JsonRoundTrip(new TelephoneNumber("+46701234567")));
        Assert.Equal(new Password("hemligt"), ProtoRoundTrip(new Password("hemligt")));
        Assert.Equal(LanguageCode.Norwegian, LanguageCode.Create(CountryCode.NO, LanguageCode.English));
        Assert.Equal(LanguageCode.English, LanguageCode.Create(new CountryCode("fi"), LanguageCode.English));
    }

    [Fact]
    public void Invalid_values_are_refused()
    {
        Assert.Throws<ArgumentException>(() => new EmailAddress("not-an-address"));
        Assert.False(EmailAddress.IsValidEmail("kassa@krog"));
        Assert.Throws<BadRequestException>(() => new TelephoneNumber("0701234567"));
        Assert.Throws<BadRequestException>(() => new TelephoneNumber("+4612"));
        Assert.Throws<ArgumentException>(() => new Password("kort"));
        Assert.Throws<ArgumentException>(() => new Period(DateTime.UtcNow, DateTime.UtcNow.AddDays(-1)));
        Assert.Throws<ArgumentException>(() => new WorkTime(23, 60));
        Assert.Throws<BadRequestException>(() => new Geofence(new[] { new Location(1m, 1m), new Location(2m, 2m) }));
    }

    [Fact]
    public void Geofence_reads_and_writes_geojson_longitude_first()
    {
        var geoJson = "{\"type\":\"Polygon\",\"coordinates\":[[[18.0,59.0],[18.1,59.0],[18.1,59.1],[18.0,59.0]]]}";
        var fence = Geofence.CreateFromGeoJson(geoJson);

        Assert.Equal(59.0m, fence.Locations.First().Latitude);
        Assert.Equal(18.0m, fence.Locations.First().Longitude);
        Assert.Equal(fence, Geofence.CreateFromGeoJson(fence.ToGeoJson()));
        Assert.True(Geofence.CreateFromGeoJson(" ").IsUndefined());
    }
}
