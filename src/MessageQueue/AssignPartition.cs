/*
 * Describes where a consumer should start reading one topic partition. The start is either a named
 * position type with Position left at 0, or an explicit numeric position with AssignType set to
 * None.
 */
namespace Weltetor.Wildcat.Shared.MessageQueue;

public class AssignPartition
{
    public AssignPartition(string topic, int partition, AssignPositionType assignType)
    {
        // None is what marks the explicit-position form, so this constructor rejects it.
        if (assignType == AssignPositionType.None)
            throw new ArgumentException("Assign partition should not be none");

        Topic = topic;
        Partition = partition;
        AssignType = assignType;
        Position = 0;
    }

    public AssignPartition(string topic, int partition, long position)
    {
        Topic = topic;
        Partition = partition;
        AssignType = AssignPositionType.None; //This is not valid
        Position = position;
    }

    public string Topic { get; }

    public int Partition { get; }

    public AssignPositionType AssignType { get; }

    public long Position { get; }
}
