using System.Threading.Channels;

namespace Weltetor.Wildcat.Shared.MongoDb;

/// <summary>
/// What the syncer does when its bounded channel is full.
/// </summary>
public enum SyncerFullPolicy
{
	/// <summary>
	/// Do not close the channel until the item can be written. Notification callbacks (e.g. <see cref="BoundedChannelOptions.FullMode"/>,
	/// <see cref="BoundedChannelOptions.AllowSynchronousContinuations"/>, and <see cref="BoundedChannelOptions.SingleReader"/>)
	/// are not relevant when using this mode.
	/// </summary>
	Wait,
	/// <summary>
	/// Throw from <see cref="ChannelWriter{T}.TryWrite"/> indicating that the if the item couldn't be written.
	/// </summary>
	Throw,
	/// <summary>
	/// Ignore the incoming item (the item the writer is attempting to write).
	/// </summary>
	Drop,
}
