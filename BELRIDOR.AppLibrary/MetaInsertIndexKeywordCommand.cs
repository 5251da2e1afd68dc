/*
 * Declares an Insert Index Keyword command that sets only its caption and adds no behaviour of its
 * own.
 */
using System;
using BELRIDOR.FoundationLibrary;
using System.Windows.Media.Animation;
using BELRIDOR.AppLibrary;

namespace BELRIDOR.AppLibrary
{
    public class MetaInsertIndexKeywordCommand : Command
    {
        public MetaInsertIndexKeywordCommand()
            : base()
        {
            Text = "Insert Index Keyword...";
        }
    }
}
