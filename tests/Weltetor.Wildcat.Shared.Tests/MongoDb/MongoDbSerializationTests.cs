/*
 * Exercises the MongoDB mapping of archive models inside the sample service. Each test registers a
 * model type with the service's model register, then uses the serializer that the BSON registry
 * returns for it. The tests cover document shape, the generated validation schema, rendering of
 * LINQ filters and updates, constructor binding with defaults, culture-independent decimal
 * parsing, and where unmapped fields land. The metadata type is also round-tripped through both
 * JSON libraries.
 */
using System.Globalization;
using System.Text.Json.Nodes;
using System.Text.Json.Serialization;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.Extensions.DependencyInjection;
using MongoDB.Bson;
using MongoDB.Bson.Serialization;
using MongoDB.Driver;
using SampleService;
using Weltetor.Wildcat.Shared.Databases;
using Weltetor.Wildcat.Shared.MongoDb;
using Weltetor.Wildcat.Shared.MongoDb.Abstractions;
using Weltetor.Wildcat.Shared.MongoDb.Migrations;
using Xunit;

namespace Weltetor.Wildcat.Shared.Tests.MongoDb;

public class MongoDbSerializationTests(SampleServiceFactory factory) : IClassFixture<SampleServiceFactory>
{
    /// <summary>
    /// Registers the model through the running service, then returns the serializer that
    /// BsonSerializer resolves for it, so the deserialization that follows uses the registered
    /// mapping.
    /// </summary>
    private async Task<IBsonSerializer<T>> RegisterAsync<T>() where T : IArchiveModel
    {
        var register = factory.Services.GetRequiredService<IMongoDbManager>().GetModelRegister();
        await register.RegisterLibraryModelAsync<T>(false, true, CancellationToken.None);
        return BsonSerializer.LookupSerializer<T>();
    }

    [Fact]
    public void SampleWiringResolvesManagerAndSyncer()
    {
        Assert.NotNull(factory.Services.GetRequiredService<IMongoDbManager>().GetModelRegister());
        // Built through the constructor the module registers; not disposed, since disposing waits
        // for the queue through a connection, which needs a server.
        Assert.True(factory.Services.GetRequiredService<IServiceProviderIsService>().IsService(typeof(IMongoDbSyncer)));
        Assert.Equal(0, new MongoDbSyncer(factory.Services).QueueLength);
    }

    [Fact]
    public async Task ArchiveModelRoundTripsWithSchemaAndFilter()
    {
        var serializer = await RegisterAsync<SampleNote>();
        var created = new DateTime(2026, 1, 2, 3, 4, 5, DateTimeKind.Utc);
        var note = new SampleNote(Guid.NewGuid(), "hello", created)
        {
            ArchiveMetadata = new MongoDbArchiveMetadata(new Version(1, 0), "sample-service", nameof(SampleNote),
                new JsonObject { ["SyncTime"] = created, ["Count"] = 3 }, new Dictionary<string, string> { ["k"] = "v" }, created, created)
        };

        var document = note.ToBsonDocument(serializer);
        // The Guid is stored as its string form under Id. The metadata Data object becomes a
        // nested document under _metadata, with Count stored as Int32.
        Assert.Equal(note.Id.ToString(), document["Id"].AsString);
        Assert.Equal(3, document["_metadata"]["Data"]["Count"].AsInt32);

        var read = BsonSerializer.Deserialize<SampleNote>(document);
        Assert.Equal((note.Id, note.Text, created), (read.Id, read.Text, read.Created));
        // The SyncTime read back must equal the SyncTime entry placed in the metadata Data.
        Assert.Equal(created, ((IArchiveModel)read).SyncTime);
        Assert.Equal("v", read.ArchiveMetadata.Tags["k"]);

        var schema = ((IMongoDbTypeMap)serializer).GetValidationSchema(typeof(SampleNote));
        // A nullable string allows string or null. A non-nullable DateTime allows only date and is
        // listed as required.
        Assert.Equal(new BsonArray { "string", "null" }, schema["properties"]["Text"]["bsonType"]);
        Assert.Equal(new BsonArray { "date" }, schema["properties"]["Created"]["bsonType"]);
        Assert.Contains("Created", schema["required"].AsBsonArray);
        // The schema pins ServiceName to the single value SampleService, which differs from the
        // value stored on this note.
        Assert.Equal(new BsonArray { "SampleService" }, schema["properties"]["_metadata"]["properties"]["ServiceName"]["enum"]);

        var filter = Builders<SampleNote>.Filter.Where(n => n.Id == note.Id && n.ArchiveMetadata.Modified < created);
        var rendered = filter.Render(new RenderArgs<SampleNote>(serializer, BsonSerializer.SerializerRegistry));
        // The Id comparison renders as a string match, and the metadata member renders as its
        // stored path _metadata.Modified.
        Assert.Equal(new BsonDocument { { "Id", note.Id.ToString() }, { "_metadata.Modified", new BsonDocument("$lt", created) } }, rendered);

        // A JsonNode value in an update renders as a BSON subdocument.
        var update = Builders<SampleNote>.Update.Set("_metadata.Data.k", (JsonNode)new JsonObject { ["a"] = 1 });
        Assert.Equal(new BsonDocument("$set", new BsonDocument("_metadata.Data.k", new BsonDocument("a", 1))),
            update.Render(new RenderArgs<SampleNote>(serializer, BsonSerializer.SerializerRegistry)));
    }

