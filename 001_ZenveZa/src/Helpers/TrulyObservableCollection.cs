/*
 * Extends ObservableCollection so that a PropertyChanged on any item it holds is raised again as a
 * Replace CollectionChanged event at that item's index. Its own CollectionChanged handler
 * subscribes items as they arrive and unsubscribes them as they leave.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;

namespace ZenveZa.Helpers
{
    public class TrulyObservableCollection<T> : ObservableCollection<T>
      where T : INotifyPropertyChanged
    {
        public TrulyObservableCollection()
            : base()
        {
            // Attaching here means every later Add, Insert, Remove or Replace passes through the
            // handler that hooks and unhooks items.
            CollectionChanged += FullObservableCollectionCollectionChanged;
        }

        /// <summary>
        /// Chaining to the parameterless constructor attaches the handler before the loop runs, so
        /// each Add hooks its item; a null sequence throws at the foreach.
        /// </summary>
        public TrulyObservableCollection(IEnumerable<T> pItems) : this()
        {
            foreach (var item in pItems)
            {
                this.Add(item);
            }
        }

        private void FullObservableCollectionCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.NewItems != null)
            {
                foreach (Object item in e.NewItems)
                {
                    ((INotifyPropertyChanged)item).PropertyChanged += ItemPropertyChanged;
                }
            }
            // A Replace or Move raised for one item lists it in both NewItems and OldItems, so it
            // is hooked and then unhooked once, leaving one subscription.
            if (e.OldItems != null)
            {
                foreach (Object item in e.OldItems)
                {
                    ((INotifyPropertyChanged)item).PropertyChanged -= ItemPropertyChanged;
                }
            }
        }

        // Clear raises Reset without old items, so the items are unhooked here first.
        protected override void ClearItems()
        {
            foreach (var item in Items)
            {
                item.PropertyChanged -= ItemPropertyChanged;
            }
            base.ClearItems();
        }

        private void ItemPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // The sender is both the new and the old item at its current index; a change on the
            // item at index 2 raises Replace at 2.
            NotifyCollectionChangedEventArgs a = new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Replace, sender, sender, IndexOf((T)sender));
            OnCollectionChanged(a);
        }
    }
}
