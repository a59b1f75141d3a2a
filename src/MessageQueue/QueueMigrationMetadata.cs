/*
 * Protobuf contract that records one migration run: its name, start time, duration, extra data and
 * topic version.
 */
using ProtoBuf;
using Weltetor.Wildcat.Shared.Dtos;

namespace Weltetor.Wildcat.Shared.MessageQueue;

[ProtoContract]
public class QueueMigrationMetadata : IMessageQueueDto
{
    /// <summary>
    /// Leaves Version null and Data empty.
    /// </summary>
    public QueueMigrationMetadata()
    {
        Data = new Dictionary<string, object>(0);
        Version = null;
    }

    public QueueMigrationMetadata(Version topicVersion)
    {
        Version = topicVersion;
        Data = new Dictionary<string, object>(0);
    }

    [ProtoMember(1)]
    public string MigrationName { get; set; } = null!;

    [ProtoMember(2)]
    public DateTime StartTimestampUtc { get; set; }

    [ProtoMember(3)]
    public TimeSpan TimeTaken { get; set; }

    [ProtoMember(4)]
    public Dictionary<string, object> Data { get; set; }

    [ProtoMember(5)]
    public Version? Version { get; set; }

    /// <summary>
    /// Returns a fixed 1.0 regardless of the Version property, which holds the topic version.
    /// </summary>
    public Version GetDtoVersion()
    {
        return new Version(1, 0);
    }
}
