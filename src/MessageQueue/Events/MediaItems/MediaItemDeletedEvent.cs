/*
 * Wraps the removed media item in a deleted-event message, whose only sub-version is the item's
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
    public class MediaItemDeletedEvent : BaseEvent
    {
        [JsonConstructor]
        public MediaItemDeletedEvent(MediaItem mediaItem)
        {
            MediaItem = mediaItem;
        }
        
        /// <summary>
        /// Private; other code goes through the item constructor, and this one is left for
        /// serializers.
        /// </summary>
        private MediaItemDeletedEvent() { }

        [ProtoMember(1)]
        public MediaItem MediaItem { get; private set; }

        public override Version GetDtoVersion()
        {
            return new Version(1, 0);
        }

        protected override IEnumerable<Version> GetSubVersions()
        {
            // As an iterator this runs lazily, reading MediaItem only when the versions are
            // enumerated.
            yield return MediaItem.GetDtoVersion();
        }
    }
}
