/*
 * Keeps a list of items that each point back to a single owner, and keeps those back-pointers in
 * step with membership. Adding through Add, Insert or the indexer setter first takes an item out
 * of its previous owner's ItemCollection, then calls the abstract SetItemOwner to point it at this
 * owner; removing sets its owner to null. The protected AddItem and RemoveItem events fire after
 * each change. Changing Owner re-points every held item, while search and reorder methods pass
 * straight to the inner List.
 */
namespace GLSharp
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Collections.ObjectModel;

    /// <summary>
    /// Subclasses supply SetItemOwner; the constraints let this class read item.Owner and reach
    /// that owner's ItemCollection.
    /// </summary>
    public abstract class OwnedItemCollection<TOwner, TItem>
        : IList<TItem>
        where TOwner : class, IItemCollectionOwner<TItem>
        where TItem : class, IOwnedItem<TOwner>
    {
        public TOwner Owner
        {
            get => owner; set
            {
                // A repeated value returns early; otherwise each held item is re-pointed in place,
                // without moving between collections.
                if (value == owner)
                    return;

                owner = value;
                foreach (TItem item in this)
                    SetItemOwner(item, owner);
            }
        }

        List<TItem> list = new List<TItem>();
        TOwner owner = null;

        public OwnedItemCollection(TOwner owner)
        {
            this.owner = owner;
        }

        /// <summary>
        /// Returns false when the item already belongs to this owner, so callers skip it instead of
        /// adding a duplicate. Throws on null, and on an item that is the owner itself.
        /// </summary>
        bool CheckItemOwnerToAdd(TItem item)
        {
            if (item == null)
                throw new ArgumentNullException("item");

            if ((object)item == (object)owner)
                throw new ArgumentException("item and item's owner is same. item can't be owned by itself.", "item");

            // When the item's owner and this owner are both null, this also returns false and
            // nothing is added.
            if (item.Owner == owner)
                return false;

            return true;
        }

        void SetItemOwnerToAdd(TItem item)
        {
            if (item.Owner != null)
            {
                // The previous collection's Remove clears the item's owner and fires its
                // RemoveItem event before this owner is assigned.
                item.Owner.ItemCollection.Remove(item);
            }
            SetItemOwner(item, owner);
        }

        public class OwndItemCollectionEventArgs
            : EventArgs
        {
            TItem target; int index;

            public OwndItemCollectionEventArgs(TItem item, int index)
            {
                target = item;
                this.index = index;
            }

            public TItem Target { get { return target; } }
            public int Index { get { return index; } }
        }

        public delegate void OwndItemCollectionEventHandler(object sender, OwndItemCollectionEventArgs e);
        protected event OwndItemCollectionEventHandler AddItem;

        protected virtual void OnAddItem(TItem item, int index)
        {
            if (AddItem == null) return;
            AddItem(this, new OwndItemCollectionEventArgs(item, index));
        }

        public int IndexOf(TItem item)
        {
            return list.IndexOf(item);
        }

        public void Insert(int index, TItem item)
        {
            if (!CheckItemOwnerToAdd(item))
                return;

            SetItemOwnerToAdd(item);
            list.Insert(index, item);

            // The event receives the position the item was inserted at.
            OnAddItem(item, index);
        }

        void SetItemOwnerToRemove(TItem item)
        {
            SetItemOwner(item, null);
        }

        protected event OwndItemCollectionEventHandler RemoveItem;

        protected virtual void OnRemoveItem(TItem item)
        {
            if (RemoveItem == null) return;
            // Removal events always carry index -1, because the item's old position is not passed
            // in.
            RemoveItem(this, new OwndItemCollectionEventArgs(item, -1));
        }

        public void RemoveAt(int index)
        {
            // The item is read first so its owner can be cleared once it leaves the list; a bad
            // index throws before anything changes.
            TItem item = list[index];
            list.RemoveAt(index);

            SetItemOwnerToRemove(item);
            OnRemoveItem(item);
        }

        public TItem this[int index]
        {
            get => list[index]; set
            {
                TItem item = list[index];

                // Setting the slot to the item it already holds does nothing.
                if (value == item)
                    return;

                // If the value already belongs to this owner, for example because it sits
                // elsewhere in this list, the set is skipped and the old item stays.
                if (!CheckItemOwnerToAdd(value))
                    return;

                // The old item is detached before the new one is attached. Both events fire only
                // after the slot holds the new value: removal first, then addition at the same
                // index.
                SetItemOwnerToRemove(item);
                SetItemOwnerToAdd(value);

                list[index] = value;

                OnRemoveItem(item);
                OnAddItem(value, index);
            }
        }

        public void Add(TItem item)
        {
            if (!CheckItemOwnerToAdd(item))
                return;

            SetItemOwnerToAdd(item);
            list.Add(item);

            // Count - 1 is the appended item's position; with three items already present, the
            // event gets index 3.
            OnAddItem(item, list.Count - 1);
        }

        protected abstract void SetItemOwner(TItem item, TOwner owner);

        public void Clear()
        {
            // Each item is detached and announced while the list still holds all of them. A
            // handler that changes this list during the loop makes List enumeration throw.
            foreach (TItem item in list)
            {
                SetItemOwnerToRemove(item);
                OnRemoveItem(item);
            }
            list.Clear();
        }

        public bool Contains(TItem item)
        {
            return list.Contains(item);
        }

        public void CopyTo(TItem[] array, int arrayIndex)
        {
            list.CopyTo(array, arrayIndex);
        }

        public int Count
        {
            get => list.Count;
        }

        public bool IsReadOnly
        {
            get => false;
        }

        public bool Remove(TItem item)
        {
            // Only an item that was actually found is detached; an absent item returns false and
            // fires no event.
            bool ret = list.Remove(item);
            if (!ret) return ret;

            SetItemOwnerToRemove(item);
            OnRemoveItem(item);

            return ret;
        }

        public IEnumerator<TItem> GetEnumerator()
        {
            return list.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return list.GetEnumerator();
        }

        public ReadOnlyCollection<TItem> AsReadOnly()
        {
            return list.AsReadOnly();
        }

        /// <summary>
        /// BinarySearch gives meaningful results only on a list already sorted by the same
        /// comparison.
        /// </summary>
        public int BinarySearch(TItem item)
        {
            return list.BinarySearch(item);
        }

        public int BinarySearch(TItem item, IComparer<TItem> comparer)
        {
            return list.BinarySearch(item, comparer);
        }

        public int Capacity { get => list.Capacity; set => list.Capacity = value; }

        public List<TOutput> ConvertAll<TOutput>(Converter<TItem, TOutput> converter)
        {
            return list.ConvertAll(converter);
        }

        public TItem Find(Predicate<TItem> match)
        {
            return list.Find(match);
        }

        public List<TItem> FindAll(Predicate<TItem> match)
        {
            return list.FindAll(match);
        }

        public int FindIndex(Predicate<TItem> match)
        {
            return list.FindIndex(match);
        }

        public int FindIndex(int startIndex, Predicate<TItem> match)
        {
            return list.FindIndex(startIndex, match);
        }

        public int FindIndex(int startIndex, int count, Predicate<TItem> match)
        {
            return list.FindIndex(startIndex, count, match);
        }

        public void ForEach(Action<TItem> action)
        {
            list.ForEach(action);
        }

        public List<TItem> GetRange(int index, int count)
        {
            return list.GetRange(index, count);
        }

        /// <summary>
        /// Reversing and sorting only move items, so no events fire and no owners change.
        /// </summary>
        public void Reverse()
        {
            list.Reverse();
        }

        public void Reverse(int index, int count)
        {
            list.Reverse(index, count);
        }

        public void Sort()
        {
            list.Sort();
        }

        public void Sort(Comparison<TItem> comparison)
        {
            list.Sort(comparison);
        }

        public void Sort(IComparer<TItem> comparer)
        {
            list.Sort(comparer);
        }

        public void Sort(int index, int count, IComparer<TItem> comparer)
        {
            list.Sort(index, count, comparer);
        }
    }
}
