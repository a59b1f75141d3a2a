/*
 * Generic protobuf envelope that pairs a page of items with its paging metadata; either one may be
 * null.
 */
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.Communication
{
    [ProtoContract]
    public class PagedResponseModel<T>
    {
        [ProtoMember(1)]
        public List<T>? Items { get; set; }

        [ProtoMember(2)]
        public PagedResponseMetadataModel? Meta { get; set; }
    }
}
