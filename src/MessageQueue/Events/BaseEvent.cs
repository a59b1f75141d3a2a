using Weltetor.Wildcat.Shared.Dtos;

namespace Weltetor.Wildcat.Shared.MessageQueue.Events;

public abstract class BaseEvent : IMessageQueueEvent
{
    #region Versioning

    /// <summary>
    /// Returns the DtoVersion
    /// </summary>
    public abstract Version GetDtoVersion();

    /// <summary>
    /// Returns the versions of the sub dtos (or empty list of no subordinates exist)
    /// </summary>
    protected abstract IEnumerable<Version> GetSubVersions();

    /// <summary>
    /// Returns the highest dto version (this or subordinates)
    /// </summary>
    public Version GetHighestVersion()
    {
        // The event's own version is always included, so Max has at least one value even when
        // there are no subordinates.
        return GetSubVersions().Append(GetDtoVersion()).Max();
    }

    #endregion
}
