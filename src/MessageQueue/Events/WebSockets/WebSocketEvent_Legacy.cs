/*
 * Older form of the WebSocket message, addressed by hub name instead of client type and scopes,
 * and marked Obsolete so that the compiler warns wherever it is used. It carries a method name, an
 * optional JSON string and group IDs, and it is at version 1.0 with no sub-versions.
 */
using Weltetor.Wildcat.Shared.MessageQueue;
using ProtoBuf;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Weltetor.Wildcat.Shared.MessageQueue.Events.WebSockets
{
    [Obsolete]
    [ProtoContract]
    public class WebSocketEvent_Legacy : BaseEvent
    {
        /// <summary>
        /// params lets callers list group IDs inline. With none given, the array is empty and
        /// becomes an empty list, while an explicit null array makes ToList throw
        /// ArgumentNullException.
        /// </summary>
        public WebSocketEvent_Legacy(string hub, string method, string jsonData, params Guid[] groups)
        : this(hub, method, jsonData, groups.ToList())
        {
        }

        public WebSocketEvent_Legacy(string hub, string method, string jsonData, List<Guid> groups)
        {
            Hub = hub;
            Method = method;
            JsonData = jsonData;
            Groups = groups;
        }

        public WebSocketEvent_Legacy() { }

        [ProtoMember(1)]
        public string Hub { get; set; }
        [ProtoMember(2)]
        public string Method { get; set; }
        [ProtoMember(3)]
        public string? JsonData { get; set; }
        [ProtoMember(4)]
        public List<Guid> Groups { get; set; }

        public override Version GetDtoVersion()
        {
            return new Version(1, 0);
        }

        protected override IEnumerable<Version> GetSubVersions()
        {
            return Enumerable.Empty<Version>();
        }
    }
}
