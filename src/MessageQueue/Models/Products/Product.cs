/*
 * Message-queue contract for one product of a tenant. It is tied to its product group by
 * ProductGroupId and carries an optional image id plus system and deletion flags. Its setters and
 * parameterless constructor are private, so outside code can build it only through the JSON
 * constructor and cannot change it afterwards. GetDtoVersion reports 1.0.
 */
namespace Weltetor.Wildcat.Shared.MessageQueue.Models.Products;

using System;
using Weltetor.Wildcat.Shared.Dtos;
using Weltetor.Wildcat.Shared.Enums;
using Newtonsoft.Json;
using ProtoBuf;

[ProtoContract]
public class Product : IMessageQueueDto
{
    [JsonConstructor]
    public Product(
        Guid id,
        Guid tenantId,
        string name,
        ProductTypes productType,
        Guid productGroupId,
        string productNumber,
        Guid? image,
        bool isSystemProduct,
        bool isDeleted)
    {
        Id = id;
        TenantId = tenantId;
        Name = name;
        ProductType = productType;
        ProductGroupId = productGroupId;
        ProductNumber = productNumber;
        Image = image;
        IsSystemProduct = isSystemProduct;
        IsDeleted = isDeleted;
    }

    private Product()
    {
    }

    [ProtoMember(1)]
    public Guid Id { get; private set; }

    [ProtoMember(2)]
    public Guid TenantId { get; private set; }

    [ProtoMember(3)]
    public string Name { get; private set; }

    [ProtoMember(4)]
    public ProductTypes ProductType { get; private set; }

    [ProtoMember(5)]
    public Guid ProductGroupId { get; private set; }

    [ProtoMember(6)]
    public string ProductNumber { get; private set; }

    [ProtoMember(7)]
    public Guid? Image { get; private set; }

    [ProtoMember(8)]
    public bool IsSystemProduct { get; private set; }

    /// <summary>
    /// Deletion is a flag here, with no deletion time.
    /// </summary>
    [ProtoMember(9)]
    public bool IsDeleted { get; private set; }

    public Version GetDtoVersion()
    {
        return new Version(1, 0);
    }
}
