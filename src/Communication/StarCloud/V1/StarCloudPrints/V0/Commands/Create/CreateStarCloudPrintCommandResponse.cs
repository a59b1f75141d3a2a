/*
 * Empty reply to a print creation: it is a DataContract, not a ProtoContract, and has no members.
 */
using System.Runtime.Serialization;

namespace Weltetor.Wildcat.Shared.Communication.StarCloud.V1.StarCloudPrints.V0.Commands.Create
{
    [DataContract]
    public class CreateStarCloudPrintCommandResponse
    {
        public CreateStarCloudPrintCommandResponse()
        {
        }
    }
}
