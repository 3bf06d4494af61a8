// Stand-in for System.Windows.Interactivity (Blend SDK), which no package registry here serves.
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;

namespace System.Windows.Interactivity
{
    /// <summary>
    /// A collection that, once attached to an element, attaches the items added to it and
    /// detaches the items removed from it. As a FreezableCollection it passes its inheritance
    /// context on to its items.
    /// </summary>
    public sealed class AttachableCollection<T> : FreezableCollection<T> where T : AttachedObject
    {
        private readonly List<T> attached = new List<T>();
        private DependencyObject target;

        public AttachableCollection()
        {
            ((INotifyCollectionChanged)this).CollectionChanged += (sender, e) => this.Sync();
        }

        internal void Attach(DependencyObject obj)
        {
            this.target = obj;
            this.Sync();
        }

        internal void Detach()
        {
            this.target = null;
            this.Sync();
        }

        /// <summary>
        /// Brings the attached items in line with the collection and the target; a Reset after
        /// Clear carries no old items, so the attached list is compared instead.
        /// </summary>
        private void Sync()
        {
            foreach (var item in this.attached.Where(q => this.target == null || !this.Contains(q)).ToList())
            {
                this.attached.Remove(item);
                item.Detach();
            }
            if (this.target == null) return;
            foreach (var item in this.Where(q => !this.attached.Contains(q)).ToList())
            {
                this.attached.Add(item);
                item.Attach(this.target);
            }
        }

        protected override Freezable CreateInstanceCore()
        {
            return new AttachableCollection<T>();
        }
    }
}
