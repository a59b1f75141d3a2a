/*
 * Reports changes to one menu tree as three lists of items: added, deleted and updated. Its
 * sub-versions come from every item in those lists. The item constructor never leaves a list null,
 * but the parameterless one does, so the version method guards each list again.
 */
using System;
using System.Collections.Generic;
using Weltetor.Wildcat.Shared.MessageQueue.Models.MenuTrees;
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.MessageQueue.Events.MenuTrees
{
    [ProtoContract]
    public class MenuTreeUpdatedEvent : BaseEvent
    {
        public MenuTreeUpdatedEvent(Guid menuTreeId, List<MenuTreeItem> addedItems, List<MenuTreeItem> deletedItems, List<MenuTreeItem> updatedItems)
        {
            MenuTreeId = menuTreeId;
            // A null argument becomes an empty list with capacity 0, so code reading a constructed
            // event can iterate without null checks.
            AddedItems = addedItems ?? new List<MenuTreeItem>(0);
            DeletedItems = deletedItems ?? new List<MenuTreeItem>(0);
            UpdatedItems = updatedItems ?? new List<MenuTreeItem>(0);
        }

        public MenuTreeUpdatedEvent() { }

        /// <summary>
        /// Tags 1 to 4 identify these fields in serialized messages; renumbering them would stop
        /// existing messages from mapping onto these properties.
        /// </summary>
        [ProtoMember(1)] public Guid MenuTreeId { get; set; }

        [ProtoMember(2)] public List<MenuTreeItem> AddedItems { get; set; }
        
        [ProtoMember(3)] public List<MenuTreeItem> DeletedItems { get; set; }
        
        [ProtoMember(4)] public List<MenuTreeItem> UpdatedItems { get; set; }

        public override Version GetDtoVersion()
        {
            return new Version(1, 0);
        }

        protected override IEnumerable<Version> GetSubVersions()
        {
            // Versions come out in the order added, deleted, updated, with one entry for each
            // item, so null or empty lists add nothing.
            foreach (var item in AddedItems ?? new List<MenuTreeItem>(0))
            {
                // Example: two added items, none deleted and one updated give three versions, with
                // the two added items' versions first.
                yield return item.GetDtoVersion();
            }
            
            foreach (var item in DeletedItems ?? new List<MenuTreeItem>(0))
            {
                yield return item.GetDtoVersion();
            }
            
            foreach (var item in UpdatedItems ?? new List<MenuTreeItem>(0))
            {
                yield return item.GetDtoVersion();
            }
        }
    }
}
