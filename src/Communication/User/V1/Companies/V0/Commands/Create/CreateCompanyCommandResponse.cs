/*
 * Reply to company creation carrying the created CompanyModel under tag 1; unlike the other
 * replies, its setter is public.
 */
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.Communication.User.V1.Companies.V0.Commands.Create
{
    [ProtoContract]
    public class CreateCompanyCommandResponse
    {
        public CreateCompanyCommandResponse(CompanyModel company)
        {
            Company = company;
        }

        private CreateCompanyCommandResponse() { }

        [ProtoMember(1)]
        public CompanyModel Company { get; set; }
    }
}
