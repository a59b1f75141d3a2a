/*
 * Object that decides, per change type, whether it should be synced, and builds the archive model
 * representing it.
 */
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.Json.Serialization;
using Weltetor.Wildcat.Shared.Events.DatabaseEvents;
using Weltetor.Wildcat.Shared.Models;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Weltetor.Wildcat.Shared.MongoDb.Abstractions;

public interface IArchivable
{
	bool GetShouldBeSynced(ChangeType changeType);
	
	IArchiveModel CreateArchiveModel();
}
