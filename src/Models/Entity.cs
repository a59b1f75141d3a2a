/*
 * Base class for entities with an Id, Created and Modified times, and three separate queues of
 * pending events: domain, direct and integration. Each queue is a private list that is exposed as
 * IList and filled through Add, AddIfNotExists and RemoveAndAdd helpers. The replaceIfExists
 * overloads match the exact runtime type, while the generic helpers test with `is T` and so also
 * catch subtypes. OnBeforeEventsDispatch raises BeforeEventsDispatch with this entity in the args,
 * so subscribers can act before the queued events are sent out.
 */
using System;
using System.Collections.Generic;
using Weltetor.Wildcat.Shared.Events.DatabaseEvents;
using Weltetor.Wildcat.Shared.Events.DirectEvents;
using Weltetor.Wildcat.Shared.Events.DomainEvents;
using Weltetor.Wildcat.Shared.Events.IntegrationEvents;

namespace Weltetor.Wildcat.Shared.Models
{
    public abstract class Entity : IEntity
    {
        /// <summary>
        /// Pending domain events in the order they were added. Duplicates are allowed unless a
        /// replace or IfNotExists helper is used.
        /// </summary>
        private readonly List<IDomainEvent> _domainEvents;

        /// <summary>
        /// Returns the backing list itself rather than a copy, so a caller that adds to it or
        /// clears it changes this entity's queue.
        /// </summary>
        public IList<IDomainEvent> DomainEvents
        {
            get { return _domainEvents; }
        }

        /// <summary>
        /// Raised only by OnBeforeEventsDispatch, and null when nothing has subscribed.
        /// </summary>
        public event EventHandler<BeforeEventsDispatchArgs>? BeforeEventsDispatch;
        
        /// <summary>
        /// Pending direct events, kept apart from the domain and integration queues. Duplicates are
        /// allowed as for domain events.
        /// </summary>
        private readonly List<IDirectEvent> _directEvents;

        public IList<IDirectEvent> DirectEvents
        {
            get { return _directEvents; }
        }

        private readonly List<IIntegrationEvent> _integrationEvents;

        public IList<IIntegrationEvent> IntegrationEvents
        {
            get { return _integrationEvents; }
        }

        /// <summary>
        /// Gives the entity a fresh random Id and stamps Created in UTC. Modified stays at
        /// default(DateTime) until something sets it.
        /// </summary>
        protected Entity()
        {
            this.Id = Guid.NewGuid();
            this.Created = DateTime.UtcNow;
            this._domainEvents = new List<IDomainEvent>();
            this._directEvents = new List<IDirectEvent>();
            this._integrationEvents = new List<IIntegrationEvent>();
        }
        
        /// <summary>
        /// For an Id that is already known. Guid.Empty is rejected so that every entity keeps a
        /// real key.
        /// </summary>
        protected Entity(Guid id)
        {
            if (id == Guid.Empty)
            {
                throw new ArgumentException("The parameter id cannot be empty");
            }
    
            this.Id = id;
            this.Created = DateTime.UtcNow;            
            this._domainEvents = new List<IDomainEvent>();
            this._directEvents = new List<IDirectEvent>();
            this._integrationEvents = new List<IIntegrationEvent>();
        }
        
        public DateTime Created { get; set; }

        public DateTime Modified { get; set; }

        public Guid Id { get; set; }
    
        public void AddDomainEvent(IDomainEvent eventItem)
        {
            this._domainEvents.Add(eventItem);
        }

        /// <summary>
        /// With replaceIfExists true, first removes every queued domain event whose runtime type is
        /// exactly that of eventItem, so only the new one of that type remains. An event of a
        /// derived type is not matched. With false it behaves like the one-argument overload.
        /// </summary>
        public void AddDomainEvent(IDomainEvent eventItem, bool replaceIfExists)
        {
            if (replaceIfExists && _domainEvents.Any(i => i.GetType() == eventItem.GetType()))
            {
                _domainEvents.RemoveAll(i => i.GetType() == eventItem.GetType());
            }
            AddDomainEvent(eventItem);
        }
        
        /// <summary>
        /// Uses the same exact-type replace rule as the domain overload, but the flag is optional,
        /// and by default the event is simply appended.
        /// </summary>
        public void AddDirectEvent(IDirectEvent eventItem, bool replaceIfExists = false)
        {
            if (replaceIfExists && _directEvents.Any(i => i.GetType() == eventItem.GetType()))
            {
                _directEvents.RemoveAll(i => i.GetType() == eventItem.GetType());
            }
            _directEvents.Add(eventItem);
        }
        
        public void AddIntegrationEvent(IIntegrationEvent eventItem)
        {
            this._integrationEvents.Add(eventItem);
        }

        /// <summary>
        /// Integration counterpart of the replace overload: it removes events of the exact runtime
        /// type, then appends.
        /// </summary>
        public void AddIntegrationEvent(IIntegrationEvent eventItem, bool replaceIfExists)
        {
            if (replaceIfExists && _integrationEvents.Any(i => i.GetType() == eventItem.GetType()))
            {
                _integrationEvents.RemoveAll(i => i.GetType() == eventItem.GetType());
            }
            AddIntegrationEvent(eventItem);
        }
        
