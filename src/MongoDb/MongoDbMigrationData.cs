/*
 * A stored record for one named migration: when it last ran, how many times it has run, how long
 * it took, and free-form JSON data.
 */
using MongoDB.Bson;
using System;
using System.Text.Json.Nodes;

namespace Weltetor.Wildcat.Shared.MongoDb
{
    public class MongoDbMigrationData
    {
        public ObjectId Id { get; set; }
        public string Name { get; set; }
        public DateTime? LastRunTime { get; set; }
        public long TimesRan { get; set; }
        public TimeSpan? Elapsed { get; set; }
        public JsonObject Data { get; set; }
    }
}