    [Fact]
    public void MetadataRoundTripsThroughBothJsonLibraries()
    {
        var created = new DateTime(2026, 1, 2, 3, 4, 5, DateTimeKind.Utc);
        IArchiveMetadata metadata = new MongoDbArchiveMetadata(new Version(1, 2), "svc", "Note", new JsonObject { ["a"] = new JsonArray(1, 2) },
            new Dictionary<string, string> { ["k"] = "v" }, created, created.AddDays(1));

        var viaSystemText = System.Text.Json.JsonSerializer.Deserialize<IArchiveMetadata>(System.Text.Json.JsonSerializer.Serialize(metadata))!;
        var viaNewtonsoft = Newtonsoft.Json.JsonConvert.DeserializeObject<IArchiveMetadata>(Newtonsoft.Json.JsonConvert.SerializeObject(metadata))!;
        foreach (var read in new[] { viaSystemText, viaNewtonsoft })
        {
            // Modified is compared in UTC, so the check holds whatever DateTime kind each library
            // returns.
            Assert.Equal((metadata.Version, "svc", "Note", "v", created.AddDays(1)), (read.Version, read.ServiceName, read.TypeName, read.Tags["k"], read.Modified.ToUniversalTime()));
            Assert.Equal("{\"a\":[1,2]}", read.Data.ToJsonString());
        }
    }

    [Fact]
    public async Task ConstructorBindsStoredFieldsAndDefaultsMissingOnes()
    {
        await RegisterAsync<RuleModel>();
        var id = Guid.NewGuid();

        // Count is missing, so the constructor default of 7 applies, and Seen stays null. Note has
        // no constructor parameter and is set through its property.
        var read = BsonSerializer.Deserialize<RuleModel>(new BsonDocument { { "Id", id.ToString() }, { "Name", "a" }, { "Note", "n" } });
        Assert.Equal((id, "a", 7, (DateTime?)null, "n"), (read.Id, read.Name, read.Count, read.Seen, read.Note));

        // Explicit nulls are accepted for reference and nullable members, a null array element is
        // kept, and an empty subdocument still yields a Mark instance.
        var nulls = BsonSerializer.Deserialize<RuleModel>(new BsonDocument { { "Id", id.ToString() }, { "Name", BsonNull.Value }, { "Seen", BsonNull.Value }, { "Note", BsonNull.Value },
            { "Children", new BsonArray { BsonNull.Value } }, { "Mark", new BsonDocument() } });
        Assert.Equal((null, (DateTime?)null, null), (nulls.Name, nulls.Seen, nulls.Note));
        Assert.Null(Assert.Single(nulls.Children!));
        Assert.NotNull(nulls.Mark);
    }

    [Fact]
    public async Task DecimalStringsAreReadTheSameUnderAnyCulture()
    {
        await RegisterAsync<RuleModel>();
        var culture = CultureInfo.CurrentCulture;
        try
        {
            // German culture uses a comma as the decimal separator, so reading "12.5" as 12.5
            // shows the strings are parsed independently of the current culture.
            CultureInfo.CurrentCulture = CultureInfo.GetCultureInfo("de-DE");
            var read = BsonSerializer.Deserialize<RuleModel>(new BsonDocument { { "Id", Guid.NewGuid().ToString() }, { "Name", "a" }, { "Price", "12.5" }, { "Discount", "12.5" } });
            Assert.Equal((12.5m, (decimal?)12.5m), (read.Price, read.Discount));
        }
        finally
        {
            // Restored in finally, or the changed culture would stay in effect for later code on
            // this thread.
            CultureInfo.CurrentCulture = culture;
        }
    }

