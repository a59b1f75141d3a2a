/*
 * Reply to an add-or-update integration request. It wraps the resulting CompanyIntegrationModel
 * under tag 1, with a private constructor for deserialization.
 */
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.Communication.User.V1.Companies.V0.Commands.AddOrUpdateIntegration
{
    [ProtoContract]
    public class AddOrUpdateIntegrationCommandResponse
    {
        public AddOrUpdateIntegrationCommandResponse(CompanyIntegrationModel companyIntegration)
        {
            CompanyIntegration = companyIntegration;
        }

        private AddOrUpdateIntegrationCommandResponse() { }

        [ProtoMember(1)]
        public CompanyIntegrationModel CompanyIntegration { get; private set; }
    }
}
