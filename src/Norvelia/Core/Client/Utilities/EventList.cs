/*
 * Extends List<T> with events raised after items are added or removed through its own Add and
 * Remove. These hide the base methods rather than override them, so calls through a List<T>
 * reference, Insert, AddRange and Clear raise no event.
 */
using System;
using System.Collections.Generic;

namespace Norvelia.Core.Client.Utilities
{
    public class EventList<T> : List<T> {
        public event Action<T> OnItemAdded = delegate {};
        
        public event Action<T> OnItemRemoved = delegate {};
        
        //--------------------------------------------------------------------------------------------------------------
        public new void Add(T item) {
            base.Add(item);
            OnItemAdded?.Invoke(item);
        }
        //--------------------------------------------------------------------------------------------------------------
        public new void Remove(T item) 
        {
            base.Remove(item);
            // This is raised even when the item was not in the list, because the result of
            // base.Remove is not checked.
            OnItemRemoved?.Invoke(item);
        }
        //--------------------------------------------------------------------------------------------------------------    
    }
}