    [Fact]
    public async Task NestedClassesAreWrittenUnderTheNamesTheSchemaGives()
    {
        var serializer = await RegisterAsync<RuleModel>();
        var model = new RuleModel(Guid.NewGuid(), "a") { Children = [new RuleChild(Guid.NewGuid())], ArchiveMetadata = new MongoDbArchiveMetadata(new Version(1, 0), "s", "t", null, null, default, default) };

        // The child is written with only its Id field, as a string.
        var child = model.ToBsonDocument(serializer)["Children"][0].AsBsonDocument;
        Assert.Equal(new BsonDocument("Id", model.Children[0].Id.ToString()), child);
        Assert.Contains("Id", ((IMongoDbTypeMap)serializer).GetValidationSchema(typeof(RuleModel))["properties"]["Children"]["items"]["required"].AsBsonArray);
        Assert.Equal(model.Children[0].Id, BsonSerializer.Deserialize<RuleModel>(model.ToBsonDocument(serializer)).Children[0].Id);
    }

    [Fact]
    public async Task UnknownFieldsAreKeptOnTheMetadataOnly()
    {
        await RegisterAsync<RuleModel>();
        var created = new DateTime(2026, 1, 2, 0, 0, 0, DateTimeKind.Utc);
        // Neither _id nor Legacy has a member on RuleModel, and ServiceName is a number instead of
        // a string.
        var document = new BsonDocument
        {
            { "_id", ObjectId.GenerateNewId() }, { "Id", Guid.NewGuid().ToString() }, { "Name", "a" }, { "Legacy", new BsonDocument("x", 1) },
            { "_metadata", new BsonDocument { { "Version", "1.0" }, { "ServiceName", 5 }, { "TypeName", "RuleModel" }, { "Created", created } } }
        };

        var read = BsonSerializer.Deserialize<RuleModel>(document);
        // Unmapped fields, _id among them, are kept as JSON on the metadata.
        Assert.Equal(1, read.ArchiveMetadata.UnaccountedForProperties["Legacy"]!["x"]!.GetValue<int>());
        Assert.True(read.ArchiveMetadata.UnaccountedForProperties.ContainsKey("_id"));
        // The mistyped ServiceName reads as null, and the absent Modified reads as the default
        // DateTime.
        Assert.Equal((new Version(1, 0), (string?)null, created, default(DateTime)), (read.ArchiveMetadata.Version, read.ArchiveMetadata.ServiceName, read.ArchiveMetadata.Created, read.ArchiveMetadata.Modified));

        document.Remove("_metadata");
        // Without a _metadata field, the model gets no metadata object at all.
        Assert.Null(BsonSerializer.Deserialize<RuleModel>(document).ArchiveMetadata);
    }
}

/// <summary>
/// Target model for the binding tests. Get-only members come from the constructor, and settable
/// ones are assigned from the remaining fields.
/// </summary>
[DatabaseModelProperties(DatabaseType.MongoDB, CollectionName = "RuleModel")]
public class RuleModel : IArchiveModel
{
    /// <summary>
    /// These defaults are what a document missing count or seen deserializes to.
    /// </summary>
    [JsonConstructor]
    public RuleModel(Guid id, string name, int count = 7, DateTime? seen = null)
    {
        Id = id;
        Name = name;
        Count = count;
        Seen = seen;
    }

    public Guid Id { get; }
    public string Name { get; }
    public int Count { get; }
    public DateTime? Seen { get; }
    public string? Note { get; set; }
    public decimal Price { get; set; }
    public decimal? Discount { get; set; }
    public IReadOnlyList<RuleChild>? Children { get; set; }
    public RuleMark? Mark { get; set; }
    public IArchiveMetadata ArchiveMetadata { get; set; }
}

/// <summary>
/// The attribute targets the primary constructor, the only way to set Id.
/// </summary>
[method: JsonConstructor]
public class RuleChild(Guid id)
{
    public Guid Id { get; } = id;
}

/// <summary>
/// Empty class; an empty subdocument must still deserialize to an instance of it.
/// </summary>
public class RuleMark;
