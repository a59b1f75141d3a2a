/*
 * Queue message for a named template tied to a service. It holds a list of TemplateItem entries,
 * each with its own id, timestamps, outlet and text. Both types are protobuf contracts, with the
 * items nested under tag 6, and GetDtoVersion on Template reports 1.1.
 */
using Weltetor.Wildcat.Shared.Dtos;
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.MessageQueue.Models.Templates;

[ProtoContract]
public class Template : IMessageQueueDto
{
  public Template(Guid id, DateTime created, DateTime modified, string name, string service, List<TemplateItem> items)
  {
    Id = id;
    Created = created;
    Modified = modified;
    Name = name;
    Service = service;
    Items = items;
  }

  public Template()
  {
  }

  [ProtoMember(1)]
  public Guid Id { get; set; }

  [ProtoMember(2)]
  public DateTime Created { get; set; }

  [ProtoMember(3)]
  public DateTime Modified { get; set; }

  [ProtoMember(4)]
  public string Name { get; set; } = "";

  [ProtoMember(5)]
  public string Service { get; set; } = "";

  /// <summary>
  /// An empty list by default, so a template sent with no items arrives with an empty list rather
  /// than null.
  /// </summary>
  [ProtoMember(6)]
  public List<TemplateItem> Items { get; set; } = new();

  public Version GetDtoVersion() => new(1, 1);
}

[ProtoContract]
public class TemplateItem
{
  public TemplateItem(Guid id, DateTime created, DateTime modified, Guid outletId, string text)
  {
    Id = id;
    Created = created;
    Modified = modified;
    OutletId = outletId;
    Text = text;
  }

  public TemplateItem()
  {
  }

  [ProtoMember(1)]
  public Guid Id { get; set; }

  [ProtoMember(2)]
  public DateTime Created { get; set; }

  [ProtoMember(3)]
  public DateTime Modified { get; set; }

  [ProtoMember(4)]
  public Guid OutletId { get; set; }

  [ProtoMember(5)]
  public string Text { get; set; } = "";
}
