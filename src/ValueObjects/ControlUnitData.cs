/*
 * Holds a control unit's legal identity plus its registration details, all as nullable strings
 * with protobuf tags 1 to 12. Unlike the other value objects it can change after construction:
 * SetRegistrationData rewrites the ten registration fields, and ChangeLegalName rewrites LegalName
 * on the same instance. CopyOf builds an independent instance through the private constructor and
 * an object initializer, which works because the setters are private to this class.
 */
using ProtoBuf;
using Newtonsoft.Json;

namespace Weltetor.Wildcat.Shared.ValueObjects;

[ProtoContract]
public class ControlUnitData : ValueObject<ControlUnitData?>
{
    /// <summary>
    /// Runs the two-argument constructor first for LegalName and LegalId, then assigns the
    /// remaining ten. activationId comes before controlUnitSerial here, while their protobuf tags
    /// are 6 and 5.
    /// </summary>
    [JsonConstructor]
    [System.Text.Json.Serialization.JsonConstructor]
    public ControlUnitData(string? legalName, string? legalId, string? apiKey, string? productionNumber,
        string? activationId, string? controlUnitSerial, string? address, string? zip, string? city, string? phone,
        string? registeredBusinessNumber, string? registeredBusinessName) : this(legalName, legalId)
    {
        ApiKey = apiKey;
        ProductionNumber = productionNumber;
        ActivationId = activationId;
        ControlUnitSerial = controlUnitSerial;
        Address = address;
        Zip = zip;
        City = city;
        Phone = phone;
        RegisteredBusinessNumber = registeredBusinessNumber;
        RegisteredBusinessName = registeredBusinessName;
    }
    /// <summary>
    /// Leaves every registration field null.
    /// </summary>
    public ControlUnitData(string? legalName, string? legalId)
    {
        LegalName = legalName;
        LegalId = legalId;
    }
    private ControlUnitData()
    {
    }
    [ProtoMember(tag: 1)]
    public string? LegalName { get; private set; }
    [ProtoMember(tag: 2)]
    public string? LegalId { get; private set; }
    [ProtoMember(tag: 3)]
    public string? ApiKey { get; private set; }
    [ProtoMember(tag: 4)]
    public string? ProductionNumber { get; private set; }
    [ProtoMember(tag: 5)]
    public string? ControlUnitSerial { get; private set; }
    [ProtoMember(tag: 6)]
    public string? ActivationId { get; private set; }
    [ProtoMember(tag: 7)]
    public string? Address { get; private set; }
    [ProtoMember(tag: 8)]
    public string? Zip { get; private set; }
    [ProtoMember(tag: 9)]
    public string? City { get; private set; }
    [ProtoMember(tag: 10)]
    public string? Phone { get; private set; }
    [ProtoMember(tag: 11)]
    public string? RegisteredBusinessNumber { get; private set; }
    [ProtoMember(tag: 12)]
    public string? RegisteredBusinessName { get; private set; }

    /// <summary>
    /// Copies all twelve properties, so a later SetRegistrationData or ChangeLegalName on either
    /// instance does not affect the other.
    /// </summary>
    public override ControlUnitData CopyOf() => new()
    {
        LegalName = LegalName,
        LegalId = LegalId,
        ApiKey = ApiKey,
        ProductionNumber = ProductionNumber,
        ActivationId = ActivationId,
        ControlUnitSerial = ControlUnitSerial,
        Address = Address,
        Zip = Zip,
        City = City,
        Phone = Phone,
        RegisteredBusinessNumber = RegisteredBusinessNumber,
        RegisteredBusinessName = RegisteredBusinessName,
    };

    /// <summary>
    /// Overwrites all ten registration fields, passing nulls through, and returns this same
    /// instance rather than a copy. LegalName and LegalId stay as they were.
    /// </summary>
    public ControlUnitData SetRegistrationData(string? apiKey, string? productionNumber, string? activationId,
        string? controlUnitSerial, string? address, string? zip, string? city, string? phone,
        string? registeredBusinessNumber, string? registeredBusinessName)
    {
        ApiKey = apiKey;
        ProductionNumber = productionNumber;
        ActivationId = activationId;
        ControlUnitSerial = controlUnitSerial;
        Address = address;
        Zip = zip;
        City = city;
        Phone = phone;
        RegisteredBusinessNumber = registeredBusinessNumber;
        RegisteredBusinessName = registeredBusinessName;
        return this;
    }
    /// <summary>
    /// Mutates in place, which also changes what GetEqualityComponents yields for this instance.
    /// </summary>
    public void ChangeLegalName(string? legalName)
    {
        LegalName = legalName;
    }
    protected override IEnumerable<object?> GetEqualityComponents()
    {
        yield return LegalName;
        yield return LegalId;
        yield return ApiKey;
        yield return ProductionNumber;
        yield return ActivationId;
        yield return ControlUnitSerial;
        yield return Address;
        yield return Zip;
        yield return City;
        yield return Phone;
        yield return RegisteredBusinessNumber;
        yield return RegisteredBusinessName;
    }
}
