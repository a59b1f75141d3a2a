/*
 * Base for aggregates owned by an outlet. OutletId must not be empty when it is given, and the Id
 * comes from Entity, either generated or passed through.
 */
namespace Weltetor.Wildcat.Shared.Models
{
    public abstract class OutletAggregateRoot : Entity, IOutletAggregateRoot
    {
        public OutletAggregateRoot(Guid outletId)
        {
            OutletId = outletId == Guid.Empty ? throw new ArgumentException(nameof(outletId)) : outletId;
        }

        public OutletAggregateRoot(Guid id, Guid outletId)
            : base(id)
        {
            OutletId = outletId == Guid.Empty ? throw new ArgumentException(nameof(outletId)) : outletId;
        }

        /// <summary>
        /// Leaves OutletId as Guid.Empty, while Entity's constructor still generates the Id.
        /// </summary>
        protected OutletAggregateRoot()
        {
        }

        public Guid OutletId { get; protected set; }
    }
}
