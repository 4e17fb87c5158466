/*
 * Holds items queued with QueuePendingRemoval until ApplyPendingRemovals removes them together, so
 * a loop can mark items without changing the list mid-loop.
 */
using System.Collections.Generic;

namespace DalvaVo
{
    public class BatchRemovalCollection<T> : List<T>
    {
        private List<T> pendingRemovals;

        public BatchRemovalCollection() : base()
        {
            pendingRemovals = new List<T>();
        }

        public BatchRemovalCollection(int size)
        {
            pendingRemovals = new List<T>(size);
        }

        public void QueuePendingRemoval(T item)
        {
            pendingRemovals.Add(item);
        }

        public void ApplyPendingRemovals()
        {
            for (int i = 0; i < pendingRemovals.Count; i++)
            {
                // Each queued entry removes one first match; an item queued twice removes two
                // occurrences, and absent items are ignored.
                Remove(pendingRemovals[i]);
            }

            pendingRemovals.Clear();
        }
    }
}
