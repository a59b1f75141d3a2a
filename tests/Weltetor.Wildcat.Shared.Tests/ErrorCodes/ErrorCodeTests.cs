/*
 * The sample service's error-code catalogue is fetched as JSON. The test checks that a listed type
 * is named by its full type name and maps a GUID key to a code name, and that no type whose name
 * ends in RestClientErrorCodes appears.
 */
using System.Net.Http.Json;
using System.Text.Json;
using Weltetor.Wildcat.Shared.Tests.StandIns;
using Xunit;

namespace Weltetor.Wildcat.Shared.Tests.ErrorCodes;

[Collection(HttpStandInCollection.Name)]
public class ErrorCodeTests(HttpStandInFixture fixture)
{
    [Fact]
    public async Task Sample_service_lists_the_error_codes_of_marked_types()
    {
        var catalogue = await fixture.Client.GetFromJsonAsync<List<JsonElement>>("/sample/error-codes");

        var taxCodes = catalogue!.Single(c => c.GetProperty("name").GetString() == "Weltetor.Wildcat.Shared.ValueObjects.TaxAmountsErrorCodes");
        // errorCodes is a JSON object keyed by the GUID in string form, with the code's name as
        // the value.
        Assert.Equal("MissingMandatoryTaxValues", taxCodes.GetProperty("errorCodes").GetProperty("07f3118c-ff31-4635-91dd-5ea9eba0d939").GetString());
        Assert.DoesNotContain(catalogue!, c => c.GetProperty("name").GetString()!.EndsWith("RestClientErrorCodes"));
    }
}
