/*
 * Event pairing old and new product data, built from JSON through the two-argument constructor or
 * from protobuf through tags 1 and 2; private setters keep outside code from changing either after
 * construction.
 */
using System;
using System.Collections.Generic;
using Weltetor.Wildcat.Shared.MessageQueue.Models.Products;
using Newtonsoft.Json;
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.MessageQueue.Events.Products;

[ProtoContract]
public class ProductPublishedEvent : BaseEvent
{
    private ProductPublishedEvent()
    {
    }

    [JsonConstructor]
    public ProductPublishedEvent(Product oldProductData, Product newProductData)
    {
        OldProductData = oldProductData;
        NewProductData = newProductData;
    }

    [ProtoMember(1)] public Product OldProductData { get; private set; }

    [ProtoMember(2)] public Product NewProductData { get; private set; }

    public override Version GetDtoVersion()
    {
        return new Version(1, 0);
    }

    protected override IEnumerable<Version> GetSubVersions()
    {
        // The sub-version comes from the old product data, not the new.
        yield return OldProductData.GetDtoVersion();
    }
}
