/*
 * Metadata stored beside an archived model: version, service and type names, timestamps, a JSON
 * data object and string tags.
 */
using System;
using System.Collections.Generic;
using System.Text.Json.Nodes;
using System.Text.Json.Serialization;
using Weltetor.Wildcat.Shared.MongoDb.Serializers;
using MongoDB.Bson.Serialization.Attributes;
using Newtonsoft.Json.Linq;

namespace Weltetor.Wildcat.Shared.MongoDb.Abstractions;

/// <summary>
/// Both JSON libraries get their own custom converter, so serialization through either one goes
/// through the converter types named here.
/// </summary>
[JsonConverter(typeof(ArchiveMetadataConverter))]
[Newtonsoft.Json.JsonConverter(typeof(NewtonsoftArchiveMetadataConverter))]
public interface IArchiveMetadata
{
	Version Version { get; }
	string ServiceName { get; }
	string TypeName { get; }
	DateTime Created { get; }
	DateTime Modified { get; }
	
	/// <summary>
	/// Marked ignored for both the System.Text.Json and Newtonsoft serializers.
	/// </summary>
	[JsonIgnore]
	[Newtonsoft.Json.JsonIgnore]
	JsonObject UnaccountedForProperties { get; }
	JsonObject Data { get; }
	IDictionary<string, string> Tags { get; }
}
