using System;
using System.Collections;
using System.Collections.Generic;

namespace EVLAVIK
{
    /// <summary>
    /// A list of item models that tells its listeners when an element is added.
    /// </summary>
    public class ListModel : IEnumerable
    {
        private readonly List<IModel> _items = new List<IModel>();

        public event Action<IModel> elementAdded;

        public int Count => _items.Count;

        public void Add(IModel item)
        {
            _items.Add(item);
            elementAdded?.Invoke(item);
        }

        public void Remove(IModel item)
        {
            _items.Remove(item);
        }

        public void Clear()
        {
            _items.Clear();
        }

        public IEnumerator GetEnumerator()
        {
            return _items.GetEnumerator();
        }
    }
}
