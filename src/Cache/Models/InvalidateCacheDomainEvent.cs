using Weltetor.Wildcat.Shared.Dtos;
using Weltetor.Wildcat.Shared.Events.DomainEvents;

namespace Weltetor.Wildcat.Shared.Cache.Models;

/// <summary>
/// Represents a domain event that is published to refresh the cached archive records
/// of a given type for the objects affected.
/// </summary>
public class InvalidateCacheDomainEvent : IDomainEvent
{
   /// <summary>
   /// Initializes a new instance of the <see cref="InvalidateCacheDomainEvent"/> class.
   /// </summary>
   /// <param name="archiveType">The type of cache archives to be refreshed/updated.</param>
   /// <param name="affectedDtos">A list of objects whose archive record should be refreshed/updated.</param>
   public InvalidateCacheDomainEvent(
      Type archiveType,
      IReadOnlyCollection<IMessageQueueDto> affectedDtos)
   {
      // Neither argument is checked, so a null type or collection is stored as given and surfaces
      // only when a handler uses it.
      ArchiveType = archiveType;
      AffectedDtos = affectedDtos;
   }

   /// <summary>
   /// The type of archive being invalidated/updated.
   /// </summary>
   public Type ArchiveType { get; }

   /// <summary>
   /// Gets a list of dtos of archive types tied to the <see cref="ArchiveType"/>.
   /// </summary>
   public IReadOnlyCollection<IMessageQueueDto> AffectedDtos { get; }
}
