namespace _3DTools
{
    #region Namespaces.

    using System;
    using System.Collections.Generic;
    using System.Windows.Media.Media3D;

    #endregion Namespaces.

    /// <summary>
    ///  This class provides stack capabilities for Matrix3D types.  It also provides helper methods like
    ///  Append and Prepend.
    /// </summary>
    public class Matrix3DStack : System.Collections.Generic.IEnumerable<Matrix3D>, System.Collections.ICollection
    {
        /// <summary>
        /// The top of the stack is the last list element, so push and pop work at the end of the
        /// list.
        /// </summary>
        private readonly List<Matrix3D> _storage = new List<Matrix3D>();

        #region Stack specific methods.

        /// <summary>
        ///  Peek at the top item.
        /// </summary>
        public Matrix3D Peek()
        {
            // On an empty stack the index is -1 and the List indexer throws
            // ArgumentOutOfRangeException.
            return _storage[_storage.Count - 1];
        }

        /// <summary>
        ///  Push a new item onto the top of the stack.
        /// </summary>
        public void Push(Matrix3D item)
        {
            _storage.Add(item);
        }

        /// <summary>
        /// Push a new item onto the stack, which is Appended to the item on top of the stack.
        /// If the stack was empty before the item is pushed, this routine acts identically to Push.
        /// </summary>
        public void Append(Matrix3D item)
        {
            if (this.Count > 0)
            {
                // Matrix3D is a struct, so Peek returns a copy. Appending to it leaves the entry
                // below unchanged, and the combined matrix is pushed as a new entry.
                Matrix3D m = this.Peek();
                // The result is top * item, so item's transform is applied after the current top.
                m.Append(item);
                this.Push(m);
            }
            else
            {
                this.Push(item);
            }
        }

        /// <summary>
        /// Push a new item onto the stack, which is Prepended to the item on top of the stack.
        /// If the stack was empty before the item is pushed, this routine acts identically to Push.
        /// </summary>
        public void Prepend(Matrix3D item)
        {
            if (this.Count > 0)
            {
                Matrix3D m = this.Peek();
                // The result is item * top, so item's transform is applied before the current top.
                m.Prepend(item);
                this.Push(m);
            }
            else
            {
                this.Push(item);
            }
        }

        /// <summary>
        ///  Pop top item off the stack.
        /// </summary>
        public Matrix3D Pop()
        {
            // Pop on an empty stack throws, because Peek does.
            Matrix3D item = this.Peek();
            _storage.RemoveAt(_storage.Count - 1);
            return item;
        }

        /// <summary>
        ///  Returns the number of items currently stored in the stack.
        /// </summary>
        public int Count
        {
            get { return this._storage.Count; }
        }

        /// <summary>
        ///  Clear the stack by removing all items.
        /// </summary>
        private void Clear()
        {
            this._storage.Clear();
        }

        /// <summary>
        ///  Returns true iff the given item exists in the stack.
        /// </summary>
        private bool Contains(Matrix3D item)
        {
            return this._storage.Contains(item);
        }

        #endregion Stack specific methods.

        #region ICollection methods.

        /// <summary>
        /// Implementation of ICollection.CopyTo() that allows this stack to be passed to methods
        /// which take an ICollection instance.
        /// </summary>
        void System.Collections.ICollection.CopyTo(Array array, int index)
        {
            ((System.Collections.ICollection)_storage).CopyTo(array, index);
        }

        /// <summary>
        ///  Returns whether access to the underlying storage is synchronized.
        /// </summary>
        bool System.Collections.ICollection.IsSynchronized
        {
            // A List is not synchronized, so callers must lock SyncRoot themselves when the stack
            // is shared.
            get
            {
                return ((System.Collections.ICollection)_storage).IsSynchronized;
            }
        }

        /// <summary>
        /// Implementation of ICollection.SyncRoot property.
        /// </summary>
        object System.Collections.ICollection.SyncRoot
        {
            get
            {
                return ((System.Collections.ICollection)_storage).SyncRoot;
            }
        }
        #endregion ICollection methods.

        #region IEnumerable<Matrix3D> methods.
        /// <summary>
        /// The non-generic enumerator uses the generic one, so both yield the top first.
        /// </summary>
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return ((System.Collections.Generic.IEnumerable<Matrix3D>)this).GetEnumerator();
        }

        /// <summary>
        /// Get the given items in an enumerator.  Note that items are returned from the top of the
        /// stack down, i.e. in the reverse of the order in which they were pushed.
        /// </summary>
        System.Collections.Generic.IEnumerator<Matrix3D> System.Collections.Generic.IEnumerable<Matrix3D>.GetEnumerator()
        {
            // Enumeration runs from the top down. ICollection.CopyTo copies bottom first, in push
            // order.
            for (int i = _storage.Count - 1; i >= 0; i--)
            {
                yield return _storage[i];
            }
        }

        #endregion IEnumerable<Matrix3D> methods.
    }
}
