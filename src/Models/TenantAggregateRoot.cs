/*
 * Base for aggregates owned by a tenant. Both public constructors pass the tenant id through
 * SetTenantId, which rejects Guid.Empty, and Entity supplies or checks the Id.
 */
namespace Weltetor.Wildcat.Shared.Models
{
    public abstract class TenantAggregateRoot : Entity, ITenantAggregateRoot
    {
        public TenantAggregateRoot(Guid tenantId)
        {
            SetTenantId(tenantId);
        }

        public TenantAggregateRoot(Guid id, Guid tenantId)
            : base(id)
        {
           SetTenantId(tenantId);
        }

        /// <summary>
        /// Sets no TenantId, so it stays Guid.Empty.
        /// </summary>
        protected TenantAggregateRoot()
        {
        }

        public Guid TenantId { get; protected set; }

        private void SetTenantId(Guid tenantId)
        {
            if (tenantId == Guid.Empty)
            {
                throw new ArgumentException(nameof(tenantId));
            }
            TenantId = tenantId;
        }
    }
}
