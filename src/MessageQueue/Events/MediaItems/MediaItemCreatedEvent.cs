/*
 * Wraps a single media item in a created-event message; its only sub-version is that item's
 * version.
 */
using System;
using System.Collections.Generic;
using Weltetor.Wildcat.Shared.MessageQueue.Models.MediaItems;
using Newtonsoft.Json;
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.MessageQueue.Events.MediaItems
{
    [ProtoContract]
    public class MediaItemCreatedEvent : BaseEvent
    {
        [JsonConstructor]
        public MediaItemCreatedEvent(MediaItem mediaItem)
        {
            MediaItem = mediaItem;
        }
        
        /// <summary>
        /// Private, so other code must pass an item; the constructor is kept for serializers that
        /// create the instance by reflection.
        /// </summary>
        private MediaItemCreatedEvent() { }

        [ProtoMember(1)]
        public MediaItem MediaItem { get; private set; }

        public override Version GetDtoVersion()
        {
            return new Version(1, 0);
        }

        protected override IEnumerable<Version> GetSubVersions()
        {
            // MediaItem is read when the sequence is enumerated, not when the event is built, so
            // it must be set by then.
            yield return MediaItem.GetDtoVersion();
        }
    }
}
