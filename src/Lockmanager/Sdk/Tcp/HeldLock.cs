/*
 * Wraps lock data returned by the server in a read-only view and records when the client took the
 * lock. Timestamp and Recheck both start at the local construction time and are left out of JSON.
 */
using System;

namespace Weltetor.Wildcat.Shared.Lockmanager.Sdk.Tcp
{
    /// <summary>
    /// Represents a lock that is held on the server.
    /// </summary>
    public class HeldLock
    {

        private readonly SendModelsLock _lock;

        public HeldLock(SendModelsLock sendModelsLock)
        {
            _lock = sendModelsLock;
            Timestamp = DateTime.Now;
            Recheck = Timestamp;
        }

        public Guid Id => _lock.Id.Value;
        public Guid? SessionId => _lock.SessionId;
        public string Group => _lock.Group;
        public string Name => _lock.Name;
        public string Reason => _lock.Reason;
        public string Caller => _lock.Caller;

        [Newtonsoft.Json.JsonIgnore]
        internal DateTime Timestamp { get; set; }
        [Newtonsoft.Json.JsonIgnore]
        internal DateTime Recheck { get; set; }

        /// <summary>
        /// Falls back to the Id when Name is null or empty. For example, group "jobs" with no name
        /// gives "jobs:" followed by the Guid.
        /// </summary>
        public override string ToString() => Group + ':' + (string.IsNullOrEmpty(Name) ? Id.ToString() : Name);

        internal SendModelsLock GetLockData() => _lock;

    }

}
