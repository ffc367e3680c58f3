/*
 * Keeps undo and redo history for a WPF StrokeCollection in two stacks of CommandItem objects.
 * Enqueue records a new item, folding it into the top item when that item's Merge accepts it, and
 * empties the redo stack. Undo and Redo move items between the stacks and call the item's own Undo
 * or Redo. Items edit the shared collection through the stack they were built with. While an item
 * is being undone or redone, change tracking is off, so any Enqueue made during that time is
 * dropped.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Ink;

namespace LivePenLib.Drawable
{
    internal sealed class CommandStack
    {
        /// <summary>
        /// The collection that every item edits; the constructor stores the reference passed in.
        /// </summary>
        private StrokeCollection m_StrokeCollection;
        private Stack<CommandItem> m_UndoStack;
        private Stack<CommandItem> m_RedoStack;
        /// <summary>
        /// True only while an item's Undo or Redo runs; Enqueue ignores items during that time.
        /// </summary>
        private bool m_bDisableChangeTracking;

        public CommandStack(StrokeCollection strokes)
        {
            if (null == strokes)
            {
                throw new ArgumentNullException("strokes");
            }

            m_StrokeCollection = strokes;
            m_UndoStack = new Stack<CommandItem>();
            m_RedoStack = new Stack<CommandItem>();
            m_bDisableChangeTracking = false;
        }

        public StrokeCollection StrokeCollection
        {
            get
            {
                return m_StrokeCollection;
            }
        }

        public bool CanUndo
        {
            get
            {
                return m_UndoStack.Count > 0;
            }
        }

        public bool CanRedo
        {
            get
            {
                return m_RedoStack.Count > 0;
            }
        }

        /// <summary>
        /// UndoItem and RedoItem look at the top item without removing it; both throw on an empty
        /// stack, so check CanUndo or CanRedo first.
        /// </summary>
        public CommandItem UndoItem()
        {
            if (!CanUndo)
            {
                throw new InvalidOperationException();
            }

            return m_UndoStack.Peek();
        }

        public CommandItem RedoItem()
        {
            if (!CanRedo)
            {
                throw new InvalidOperationException();
            }

            return m_RedoStack.Peek();
        }


        /// <summary>
        /// With bUseRedo false the undone item is discarded instead of becoming redoable.
        /// </summary>
        public void Undo(bool bUseRedo = true)
        {
            if (!CanUndo)
            {
                throw new InvalidOperationException("No actions to undo");
            }

            CommandItem commandItem = m_UndoStack.Pop();
            if (commandItem != null)
            {
                // temporarily disable change tracking.
                m_bDisableChangeTracking = true;
                try
                {
                    //the specific undo code of all type of CommandItem will be 
                    //performed here by calling virtual function - Basic.Undo()
                    commandItem.Undo();
                }
                finally
                {
                    // whether the above operation succeeded or an exception was thrown, we
                    // re-enable change tracking
                    m_bDisableChangeTracking = false;
                }

                if(bUseRedo)
                    m_RedoStack.Push(commandItem);
            }
        }

        public void Redo()
        {
            if (!CanRedo)
            {
                throw new InvalidOperationException();
            }

            CommandItem commandItem = m_RedoStack.Pop();

            // temporarily disable change tracking.
            m_bDisableChangeTracking = true;
            try
            {
                //the specific redo code of all type of CommandItem will be 
                //performed here by calling virtual function - Basic.Redo()
                commandItem.Redo();
            }
            finally
            {
                // whether the above operation succeeded or an exception was thrown, we
                // re-enable change tracking
                m_bDisableChangeTracking = false;
            }

            m_UndoStack.Push(commandItem);
        }

        /// <summary>
        /// A null item throws even while tracking is off, because the null check comes first.
        /// </summary>
        public void Enqueue(CommandItem item)
        {
            if (item == null)
            {
                throw new ArgumentNullException("item");
            }

            if (m_bDisableChangeTracking)
            {
                return;
            }

            // try to merge this new item with previous one
            bool bMerged = false;

            if (m_UndoStack.Count > 0)
            {
                // Only the top item is offered the merge; when it absorbs the new item, the depth
                // of the stack stays the same.
                bMerged = m_UndoStack.Peek().Merge(item);
            }

            // cann't merge
            if (!bMerged)
            {
                //cann't be merge and push into stack as a new command
                m_UndoStack.Push(item);
            }

            // Runs for merged items too, so any accepted new edit ends the redo history.
            if (m_RedoStack.Count > 0)
            {
                // since we're pushing a new item, all the redo items are no longer valid
                m_RedoStack.Clear();
            }
        }
        /// <summary>
        /// Strokes are cleared before the stacks are emptied, so anything enqueued while the
        /// strokes are removed is discarded as well; tracking is reset even if it was left on.
        /// </summary>
        public void ClearAll()
        {
            m_StrokeCollection.Clear(); 
            m_UndoStack.Clear();
            m_RedoStack.Clear();
            m_bDisableChangeTracking = false; 
        }
    }


    /// <summary>
    /// Merge returns true when this item has absorbed newItem; the stack then drops newItem instead
    /// of pushing it.
    /// </summary>
    abstract class CommandItem
    {
        public abstract void Undo();
        public abstract void Redo();
        public abstract bool Merge(CommandItem newItem);

        protected CommandStack m_CommandStack;

        protected CommandItem(CommandStack cmdStack)
        {
            m_CommandStack = cmdStack;
        }
    }

    /// <summary>
    /// Records one edit as the strokes it added and removed: Undo takes the added strokes out and
    /// puts the removed ones back, and Redo does the reverse.
    /// </summary>
    class StrokesAddedOrRemovedCI : CommandItem
    {
        private InkCanvasEditingMode m_InkCanvasEditingMode;
        private StrokeCollection m_Added;
        private StrokeCollection m_Removed;
        /// <summary>
        /// Items from different editing operations never merge, even in the same mode.
        /// </summary>
        private int m_nEditingOperationCount;
        private LPDrawAtt m_sDrawAtt;

        public StrokesAddedOrRemovedCI(CommandStack cmdStack,
                                        InkCanvasEditingMode editingMode,
                                        StrokeCollection added, 
                                        StrokeCollection removed,
                                        int editingOperationCount,
                                        LPDrawAtt drawAtt)
            : base(cmdStack)
        {
            m_InkCanvasEditingMode = editingMode;
            m_Added = added;
            m_Removed = removed;
            m_nEditingOperationCount = editingOperationCount;
            m_sDrawAtt = drawAtt;
        }

        public LPDrawAtt GetDrawAtt
        {
            get
            {
                return m_sDrawAtt;
            }
        }

        public InkCanvasEditingMode GetInkCanvasEditingMode
        {
            get
            {
                return m_InkCanvasEditingMode;
            }
        }

        public override void Undo()
        {
            if (m_CommandStack.StrokeCollection.Count > 0)
            {
                try
                {
                    // Any exception from removing the added strokes is swallowed, so the removed
                    // strokes are still put back.
                    m_CommandStack.StrokeCollection.Remove(m_Added);
                }
                catch
                {
                    
                }                
            }
            m_CommandStack.StrokeCollection.Add(m_Removed);
        }

        public override void Redo()
        {
            m_CommandStack.StrokeCollection.Add(m_Added);

            if (m_CommandStack.StrokeCollection.Count > 0)
            {
                m_CommandStack.StrokeCollection.Remove(m_Removed);
            }
        }

        public override bool Merge(CommandItem newItem)
        {
            StrokesAddedOrRemovedCI cmd = newItem as StrokesAddedOrRemovedCI;

            if (   cmd == null
                || cmd.m_InkCanvasEditingMode != this.m_InkCanvasEditingMode
                || cmd.m_nEditingOperationCount != this.m_nEditingOperationCount)
            {
                return false;
            }

            // Only point erasing merges; in every other mode each item stays its own history
            // entry.
            if (this.m_InkCanvasEditingMode != InkCanvasEditingMode.EraseByPoint)
            {
                return false;
            }

            if (cmd.m_InkCanvasEditingMode != InkCanvasEditingMode.EraseByPoint)
            {
                return false;
            }

            // A stroke that this item added and the new item now erases is dropped from m_Added,
            // because it did not exist before this item. E.g. erasing through S adds A and B and
            // removes S; erasing A next adds C. After the merge m_Added is {B, C} and m_Removed is
            // {S}, so one Undo restores S alone.
            foreach (Stroke removeStroke in cmd.m_Removed)
            {
                if (m_Added.Contains(removeStroke))
                {
                    m_Added.Remove(removeStroke);
                }
                else
                {
                    m_Removed.Add(removeStroke);
                }
            }

            m_Added.Add(cmd.m_Added);

            return true;
        }
    }
}
