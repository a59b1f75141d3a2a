/*
 * Holds two ids, OriginalParentId and ParentId, both fixed at construction. GetMetadataType
 * returns "Split", and equality is by reference.
 */
using System;

namespace Weltetor.Wildcat.Shared.Models.Sales.Metadata.Split;

public class SplitMetadata : IMetadata
{
    [Newtonsoft.Json.JsonConstructor]
    public SplitMetadata(Guid originalParentId, Guid parentId)
    {
        OriginalParentId = originalParentId;
        ParentId = parentId;
    }

    public Guid OriginalParentId { get; }
    public Guid ParentId { get; }

    public string GetMetadataType()
    {
        return "Split";
    }
}
