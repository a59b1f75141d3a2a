/*
 * Carries a sale source record over the message queue as a protobuf contract. The full constructor
 * copies each value into a settable property, and the empty constructor lets the serializer build
 * an instance and fill fields by tag number. GetDtoVersion reports a fixed 1.0.
 */
using Weltetor.Wildcat.Shared.Dtos;
using Weltetor.Wildcat.Shared.Enums;
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.MessageQueue.Models.SaleSources;

[ProtoContract]
public class SaleSource : IMessageQueueDto
{
  public SaleSource(Guid id, DateTime created, DateTime modified, Guid? tenantId, string name, DateTime? deleted, SaleSourceTypes type, Guid? apiTokenId)
  {
    Id = id;
    Created = created;
    Modified = modified;
    TenantId = tenantId;
    Name = name;
    Deleted = deleted;
    Type = type;
    ApiTokenId = apiTokenId;
  }

  public SaleSource()
  {
  }

  [ProtoMember(1)]
  public Guid Id { get; set; }

  [ProtoMember(2)]
  public DateTime Created { get; set; }

  [ProtoMember(3)]
  public DateTime Modified { get; set; }

  [ProtoMember(4)]
  public Guid? TenantId { get; set; }

  /// <summary>
  /// Starts as an empty string, so an instance made by the empty constructor holds no null here
  /// unless a caller assigns one.
  /// </summary>
  [ProtoMember(5)]
  public string Name { get; set; } = "";

  [ProtoMember(6)]
  public DateTime? Deleted { get; set; }

  [ProtoMember(7)]
  public SaleSourceTypes Type { get; set; }

  [ProtoMember(8)]
  public Guid? ApiTokenId { get; set; }

  public Version GetDtoVersion() => new(1, 0);
}
