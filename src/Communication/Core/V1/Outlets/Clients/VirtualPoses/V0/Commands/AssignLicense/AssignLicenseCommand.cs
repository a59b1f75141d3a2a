/*
 * Request message asking that a license be assigned to a virtual POS, both given by id; the
 * private constructor is there for the serializer.
 */
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.Communication.Core.V1.Outlets.Clients.VirtualPoses.V0.Commands.AssignLicense;

[ProtoContract]
public class AssignLicenseCommand
{
    public AssignLicenseCommand(Guid licenseId, Guid virtualPosId)
    {
        LicenseId = licenseId;
        VirtualPosId = virtualPosId;
    }
    
    private AssignLicenseCommand() { }
    
    [ProtoMember(1)]
    public Guid LicenseId { get; set; }
    [ProtoMember(2)]
    public Guid VirtualPosId { get; set; }
}
