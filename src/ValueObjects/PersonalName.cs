/*
 * Stores a trimmed first and last name and formats them for display. It keeps a name that was
 * never set (nulls) apart from one deliberately left blank (empty strings).
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.ValueObjects;

[ProtoContract]
public class PersonalName : ValueObject<PersonalName>
{
    [JsonConstructor]
    [System.Text.Json.Serialization.JsonConstructor]
    public PersonalName(string firstName, string lastName)
    {
        // Null inputs stay null rather than becoming empty, so Unknown and Anonymous keep
        // different equality components.
        this.FirstName = firstName?.Trim();
        this.LastName = lastName?.Trim();
    }

    private PersonalName()
    {
    }

    public static PersonalName Unknown => new();

    public static PersonalName Anonymous => new(string.Empty, string.Empty);

    [ProtoMember(1)]
    public string FirstName { get; private set; }

    [ProtoMember(2)]
    public string LastName { get; private set; }

    /// <summary>
    /// Example: ("Kim", null) returns "Kim"; two blank parts return an empty string; two present
    /// parts are joined with a single space.
    /// </summary>
    public override string ToString()
    {
        if (string.IsNullOrEmpty(this.FirstName) && string.IsNullOrEmpty(this.LastName))
        {
            return string.Empty;
        }

        if (string.IsNullOrEmpty(this.FirstName) || string.IsNullOrEmpty(this.LastName))
        {
            if (!string.IsNullOrEmpty(this.FirstName))
            {
                return this.FirstName;
            }
            else
            {
                return this.LastName;
            }
        }
        else
        {
            return $"{this.FirstName} {this.LastName}";
        }
    }

    public override PersonalName CopyOf()
    {
        // Copies an Unknown name through the private constructor and any other name through the
        // public one, preserving null versus empty in each field.
        if (this.FirstName == null && this.LastName == null)
        {
            return new PersonalName();
        }

        return new PersonalName(this.FirstName, this.LastName);
    }

    protected override IEnumerable<object> GetEqualityComponents()
    {
        yield return this.FirstName;
        yield return this.LastName;
    }
}
