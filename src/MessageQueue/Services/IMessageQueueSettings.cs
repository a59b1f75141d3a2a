namespace Weltetor.Wildcat.Shared.MessageQueue.Services;

/// <summary>
/// The queue settings a migration run works against (see <see cref="IMessageQueueTopicsService.StartMigrationAsync"/>).
/// </summary>
public interface IMessageQueueSettings
{
}
