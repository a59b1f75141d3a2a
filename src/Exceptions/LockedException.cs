/*
 * Reports that an object, identified by its Guid and type name, is locked, with an optional
 * timeout. The reason becomes the message, or "Locked" when no reason is given. Constructors that
 * take a Type store its FullName, so ObjectType is always a string. Every public constructor sets
 * SkipCommit to true. Timeout is null when a constructor without a timeout is used or a null
 * timeout is passed.
 */
using System;
using Newtonsoft.Json;

namespace Weltetor.Wildcat.Shared.Exceptions;

public class LockedException : CustomException
{
    private readonly TimeSpan? _timeout;

    [JsonConstructor]
    public LockedException(Guid objectId, Type objectType, TimeSpan timeout, string reason)
        : base(reason)
    {
        ObjectId = objectId;
        ObjectType = objectType.FullName;
        _timeout = timeout;
        SkipCommit = true;
    }

    public LockedException(Guid objectId, Type objectType, TimeSpan timeout)
        : base("Locked")
    {
        ObjectId = objectId;
        ObjectType = objectType.FullName;
        _timeout = timeout;
        SkipCommit = true;
    }

    public LockedException(Guid objectId, string objectType, TimeSpan? timeout)
        : base("Locked")
    {
        ObjectId = objectId;
        ObjectType = objectType;
        _timeout = timeout;
        SkipCommit = true;
    }

    public LockedException(Guid objectId, Type objectType, string reason)
        : base(reason)
    {
        ObjectId = objectId;
        ObjectType = objectType.FullName;
        SkipCommit = true;
    }

    public LockedException(Guid objectId, Type objectType)
        : base("Locked")
    {
        ObjectId = objectId;
        ObjectType = objectType.FullName;
        SkipCommit = true;
    }

    private LockedException()
    {
    }

    public Guid ObjectId { get; }

    public string ObjectType { get; }

    public TimeSpan? Timeout => _timeout;
}
