/*
 * One change-stream event: collection and database names, operation type, and document JSON after
 * and before the change.
 */
using System.Text.Json.Nodes;
using MongoDB.Driver;

namespace Weltetor.Wildcat.Shared.MongoDb.Abstractions;

public interface IMongoDbChangeObject
{
	string CollectionName { get; }
	string DatabaseName { get; }
	ChangeStreamOperationType OperationType { get; }

	JsonNode DataAfter { get; }
	JsonNode DataBefore { get; }
}
