/*
 * Pairs a started root activity with the Activity.Current it replaced, so disposing the scope
 * restores that ambient activity. Equality compares both references.
 */
using System;
using System.Diagnostics;

namespace Weltetor.Wildcat.Shared.Telemetry;

/// <summary>
/// Disposable scope for a project-owned root activity: dispose stops the activity and restores
/// the previous <see cref="Activity.Current"/>.
/// </summary>
public readonly struct RootActivityScope : IDisposable, IEquatable<RootActivityScope>
{
    private readonly Activity _activity;
    private readonly Activity _previous;

    internal RootActivityScope(Activity activity, Activity previous)
    {
        _activity = activity;
        _previous = previous;
    }

    public Activity Activity => _activity;

    public static bool operator ==(RootActivityScope left, RootActivityScope right)
    {
        return left.Equals(right);
    }

    public static bool operator !=(RootActivityScope left, RootActivityScope right)
    {
        return !left.Equals(right);
    }

    /// <summary>
    /// A default scope holds no activity, so disposing it does nothing and leaves Activity.Current
    /// untouched.
    /// </summary>
    public void Dispose()
    {
        if (_activity == null)
        {
            return;
        }

        // The activity is stopped first and Activity.Current is set afterwards, so the activity
        // saved when the scope was created is what stays current.
        _activity.Dispose();
        Activity.Current = _previous;
    }

    public bool Equals(RootActivityScope other)
    {
        return ReferenceEquals(_activity, other._activity)
               && ReferenceEquals(_previous, other._previous);
    }

    public override bool Equals(object obj)
    {
        return obj is RootActivityScope other && Equals(other);
    }

    public override int GetHashCode()
    {
        return HashCode.Combine(_activity, _previous);
    }
}
