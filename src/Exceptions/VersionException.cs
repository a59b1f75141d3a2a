/*
 * Reports a version mismatch by storing the expected and received versions next to the message;
 * both are kept exactly as given, null included.
 */
using System;
using Newtonsoft.Json;

namespace Weltetor.Wildcat.Shared.Exceptions;

public class VersionException : CustomException
{
    [JsonConstructor]
    public VersionException(Version expectedVersion, Version receivedVersion, string message) : base(message)
    {
        ExpectedVersion = expectedVersion;
        ReceivedVersion = receivedVersion;
    }

    public Version ExpectedVersion { get; }
    public Version ReceivedVersion { get; }
}
