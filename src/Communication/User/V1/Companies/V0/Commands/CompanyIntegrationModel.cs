/*
 * Protobuf-net model of one company integration, with an id, a type and an external id. The same
 * type is sent with a create-company request and returned from an add-or-update.
 */
using Weltetor.Wildcat.Shared.Enums;
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.Communication.User.V1.Companies.V0.Commands
{
    [ProtoContract]
    public class CompanyIntegrationModel
    {
        public CompanyIntegrationModel(Guid integrationId, string externalId, IntegrationTypes integrationType)
        {
            IntegrationId = integrationId;
            // The parameter is typed non-nullable, but the property allows null, which a
            // deserialized message can produce.
            ExternalId = externalId;
            IntegrationType = integrationType;
        }

        private CompanyIntegrationModel() { }

        [ProtoMember(1)]
        public Guid IntegrationId { get; private set; }

        [ProtoMember(2)]
        public string? ExternalId { get; private set; }

        [ProtoMember(3)]
        public IntegrationTypes IntegrationType { get; private set; }
    }
}
