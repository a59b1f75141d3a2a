/*
 * Paging metadata sent with a page of results: a count and an offset, as protobuf fields 1 and 2.
 */
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.Communication
{
    [ProtoContract]
    public class PagedResponseMetadataModel
    {
        public PagedResponseMetadataModel()
        {
        }

        [ProtoMember(1)]
        public int Count { get; set; }

        [ProtoMember(2)]
        public int Offset { get; set; }
    }
}
