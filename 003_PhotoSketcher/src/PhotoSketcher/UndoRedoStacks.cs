using System.Collections.Generic;

namespace PhotoSketcher
{
    /// <summary>
    /// The undo history: the current stack holds a snapshot of the strokes after each change, the
    /// temp stack the snapshots that were undone, for redo.
    /// </summary>
    public class UndoRedoStacks
    {
        private readonly Stack<Strokes> currentStack = new Stack<Strokes>();
        private readonly Stack<Strokes> tempStack = new Stack<Strokes>();

        public int GetCurrentStackSize() { return currentStack.Count; }

        public int GetTempStackSize() { return tempStack.Count; }

        public void PushToCurrentStack(Strokes strokes) { currentStack.Push(strokes); }

        public Strokes PopFromCurrentStack() { return currentStack.Pop(); }

        public Strokes ShowCurrentStackTop() { return currentStack.Peek(); }

        public void PushToTempStack(Strokes strokes) { tempStack.Push(strokes); }

        public Strokes PopFromTempStack() { return tempStack.Pop(); }

        public void ClearTempStack() { tempStack.Clear(); }

        public void ClearAllStacks()
        {
            currentStack.Clear();
            tempStack.Clear();
        }
    }
}
