using System.Collections.Generic;

namespace StickEditor.Classes
{
    /// <summary>
    /// Stack that holds at most maxSize items: a push onto a full stack drops the oldest one.
    /// </summary>
    public class LimitedSizeStack<T>
    {
        // First = newest item.
        private readonly LinkedList<T> _items = new LinkedList<T>();
        private readonly int _maxSize;

        public LimitedSizeStack(int maxSize)
        {
            _maxSize = maxSize;
        }

        public int Count => _items.Count;

        public void Push(T item)
        {
            _items.AddFirst(item);
            while (_items.Count > _maxSize)
            {
                _items.RemoveLast();
            }
        }

        public T Pop()
        {
            var item = _items.First.Value;
            _items.RemoveFirst();
            return item;
        }

        public void Clear()
        {
            _items.Clear();
        }
    }
}
