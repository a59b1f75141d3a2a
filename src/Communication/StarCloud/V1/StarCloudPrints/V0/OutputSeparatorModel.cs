/*
 * Output element with no fields of its own, registered under base tag 102.
 */
using Weltetor.Wildcat.Shared.ValueObjects.Printing;
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.Communication.StarCloud.V1.StarCloudPrints.V0
{
    [Serializable]
    [ProtoContract]
    public class OutputSeparatorModel : OutputBaseModel
    {

    }
}
