/*
 * Keeps undo and redo histories of T snapshots in two size-limited stacks whose capacity is read
 * once from application settings. Callers record a state with Add, then pass the current state to
 * Undo or Redo, which pushes it onto the opposite stack and returns the popped one. StacksChanged
 * fires after each change.
 */
using System;

namespace StickEditor.Classes
{
    public class UndoRedoStack<T>
    {
        #region конструктор и инициализация

        public UndoRedoStack()
        {
            _undoRedoMaxStep = Properties.Settings.Default.UndoRedoMaxStep;
            Reset();
        }

        public void Reset()
        {
            _undo = new LimitedSizeStack<T>(_undoRedoMaxStep);
            _redo = new LimitedSizeStack<T>(_undoRedoMaxStep);

            StacksChanged?.Invoke(this, new EventArgs());
        }

        #endregion

        #region поля свойства

        public event EventHandler StacksChanged;

        private LimitedSizeStack<T> _undo;
        private LimitedSizeStack<T> _redo;

        private readonly int _undoRedoMaxStep;

        public int UndoCount => _undo.Count;
        public int RedoCount => _redo.Count;
        #endregion

        #region методы и события класса

        public void Add(T input)
        {
            _undo.Push(input);
            // A new edit discards the redo history.
            _redo.Clear();

            StacksChanged?.Invoke(this, new EventArgs());
        }

        public T Undo(T input)
        {
            // With nothing to undo, returns default(T) and leaves both stacks untouched, so
            // callers should check UndoCount first.
            if (_undo.Count <= 0) return default;
            _redo.Push(input);

            T res = _undo.Pop();
            StacksChanged?.Invoke(this, new EventArgs());

            return res;
        }

        public T Redo(T input)
        {
            if (_redo.Count <= 0) return default;
            _undo.Push(input);

            T res = _redo.Pop();
            StacksChanged?.Invoke(this, new EventArgs());

            return res;
        }
        #endregion
    }
}
