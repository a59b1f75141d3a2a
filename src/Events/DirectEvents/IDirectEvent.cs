using MediatR;

namespace Weltetor.Wildcat.Shared.Events.DirectEvents;

/// <summary>
/// Marks a direct event.
/// </summary>
public interface IDirectEvent : INotification
{
}
