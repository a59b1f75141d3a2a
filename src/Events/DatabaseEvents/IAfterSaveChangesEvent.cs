using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Weltetor.Wildcat.Shared.Events.DatabaseEvents;

/// <summary>
///     Event which executes after entities are saved to the database.
/// </summary>
public interface IAfterSaveChangesEvent
{
    /// <summary>
    ///     Runs after <see cref="IEntity" /> instances are saved to the database.
    /// </summary>
    /// <param name="affectedEntities">A list of entities which were saved to the database.</param>
    /// <param name="cancellationToken">The cancellation token.</param>
    /// <returns>
    ///     A task, with <see cref="EventResult.RequiresUnitOfWorkSaveChanges" /> set to true if the unit of work needs to
    ///     call Save Changes again (because this handler added more data, for example), false otherwise.
    /// </returns>
    Task<EventResult> HandleAsync(IReadOnlyCollection<IEntityChange> affectedEntities,
        CancellationToken cancellationToken);

    /// <summary>
    ///     Gets or sets the order in which the <seealso cref="IAfterSaveChangesEvent" /> executes relative to others
    /// </summary>
    int Order => 0;
}
