/*
 * Announces that a template item was added, carrying the item itself under tag 1. The
 * parameterless constructor lets an empty instance be built and then filled. The event reports
 * version 1.0, and GetSubVersions returns nothing for the nested item.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Weltetor.Wildcat.Shared.MessageQueue;
using Weltetor.Wildcat.Shared.MessageQueue.Models.Templates;
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.MessageQueue.Events.Templates
{
    [ProtoContract]
    public class TemplateItemAddedEvent : BaseEvent
    {
        public TemplateItemAddedEvent(TemplateItem templateItem)
        {
            TemplateItem = templateItem;
        }

        public TemplateItemAddedEvent()
        {
        }

        [ProtoMember(1)]
        public TemplateItem TemplateItem { get; set; }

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
