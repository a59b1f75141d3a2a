/*
 * Pairs a Guid identifier with a display name. Neither constructor validates, so callers use
 * IsValid to check the pair.
 */
using System;
using System.Collections.Generic;
using ProtoBuf;
using Weltetor.Wildcat.Shared.Dtos;
using Weltetor.Wildcat.Shared.Extensions;

namespace Weltetor.Wildcat.Shared.ValueObjects;

[ProtoContract]
public class IdName : ValueObject<IdName>
{
    [Newtonsoft.Json.JsonConstructor]
    [System.Text.Json.Serialization.JsonConstructor]
    public IdName(Guid id, string name)
    {
        Id = id;
        Name = name;
    }

    /// <summary>
    /// Leaves Id as Guid.Empty and Name null, which IsValid reports as invalid.
    /// </summary>
    public IdName()
    {
        
    }

    [ProtoMember(1)]
    public Guid Id { get; private set; }

    [ProtoMember(2)]
    public string Name { get; private set; }
    
    public bool IsValid()
    {
        // An empty Guid fails first, and after that a name flagged by the IsNullEmptyOrWhiteSpace
        // extension also fails.
        if (Id == Guid.Empty)
        {
            return false;
        }
        
        if (Name.IsNullEmptyOrWhiteSpace())
        {
            return false;
        }

        return true;
    }

    public override IdName CopyOf()
    {
        return new IdName(Id, Name);
    }

    protected override IEnumerable<object> GetEqualityComponents()
    {
        yield return Id;
        yield return Name;
    }
}