        /// <summary>
        /// Returns the first queued event assignable to T in insertion order, or default when there
        /// is none. Because `is T` is used, asking for a base type also finds derived events.
        /// </summary>
        public T? GetDomainEvent<T>() where T : IDomainEvent
        {
            return _domainEvents.Where(i => i is T).Cast<T>().FirstOrDefault();
        }
        
        public List<T> GetDomainEvents<T>() where T : IDomainEvent
        {
            return _domainEvents.Where(i => i is T).Cast<T>().ToList();
        }
        
        /// <summary>
        /// If an event of type T is already queued, returns it, leaves the queue unchanged and
        /// discards eventItem. Otherwise it appends eventItem and returns it, so the caller always
        /// gets the instance that is in the queue.
        /// </summary>
        public T AddDomainEventIfNotExists<T>(T eventItem) where T : IDomainEvent
        {
            var existingItem = GetDomainEvent<T>();
            if (existingItem != null)
            {
                return existingItem;
            }
            _domainEvents.Add(eventItem);
            return eventItem;
        }
        
        public T? GetDirectEvent<T>() where T : IDirectEvent
        {
            return _directEvents.Where(i => i is T).Cast<T>().FirstOrDefault();
        }
        
        public List<T> GetDirectEvents<T>() where T : IDirectEvent
        {
            return _directEvents.Where(i => i is T).Cast<T>().ToList();
        }
        
        /// <summary>
        /// Unlike the domain version this returns nothing, so the caller cannot tell whether its
        /// item was queued.
        /// </summary>
        public void AddDirectEventIfNotExists<T>(T eventItem) where T : IDirectEvent
        {
            if (_directEvents.Any(i => i is T))
            {
                return;
            }
            _directEvents.Add(eventItem);
        }
        
        public T? GetIntegrationEvent<T>() where T : IIntegrationEvent
        {
            return _integrationEvents.Where(i => i is T).Cast<T>().FirstOrDefault();
        }
        
        public List<T> GetIntegrationEvents<T>() where T : IIntegrationEvent
        {
            return _integrationEvents.Where(i => i is T).Cast<T>().ToList();
        }
        
        public void AddIntegrationEventIfNotExists<T>(T eventItem) where T : IIntegrationEvent
        {
            if (_integrationEvents.Any(i => i is T))
            {
                return;
            }
            _integrationEvents.Add(eventItem);
        }

        /// <summary>
        /// Passes the caller-supplied sender as the event's sender and this entity in the args.
        /// Does nothing when no handler is attached.
        /// </summary>
        public void OnBeforeEventsDispatch(object sender)
        {
            BeforeEventsDispatch?.Invoke(sender, new BeforeEventsDispatchArgs(this));
        }
        
        /// <summary>
        /// Removes every domain event assignable to T, including subtypes. For example, if events
        /// of type A and of a type B deriving from A are queued, calling this for A removes both.
        /// </summary>
        public void RemoveDomainEventTypeIfExists<T>() where T : IDomainEvent
        {
            if (_domainEvents.Any(i => i is T))
            {
                _domainEvents.RemoveAll(i => i is T);
            }
        }
        
        public void RemoveIntegrationEventTypeIfExists<T>() where T : IIntegrationEvent
        {
            if (_integrationEvents.Any(i => i is T))
            {
                _integrationEvents.RemoveAll(i => i is T);
            }
        }
        
        public void RemoveDirectEventTypeIfExists<T>() where T : IDirectEvent
        {
            if (_directEvents.Any(i => i is T))
            {
                _directEvents.RemoveAll(i => i is T);
            }
        }
        
        /// <summary>
        /// Replaces all queued domain events assignable to T with eventItem, which ends up last in
        /// the queue, and simply adds it if none were queued. Unlike AddDomainEvent with
        /// replaceIfExists, subtypes of T are removed as well.
        /// </summary>
        public void RemoveAndAddDomainEventTypeIfExists<T>(T eventItem) where T : IDomainEvent
        {
            if (_domainEvents.Any(i => i is T))
            {
                _domainEvents.RemoveAll(i => i is T);
            }
            _domainEvents.Add(eventItem);
        }
        
        public void RemoveAndAddIntegrationEventTypeIfExists<T>(T eventItem) where T : IIntegrationEvent
        {
            if (_integrationEvents.Any(i => i is T))
            {
                _integrationEvents.RemoveAll(i => i is T);
            }
            _integrationEvents.Add(eventItem);
        }
        
        public void RemoveAndAddDirectEventTypeIfExists<T>(T eventItem) where T : IDirectEvent
        {
            if (_directEvents.Any(i => i is T))
            {
                _directEvents.RemoveAll(i => i is T);
            }
            _directEvents.Add(eventItem);
        }

        /// <summary>
        /// Does nothing by default. A derived entity can override it to queue its own events for
        /// the given change type.
        /// </summary>
        public virtual void AddEntityEvents(ChangeType changeType)
        {
        }
    }
}
