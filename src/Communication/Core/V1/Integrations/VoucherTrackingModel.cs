/*
 * Protobuf model holding a cost center and a project as plain strings. It has public setters and a
 * private constructor that protobuf-net uses when deserializing.
 */
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.Communication.Core.V1.Integrations
{
    [ProtoContract]
    public class VoucherTrackingModel
    {
        public VoucherTrackingModel(string costCenter, string project)
        {
            CostCenter = costCenter;
            Project = project;
        }
        private VoucherTrackingModel()
        {
        }

        [ProtoMember(1)]
        public string CostCenter { get; set; }

        [ProtoMember(2)]
        public string Project { get; set; }
    }

}
