/*
 * One print job: a type string, cash-box and buzzer flags, and an ordered list of output elements
 * whose subtypes survive serialization.
 */
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.Communication.StarCloud.V1.StarCloudPrints.V0
{
    [Serializable]
    [ProtoContract]
    public class PrintModel
    {
        [ProtoMember(1)]
        public string Type { get; set; }

        [ProtoMember(2)]
        public bool OpenCashBox { get; set; }

        [ProtoMember(3)]
        public bool MakeBuzzerSound { get; set; }

        /// <summary>
        /// Order matters: elements are kept in list order, and each subtype is restored through
        /// OutputBaseModel's ProtoInclude tags.
        /// </summary>
        [ProtoMember(4)]
        public List<OutputBaseModel> Output { get; set; }
    }
}
