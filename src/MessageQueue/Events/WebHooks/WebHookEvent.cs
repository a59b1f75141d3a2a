/*
 * Queues a webhook call for a tenant and an optional outlet, with the webhook type, a JSON
 * payload, request headers, an optional access token and optional conditional integrations. The
 * constructors chain from loosest to fullest: an arbitrary object becomes a JObject, that JObject
 * is copied, and empty headers are added before the full constructor stores everything. The API
 * version passed in is kept as a string, and GetDtoVersion returns it.
 */
using Weltetor.Wildcat.Shared.MessageQueue;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using ProtoBuf;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Weltetor.Wildcat.Shared.MessageQueue.Events.WebHooks
{
    [ProtoContract]
    public class WebHookEvent : BaseEvent
    {
        public WebHookEvent()
        {
        }

        /// <summary>
        /// JObject.FromObject serializes the object with Json.NET's default serializer before the
        /// next constructor runs.
        /// </summary>
        public WebHookEvent(Guid? outletId, Guid tenantId, Guid? accessToken, WebhookUrlTypes type, object jsonData, Version apiVersion)
            : this(outletId, tenantId, accessToken, type, JObject.FromObject(jsonData), apiVersion)
        {
        }

        /// <summary>
        /// new JObject(jsonData) copies the payload, so later edits to the caller's JObject don't
        /// reach the queued event. Headers default to an empty dictionary.
        /// </summary>
        public WebHookEvent(Guid? outletId, Guid tenantId, Guid? accessToken, WebhookUrlTypes type, JObject jsonData, Version apiVersion)
            : this(outletId, tenantId, accessToken, type, new JObject(jsonData), apiVersion, new Dictionary<string, string>())
        {
        }

        public WebHookEvent(Guid? outletId, Guid tenantId, Guid? accessToken, WebhookUrlTypes type, JObject jsonData, Version apiVersion, Dictionary<string, string> requestHeaders, List<Guid>? conditionalIntegrations = null)
        {
            OutletId = outletId;
            TenantId = tenantId;
            AccessToken = accessToken;
            Type = type;
            JsonData = jsonData;
            // Throws NullReferenceException when apiVersion is null. new Version(2, 0) is stored
            // as "2.0".
            ApiVersion = apiVersion.ToString();
            RequestHeaders = requestHeaders;
            ConditionalIntegrations = conditionalIntegrations;
        }

        [ProtoMember(1)]
        public Guid? OutletId { get; set; }
        [ProtoMember(2)]
        public Guid TenantId { get; set; }
        [ProtoMember(3)]
        public Guid? AccessToken { get; set; }
        [ProtoMember(4)]
        public WebhookUrlTypes Type { get; set; }
        [ProtoMember(5)]
        public JObject JsonData { get; set; }
        [ProtoMember(6)]
        public Dictionary<string, string> RequestHeaders { get; set; }
        [ProtoMember(7)]
        public List<Guid>? ConditionalIntegrations { get; set; } = null;
        private string ApiVersion { get; set; }

        public override Version GetDtoVersion()
        {
            // For a stored "2.0" this returns 2.0. When ApiVersion is null or unparsable, as after
            // the parameterless constructor, it returns 1.1.
            if (Version.TryParse(ApiVersion, out var version))
            {
                return version;
            }
            return new Version(1, 1);
        }

        protected override IEnumerable<Version> GetSubVersions()
        {
            return Enumerable.Empty<Version>();
        }
    }
}
