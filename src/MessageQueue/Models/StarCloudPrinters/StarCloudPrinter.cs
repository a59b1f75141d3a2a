/*
 * Queue message describing a cloud printer by id, timestamps and MAC address. Json.NET uses the
 * marked constructor, protobuf uses the public empty one, and GetDtoVersion reports 1.0.
 */
using Weltetor.Wildcat.Shared.Dtos;
using Newtonsoft.Json;
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.MessageQueue.Models.StarCloudPrinters;

[ProtoContract]
public class StarCloudPrinter : IMessageQueueDto
{
  [JsonConstructor]
  public StarCloudPrinter(Guid id, DateTime created, DateTime modified, string macAddress)
  {
    Id = id;
    Created = created;
    Modified = modified;
    MacAddress = macAddress;
  }

  public StarCloudPrinter()
  {
  }

  [ProtoMember(1)]
  public Guid Id { get; set; }

  [ProtoMember(2)]
  public DateTime Created { get; set; }

  [ProtoMember(3)]
  public DateTime Modified { get; set; }
  
  /// <summary>
  /// Defaults to an empty string rather than null when no value is supplied.
  /// </summary>
  [ProtoMember(4)]
  public string MacAddress { get; set; } = "";

  public Version GetDtoVersion() => new(1, 0);
}
