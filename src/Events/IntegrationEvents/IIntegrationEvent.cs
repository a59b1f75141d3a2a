using MediatR;

namespace Weltetor.Wildcat.Shared.Events.IntegrationEvents;

/// <summary>
/// Marks a integration event.
/// </summary>
public interface IIntegrationEvent : INotification
{
}
