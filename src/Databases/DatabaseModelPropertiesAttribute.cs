using System;

namespace Weltetor.Wildcat.Shared.Databases;

/// <summary>
///     An attribute instructing DTOs and data models to perform certain database functions and calculations.
///     The properties are included in a single attribute class instead of multiple attribute classes because the
///     MongoDB BSON serializer validates that no more than two attributes are attached to a without this attribute declared
///     as allowing multiple attributes. Whenever possible, multiple instances of this attribute should be attached,
///     however one instance should have a <see cref="DatabaseType" /> matching "General" (if present). In such cases, the
///     "General"
///     attribute will act as a backup should none of the specific attributes match.
/// </summary>
[AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct, Inherited = false, AllowMultiple = true)]
public class DatabaseModelPropertiesAttribute : Attribute
{
    /// <summary>
    /// Defaults are version 1.0 and no time to live, so unset properties still return valid values.
    /// </summary>
    private Version _version;
    private TimeSpan _ttl;

    /// <summary>
    ///     Initializes a new instance of the <see cref="DatabaseModelPropertiesAttribute" /> class.
    /// </summary>
    /// <param name="database">The database type this attribute is valid for.</param>
    /// <exception cref="ApplicationException">Thrown if the database type is none or 0.</exception>
    public DatabaseModelPropertiesAttribute(DatabaseType database)
    {
        // DatabaseType.None is rejected, so every attribute is tied to a real database.
        if (database == DatabaseType.None)
        {
            throw new ApplicationException("Database type may not be NONE or 0.");
        }

        _version = new Version(1, 0);
        _ttl = TimeSpan.Zero;

        Type = database;
    }

    /// <summary>
    ///     Gets or sets the version of the model.
    /// </summary>
    public string Version
    {
        get => _version.ToString();
        // Parsed with Version, so text such as "2.1" works. Malformed text or null throws when the
        // attribute is read.
        set => _version = new Version(value);
    }

    /// <summary>
    ///     Gets or sets the name of the database collection the model is to be saved to. If not set, the database driver will
    ///     use its configured naming policies to determine the collection name.
    /// </summary>
    public string CollectionName { get; set; }

    /// <summary>
    ///     Gets or sets the master key.
    /// </summary>
    /// <remarks>
    ///     When sharding databases, the master key value is used to determine the database to place the data in. If not set,
    ///     database drivers will attempt to find another way to generate a key or simply refuse to proceed.
    /// </remarks>
    public string MasterKey { get; set; }

    /// <summary>
    ///     Gets or sets the time to live, in seconds. Useful for caching systems like Redis.
    /// </summary>
    public long TimeToLiveSeconds
    {
        get => (long)_ttl.TotalSeconds;
        // Negative values are clamped to 0. Whole seconds are returned, so 90 gives a TimeSpan of
        // 1.5 minutes and reads back as 90.
        set => _ttl = TimeSpan.FromSeconds(Math.Max(0, value));
    }

    /// <summary>
    ///     Gets the type of database the attribute is valid for.
    /// </summary>
    public DatabaseType Type { get; }

    /// <summary>
    ///     Gets the version of the model.
    /// </summary>
    /// <returns>
    ///     A <see cref="Version" /> object representing the version.
    /// </returns>
    public Version GetVersion()
    {
        return _version;
    }

    /// <summary>
    ///     Gets the time to live.
    /// </summary>
    /// <returns>
    ///     A <see cref="TimeSpan" /> object representing the time to live, or <see cref="TimeSpan.Zero" /> if indicating that
    ///     there is no time to live.
    /// </returns>
    public TimeSpan GetTimeToLive()
    {
        return _ttl;
    }
}
