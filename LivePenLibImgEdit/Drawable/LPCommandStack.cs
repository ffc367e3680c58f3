/*
 * Defines undo/redo records for ink edits, each holding the strokes one editing operation added
 * and removed. Undo and Redo replay these against the StrokeCollection of the CommandStack the
 * record was built with. Merge folds a later point-erase record into an earlier one, so one undo
 * covers the whole erase.
 */
namespace LivePenLibImgEdit.Drawable
{
    using System;
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Ink;
    using System.Windows.Controls;
    using CommandStack = global::LivePenLib.Drawable.CommandStack;

    internal abstract class CommandItem
    {
        protected CommandStack m_CommandStack;
        public abstract void Undo();
        public abstract void Redo();
        public abstract bool Merge(CommandItem newItem);
        protected CommandItem(CommandStack cmdStack)
        {
            m_CommandStack = cmdStack;
        }
    }

    internal class StrokesAddedOrRemovedCI : CommandItem
    {
        private InkCanvasEditingMode m_InkCanvasEditingMode;
        private StrokeCollection m_Added;
        private StrokeCollection m_Removed;
        private int m_nEditingOperationCount;
        private LPDrawAtt  m_sDrawAtt = new LPDrawAtt();
        /// <summary>
        /// Merge combines two records only when their editingOperationCount values match.
        /// </summary>
        public StrokesAddedOrRemovedCI(CommandStack cmdStack, InkCanvasEditingMode editingMode, StrokeCollection added, StrokeCollection removed, 
                                       int editingOperationCount, LPDrawAtt drawAtt) : base(cmdStack)
        {
            m_InkCanvasEditingMode = editingMode;
            m_Added = added;
            m_Removed = removed;
            m_nEditingOperationCount = editingOperationCount;
            m_sDrawAtt = drawAtt;
        }
        public LPDrawAtt  GetDrawAtt
        {
            get { return m_sDrawAtt; }
        }
        public InkCanvasEditingMode GetInkCanvasEditingMode
        {
            get { return m_InkCanvasEditingMode; }
        }
        /// <summary>
        /// Removal is skipped on an empty collection, and any exception from Remove is swallowed,
        /// so the removed strokes are added back even when some added strokes are no longer
        /// present.
        /// </summary>
        public override void Undo()
        {
            if (m_CommandStack.StrokeCollection.Count > 0)
            {
                try
                {
                    m_CommandStack.StrokeCollection.Remove(m_Added);
                }
                catch
                {
                }
            }
            m_CommandStack.StrokeCollection.Add(m_Removed);
        }

        /// <summary>
        /// Adds first and removes second, the reverse order of Undo.
        /// </summary>
        public override void Redo()
        {
            m_CommandStack.StrokeCollection.Add(m_Added);
            if (m_CommandStack.StrokeCollection.Count > 0)
            {
                m_CommandStack.StrokeCollection.Remove(m_Removed);
            }
        }

        /// <summary>
        /// Succeeds only when both records are EraseByPoint with the same operation count. A stroke
        /// this record added that the later erase removes is dropped from m_Added rather than
        /// recorded as removed. Example: this record removed S and added P1,P2, and the new one
        /// removes P1 and adds P3. After merging, this record removes S and adds P2,P3, so one Undo
        /// restores S.
        /// </summary>
        public override bool Merge(CommandItem newItem)
        {
            StrokesAddedOrRemovedCI cmd = newItem as StrokesAddedOrRemovedCI;

            if (cmd == null ||
                cmd.m_InkCanvasEditingMode != m_InkCanvasEditingMode ||
                cmd.m_nEditingOperationCount != m_nEditingOperationCount)
            {
                return false;
            }

            if (m_InkCanvasEditingMode != InkCanvasEditingMode.EraseByPoint)
            {
                return false;
            }

            if (cmd.m_InkCanvasEditingMode != InkCanvasEditingMode.EraseByPoint)
            {
                return false;
            }

            foreach (Stroke stroke in cmd.m_Removed)
            {
                if (m_Added.Contains(stroke))
                {
                    m_Added.Remove(stroke);
                }
                else
                {
                    m_Removed.Add(stroke);
                }
            }
            m_Added.Add(cmd.m_Added);
            return true;
        }
    }
}
