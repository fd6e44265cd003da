/*
 * Keeps undo and redo history on two stacks. Do runs a command and pushes it for undo, clearing
 * redo. Undo and Redo run the top command and move it across. CanUndoChange and CanRedoChange fire
 * only when the matching flag actually flips.
 */
using ExcelDiffTool.Interfaces;
using System;
using System.Collections.Generic;

namespace ExcelDiffTool
{
    /// <summary>
    /// 元に戻す・やり直しの履歴
    /// </summary>
    public class UndoRedoControler
    {
        private Stack<ICommand> undoStack = new Stack<ICommand>();
        private Stack<ICommand> redoStack = new Stack<ICommand>();

        public event EventHandler CanUndoChange;
        public event EventHandler CanRedoChange;

        public bool CanUndo
        {
            get { return this.undoStack.Count > 0; }
        }

        public bool CanRedo
        {
            get { return this.redoStack.Count > 0; }
        }

        public void Do(ICommand cmd)
        {
            // If the command throws, nothing is pushed and the redo history is kept.
            cmd.Do();
            this.update(() =>
            {
                this.undoStack.Push(cmd);
                this.redoStack.Clear();
            });
        }

        public void Undo()
        {
            // The command leaves its stack only once it has run, so a failure keeps the history.
            this.undoStack.Peek().Undo();
            this.update(() => this.redoStack.Push(this.undoStack.Pop()));
        }

        public void Redo()
        {
            this.redoStack.Peek().Redo();
            this.update(() => this.undoStack.Push(this.redoStack.Pop()));
        }

        private void update(Action action)
        {
            // On the first Do, CanUndo goes from false to true and CanUndoChange fires; a second
            // Do changes neither flag and fires nothing.
            var canUndo = this.CanUndo;
            var canRedo = this.CanRedo;
            action();
            if (canUndo != this.CanUndo) this.CanUndoChange?.Invoke(this, EventArgs.Empty);
            if (canRedo != this.CanRedo) this.CanRedoChange?.Invoke(this, EventArgs.Empty);
        }
    }
}
