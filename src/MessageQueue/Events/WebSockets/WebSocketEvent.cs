/*
 * Asks for a message to be pushed to WebSocket clients of one client type, with a method name, an
 * optional JSON string, target group IDs, scope IDs and a broadcast flag. It is at version 1.0
 * with no sub-versions.
 */
using Weltetor.Wildcat.Shared.MessageQueue;
using Weltetor.Wildcat.Shared.Enums;
using ProtoBuf;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Weltetor.Wildcat.Shared.MessageQueue.Events.WebSockets
{
    [ProtoContract]
    public class WebSocketEvent : BaseEvent
    {
        public WebSocketEvent(WebSocketClientTypes clientType, string method, string jsonData, List<Guid> groups, List<string> scopeIds, bool willSendToBroadcast = false)
        {
            ClientType = clientType;
            Method = method;
            JsonData = jsonData;
            Groups = groups;
            ScopeIds = scopeIds;
            // willSendToBroadcast is false when the caller omits it.
            WillSendToBroadcast = willSendToBroadcast;
        }

        public WebSocketEvent() { }

        [ProtoMember(1)]
        public WebSocketClientTypes ClientType { get; set; }
        [ProtoMember(2)]
        public string Method { get; set; }
        [ProtoMember(3)]
        public string? JsonData { get; set; }
        [ProtoMember(4)]
        public List<Guid> Groups { get; set; }
        /// <summary>
        /// Tag 5 comes before ScopeIds at tag 6 even though ScopeIds is the earlier constructor
        /// argument. Wire layout follows the tags, not the argument order.
        /// </summary>
        [ProtoMember(5)]
        public bool WillSendToBroadcast { get; set; }
        [ProtoMember(6)]
        public List<string> ScopeIds { get; set; }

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
