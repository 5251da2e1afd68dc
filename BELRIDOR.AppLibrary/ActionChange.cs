/*
 * Wraps a pair of delegates as an undoable Change: Do calls the do-delegate and Undo calls the
 * undo-delegate, with no null check, so both must be set before either is called.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.Windows.Media.Effects;
using BELRIDOR.FoundationLibrary;

namespace BELRIDOR.AppLibrary
{
    public class ActionChange : Change
    {
        public Action UndoAction { get; set; }
        public Action DoAction { get; set; }
        public ActionChange(Action doaction, Action undo)
        {
            UndoAction = undo;
            DoAction = doaction;
        }

        public override void Do()
        {
            DoAction();
        }

        public override void Undo()
        {
            UndoAction();
        }
    }
}
