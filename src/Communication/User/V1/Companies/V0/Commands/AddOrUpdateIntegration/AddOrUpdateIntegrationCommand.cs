/*
 * Protobuf-net command to add or update one integration on a company: company id, integration id,
 * type and external company id. Setters are private, so only the constructor or the serializer
 * fills them.
 */
using Weltetor.Wildcat.Shared.Enums;
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.Communication.User.V1.Companies.V0.Commands.AddOrUpdateIntegration
{
    [ProtoContract]
    public class AddOrUpdateIntegrationCommand
    {
        /// <summary>
        /// Nothing is validated; an empty Guid or a null external id is stored as given.
        /// </summary>
        public AddOrUpdateIntegrationCommand(Guid companyId, Guid integrationId, IntegrationTypes integrationType, string externalCompanyId)
        {
            CompanyId = companyId;
            IntegrationId = integrationId;
            IntegrationType = integrationType;
            ExternalCompanyId = externalCompanyId;
        }

        private AddOrUpdateIntegrationCommand() { }

        [ProtoMember(1)]
        public Guid CompanyId { get; private set; }

        [ProtoMember(2)]
        public Guid IntegrationId { get; private set; }

        [ProtoMember(3)]
        public IntegrationTypes IntegrationType { get; private set; }

        [ProtoMember(4)]
        public string ExternalCompanyId { get; private set; }
    }
}
