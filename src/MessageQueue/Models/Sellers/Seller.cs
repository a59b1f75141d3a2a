/*
 * Queue message for a seller with two values. Json.NET builds it through the marked constructor,
 * matching parameter names to properties. Protobuf uses the private empty constructor, and the
 * private setters mean only the constructors and the serializer assign values.
 */
using Weltetor.Wildcat.Shared.Dtos;
using Newtonsoft.Json;
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.MessageQueue.Models.Sellers;

[ProtoContract]
public class Seller : IMessageQueueDto
{
  [JsonConstructor]
  public Seller(string name, Guid created)
  {
    Name = name;
    Created = created;
  }

  private Seller()
  {
  }

  [ProtoMember(1)]
  public string Name { get; private set; } = null!;

  [ProtoMember(2)]
  public Guid Created { get; private set; }

  public Version GetDtoVersion() => new(1, 0);
}
