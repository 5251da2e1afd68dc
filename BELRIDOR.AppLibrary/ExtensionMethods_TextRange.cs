/*
 * Extension methods on WPF's TextRange that let an editor read and change the formatting of the
 * current selection in a FlowDocument. The query methods first work out what the selection covers:
 * an embedded UIElement in an InlineUIContainer, a span or hyperlink, a rectangle of table cells
 * (TableSelection), or the blocks, runs, cells and columns walked by the Enumerate* methods. Get*
 * methods fold a DependencyProperty's value over those elements into one result and return
 * DependencyProperty.UnsetValue as soon as two differ. Apply* methods choose targets through
 * OperateOn, push the value through ApplyValue, and bracket the edits with BeginChange/EndChange
 * on the RichTextBox found above the primary block.
 */
using System;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Media.Effects;
using System.Collections.Generic;
using System.Windows.Xps.Packaging;
using BELRIDOR.FoundationLibrary;
using System.Reflection;
using System.Security.RightsManagement;
using System.Linq;
using System.Windows.Controls;
using System.IO.Compression;

namespace BELRIDOR.AppLibrary
{
    /// <summary>
    /// Holds no state of its own. Every method works from the range's Start and End pointers and
    /// the document tree around them, so each call reflects the document and selection as they are
    /// at that moment.
    /// </summary>
    public static class ExtensionMethods_TextRange
    {
        /// <summary>
        /// Checks the element returned by FindVisualAncestorOrSelf on Start's parent first. That
        /// covers a caret or selection inside a Hyperlink. Otherwise it falls back to
        /// GetInnermostSpan, which looks for a hyperlink whose content the selection spans exactly.
        /// Returns null when neither finds one.
        /// </summary>
        public static Hyperlink GetHyperlink(this TextRange self)
        { 
            var involved = self.Start.Parent.FindVisualAncestorOrSelf<Hyperlink>();
            if(involved != null)
            {
                return involved;
            }

            return self.GetInnermostSpan<Hyperlink>();
        }

        /// <summary>
        /// Examines only the top-level inlines of Start's paragraph. Spans nested inside other
        /// spans are reached only through the caret path, not through the loop.
        /// </summary>
        public static T GetInnermostSpan<T>(this TextRange self) where T : Span
        {
            var involved = self.Start.Parent.FindVisualAncestorOrSelf<T>();

            // Cursor-only selection
            if (self.IsCaret())
            {
                // For a collapsed range, the element found above the caret is the answer, even
                // when it is null.
                return involved;
            }

            // Start can lie outside any paragraph, for example between table cells. In that case
            // there are no inlines to scan.
            if (self.Start.Paragraph == null) return null;

            foreach (var i in self.Start.Paragraph.Inlines)
            {
                // Runs hold plain text and are never spans, so they are skipped before any pointer
                // comparisons are made.
                if (i is Run) continue;

                // Returns the first T in document order whose opening and closing boundaries are
                // both insertion positions. This test does not compare the inline against Start or
                // End.
                if (i.ElementStart.IsAtInsertionPosition
                 && i.ElementEnd.IsAtInsertionPosition
                 && i is T)
                {
                    return (T)i;
                }

                // These are the caret stops just outside the inline. When they coincide with Start
                // and End, the selection covers exactly the inline's content.
                TextPointer previous = i.ElementStart.GetNextInsertionPosition(LogicalDirection.Backward);
               TextPointer next = i.ElementEnd.GetNextInsertionPosition(LogicalDirection.Forward);

                if (previous != null && previous.CompareTo(self.Start) == 0)
                {
                    // A null next means the inline is the last content of the document, so only
                    // the start has to match.
                    if (next == null || next.CompareTo(self.End) == 0)
                    {
                        if (i is T)
                        {
                            return (T)i;
                        }
                    }
                }
            }

            return null;
        }


        /// <summary>
        /// Returns the embedded control itself and unwraps the Border that
        /// ApplyElementPropertyValue may have placed around it. For example, a container holding
        /// Border(Image) yields the Image, while a container holding an Image yields that Image.
        /// </summary>
        public static UIElement GetPrimaryEmbedded(this TextRange self)
        {
            UIElement root = self.GetPrimaryRootEmbedded();
            if (root == null)
            {
                return null;
            }

            if (root is Border)
            {
                return ((Border)root).Child;
            }
            else
            {
                return root;
            }
        }

        /// <summary>
        /// Returns the container's direct child, which may be a wrapping Border. Null means the
        /// range does not select an InlineUIContainer or the container is empty.
        /// </summary>
        public static UIElement GetPrimaryRootEmbedded(this TextRange self)
        {
            InlineUIContainer container = self.GetInlineContainer();
            if (container == null)
            {
                return null;
            }
            if (container.Child == null)
                return null;

            return container.Child;
        }

        /// <summary>
        /// Finds the InlineUIContainer in Start's paragraph that the range selects. Callers use a
        /// non-null result to route property reads and writes to the embedded element instead of to
        /// text.
        /// </summary>
        public static InlineUIContainer GetInlineContainer(this TextRange self)
        {
            if (self.Start == null)
            {
                return null;
            }

            if (self.Start.Paragraph == null) return null;

            foreach (var i in self.Start.Paragraph.EnumerateInlines<InlineUIContainer>())
            {
                // TextPointer.CompareTo yields -1, 0 or 1. A value of 1 here means the container
                // begins after Start.
                int startComparison = i.ElementStart.CompareTo(self.Start);
                int endComparison = i.ElementEnd.CompareTo(self.End);
                if (startComparison == 0 && endComparison == 0)
                {
                    return i;
                }
                // Also accepted: the container begins after Start but ends exactly at End, so the
                // selection reaches it from slightly earlier text.
                if (startComparison == 1 && endComparison == 0)
                {
                    return i;
                }
                // Also accepted: the container begins at Start and ends before End.
                if (startComparison == 0 && endComparison == -1)
                {
                    return i;
                }

                // Handles a selection that runs from the caret stop before the container to the
                // stop after it, or to the end of the document when no stop follows.
                TextPointer previous = i.ElementStart.GetNextInsertionPosition(LogicalDirection.Backward);
                TextPointer next = i.ElementEnd.GetNextInsertionPosition(LogicalDirection.Forward);

                if (previous != null && previous.CompareTo(self.Start) == 0)
                {
                    if (next == null)
                    {
                        return i;
                    }
                    else if (next.CompareTo(self.End) == 0)
                    {
                        return i;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Gives the rectangle of the cells touched by the range's start and end, using only the
        /// row and column where those cells begin.
        /// </summary>
        public static TableSelection? GetTableSelection(this TextRange self)
        {
            return self.GetTableSelection(false);
        }

        /// <summary>
        /// Like GetTableSelection, but the far corner takes each end cell's end row and end column,
        /// so spanned cells are included.
        /// </summary>
        public static TableSelection? GetCoveredTableSelection(this TextRange self)
        {
            return self.GetTableSelection(true);
        }

        /// <summary>
        /// Returns null when Start is not in a TableCell, when the end cannot be placed in a cell,
        /// or when start and end sit in different tables. Otherwise it returns the normalized
        /// rectangle of row and column indices.
        /// </summary>
        public static TableSelection? GetTableSelection(this TextRange self, bool covered)
        {
            // Both lookups start from Start's parent, so a caret in a cell yields that cell and
            // its table.
            var startCell = self.Start.Parent.FindVisualAncestorOrSelf<TableCell>();
            var startTable = self.Start.Parent.FindVisualAncestorOrSelf<Table>();

            TextPointer endCellPosition = self.End;

            if (self.End.Paragraph == null) // If End marks the end of the document
            {
                // Steps back one caret stop so that the lookups below start from an element inside
                // the document content. If there is no earlier stop, the range cannot be resolved
                // to a cell.
                endCellPosition = self.End.GetNextInsertionPosition(LogicalDirection.Backward);
                if (endCellPosition == null)
                {
                    return null;
                }
            }

            Table endTable = endCellPosition.Parent.FindVisualAncestorOrSelf<Table>();
            TableCell endCell = endCellPosition.Parent.FindVisualAncestorOrSelf<TableCell>();

            // Without a starting cell there is no table selection, even when End lies in a table.
            if (startCell == null)
            {
                return null;
            }

            if (startCell == null || endCell == null)
            {
                return null;
            }
            if (startTable != endTable)
            {
                return null;
            }

            // For covered selections the end indices are replaced with the end cell's span end
            // below. The start corner always stays at the start cell's own row and column.
            int startRow = startCell.GetRowIndex();
            int startColumn = startCell.GetColumnIndex();
            int endRow = endCell.GetRowIndex();
            int endColumn = endCell.GetColumnIndex();
            if (covered)
            {
                endRow = endCell.GetEndRowIndex();
                endColumn = endCell.GetEndColumnIndex();
            }

            // Applies when the end pointer sits in the first block of its container at the start
            // of a line, which places it at the very start of a cell's content. In that case the
            // selection may not really include that cell, and the previous cell is used instead.
            if (endCellPosition != self.Start && endCellPosition.Paragraph != null && endCellPosition.Paragraph.PreviousBlock == null)
            {
                if (endCellPosition.IsAtLineStartPosition)
                {
                    // last cell should be included if and only if it's beyond '*|' location
                    int res = self.End.CompareTo(endCell.ElementEnd);
                    int res2 = self.End.CompareTo(endCell.ElementStart);
                    if (endCellPosition.IsAtLineStartPosition && res != 0 /* tricky solution for selecting most right/bottom cell fix */)
                    {
                        // The caret stop before the end pointer lies in the preceding cell or, at
                        // a row boundary, directly in a TableRow.
                        var tp = endCellPosition.GetNextInsertionPosition(LogicalDirection.Backward);
                        if (tp != null)
                        {
                            TableCell prevCell = null;
                            // When the previous stop's parent is the row itself, the row's last
                            // cell is taken as the preceding cell.
                            if (tp.Parent is TableRow)
                            {
                                prevCell = (tp.Parent as TableRow).Cells.Last();
                            }
                            else
                            {
                                prevCell = tp.Parent.FindVisualAncestorOrSelf<TableCell>();
                            }

                            // When the previous cell's column is greater than the current end
                            // column, the end column becomes one less than it. Otherwise it
                            // becomes that column. For example, with prevColumn 4 and endColumn 2
                            // the result is 3, and with prevColumn 1 and endColumn 2 the result is
                            // 1. The row stays unchanged unless covered.
                            int prevRow = prevCell.GetRowIndex();
                            int prevColumn = prevCell.GetColumnIndex();
                            if (covered)
                            {
                                endRow = prevCell.GetEndRowIndex();
                                endColumn = prevCell.GetEndColumnIndex();
                            }

                            if (prevColumn > endColumn)
                            {
                                endColumn = prevColumn - 1;
                            }
                            else
                            {
                                endColumn = prevColumn;
                            }
                        }
                    }
                }
            }

            // Normalizes so that selections made backwards still give top-left and bottom-right
            // corners. For example, start (3,2) and end (1,0) give rows 1..3 and columns 0..2.
            int topRow = Math.Min(startRow, endRow);
            int leftColumn = Math.Min(startColumn, endColumn);
            int bottomRow = Math.Max(startRow, endRow);
            int rightColumn = Math.Max(startColumn, endColumn);

            return new TableSelection(topRow, leftColumn, bottomRow, rightColumn);
        }

        /// <summary>
        /// Returns the T around the range's end. When the end sits at a line start in a first block
        /// or outside a paragraph, it takes the T around the previous caret stop, so a selection
        /// that ends at the start of the next block does not count that block.
        /// </summary>
        public static T GetLastBlock<T>(this TextRange self) where T : class
        {
            var endCellPosition = self.End;

            if (self.End.Paragraph == null) // If End marks the end of the document
            {
                endCellPosition = self.End.GetNextInsertionPosition(LogicalDirection.Backward);
                if (endCellPosition == null)
                {
                    return null;
                }
            }

            var endBlock = endCellPosition.Parent.FindVisualAncestorOrSelf<T>();

            // Unlike GetTableSelection, this branch is also taken when the end position has no
            // paragraph at all.
            if (endCellPosition.Paragraph == null || endCellPosition.Paragraph.PreviousBlock == null)
            {
                if (endCellPosition.IsAtLineStartPosition)
                {
                    var tp = endCellPosition.GetNextInsertionPosition(LogicalDirection.Backward);
                    if (tp != null)
                    {
                        T prevBlock = tp.Parent.FindVisualAncestorOrSelf<T>();
                        return prevBlock;
                    }
                }
            }

            return endBlock;
        }

        /// <summary>
        /// True only when a table selection exists, it spans at most one enumerated cell, and that
        /// primary cell reports IsMerged. It answers whether the current cell can be split.
        /// </summary>
        public static bool HasUnmergableTableSelection(this TextRange self)
        {
            if (self.GetTableSelection() == null)
            {
                return false;
            }
            if (self.EnumerateTableCells().Count() > 1)
            {
                return false;
            }

            return self.GetPrimaryTableCell().IsMerged();
        }
        /// <summary>
        /// True when the selection covers more than one cell and every covered cell other than the
        /// primary one is not already merged.
        /// </summary>
        public static bool HasMergableTableSelection(this TextRange self)
        {
            TableSelection? selection = self.GetTableSelection();
            if (selection == null)
            {
                return false;
            }
            if (selection.Value.Size <= 1)
            {
                return false;
            }

            foreach (var cell in self.EnumerateTableCells())
            {
                // The primary cell may itself be merged, because merging extends it and absorbs
                // the others.
                if (cell != self.GetPrimaryTableCell())
                {
                    if (cell.IsMerged())
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Yields the Table's column definitions for the selected column indices, from StartColumn
        /// to EndColumn inclusive. If there is no table selection, nothing is yielded.
        /// </summary>
        public static IEnumerable<TableColumn> EnumerateTableColumns(this TextRange self)
        {
            TableSelection? sel = self.GetTableSelection();
            if (sel != null)
            {
                Table t = self.GetPrimaryBlock<Table>();
                for (int se = sel.Value.StartColumn; se <= sel.Value.EndColumn; se++)
                {
                    // A table may declare fewer TableColumn objects than it has cell columns.
                    // Indices without a definition are skipped. For example, with two columns and
                    // a selection of 1..3, only column 1 is yielded.
                    if (se < t.Columns.Count)
                    {
                        yield return (t.Columns[se]);
                    }
                }
            }
            yield break;
        }

        /// <summary>
        /// Returns the cells met while walking the range that lie inside the table selection
        /// rectangle. When there is no rectangle, every cell the walk meets is returned.
        /// </summary>
        public static IEnumerable<TableCell> EnumerateTableCells(this TextRange self)
        {
            TableSelection? sel = self.GetTableSelection();

            foreach (TableCell cell in self.EnumerateBlocks<TableCell>())
            {
                // A null selection means Start is not in a cell or the ends are in different
                // tables. In that case the filter is dropped.
                if (sel == null)
                {
                    yield return cell;
                }
                else
                {
                    if (sel.Value.Contains(cell))
                    {
                        yield return cell;
                    }
                }
            }
        }

        /// <summary>
        /// True when Start and End are at the same position, that is, a caret with no selected
        /// content.
        /// </summary>
        public static bool IsCaret(this TextRange self)
        {
            return self.Start.CompareTo(self.End) == 0;
        }
        /// <summary>
        /// True when the range starts in one TableCell and ends in another, as resolved by
        /// GetLastBlock.
        /// </summary>
        public static bool IsCellSelection(this TextRange self)
        {
            var startCell = self.Start.Parent.FindVisualAncestorOrSelf<TableCell>();
            var endCell = self.GetLastBlock<TableCell>();
            return startCell != null && endCell != null && startCell != endCell;
        }
        public static bool IsListItemSelection(this TextRange self)
        {
            var startItem = self.Start.Parent.FindVisualAncestorOrSelf<ListItem>();
            var endItem = self.GetLastBlock<ListItem>();
            return startItem != null && endItem != null && startItem != endItem;
        }
        /// <summary>
        /// True when start and end resolve to the same Block and the range is not a caret. Two null
        /// blocks also compare equal here.
        /// </summary>
        public static bool IsSingleBlockNonEmptySelection(this TextRange self)
        {
            var startBlock = self.Start.Parent.FindVisualAncestorOrSelf<Block>();
            var endBlock = self.GetLastBlock<Block>();

            return (startBlock == endBlock && self.Start.CompareTo(self.End) != 0);
        }
        /// <summary>
        /// True when start and end resolve to different non-null Blocks. A caret always gives
        /// false, even at a block boundary.
        /// </summary>
        public static bool IsMultiBlockSelection(this TextRange self)
        {
            // collapsed selection
            if (self.IsCaret())
            {
                return false;
            }

            var startBlock = self.Start.Parent.FindVisualAncestorOrSelf<Block>();
            var endBlock = self.GetLastBlock<Block>();
            return startBlock != null && endBlock != null && startBlock != endBlock;
        }
        /// <summary>
        /// Resolves the cell containing the primary block. When no block can be found, it falls
        /// back to searching from Start's parent.
        /// </summary>
        public static TableCell GetPrimaryTableCell(this TextRange self)
        {
            var involved = self.GetPrimaryBlock();
            if (involved == null && self.Start.Parent != null)
            {
                return self.Start.Parent.FindVisualAncestorOrSelf<TableCell>();
            }
    
            return involved.FindVisualAncestorOrSelf<TableCell>();
        }

        /// <summary>
        /// Generic form of GetPrimaryTableCell. It finds the nearest T around the primary block,
        /// which is used, for example, to reach the Table that owns the selection.
        /// </summary>
        public static T GetPrimaryBlock<T>(this TextRange self) where T : class
        {
            var involved = self.GetPrimaryBlock();
            if ((involved == null) && (self.Start.Parent != null))
            {
                return self.Start.Parent.FindVisualAncestorOrSelf<T>();
            }

            return involved.FindVisualAncestorOrSelf<T>();
        }

        /// <summary>
        /// Resolution order: Start's paragraph, then Start's parent when that is already a Block,
        /// then a logical ancestor Block. It returns null only when Start has no parent.
        /// </summary>
        public static Block GetPrimaryBlock(this TextRange self)
        {
            if (self.Start.Paragraph != null)
            {
                return self.Start.Paragraph;
            }
            else if (self.Start.Parent is Block)
            {
                return self.Start.Parent as Block;
            }
            else if (self.Start.Parent == null)
            {
                return null;
            }
            else
            {
                return self.Start.Parent.FindLogicalAncestor<Block>();
           }
        }

        /// <summary>
        /// Resolves the Table from Start's parent directly or through its logical ancestors. It
        /// does not go through GetPrimaryBlock.
        /// </summary>
        public static Table GetPrimaryTable(this TextRange self)
        {
            if (self.Start.Parent is Table)
            {
                return self.Start.Parent as Table;
            }
            else if (self.Start.Parent == null)
            {
                return null;
            }
            else
            {
                return self.Start.Parent.FindLogicalAncestor<Table>();
            }
        }

        /// <summary>
        /// Returns the whitespace-delimited word around Start within the current run. For example,
        /// with "hello wor" before the caret and "ld again" after it, wordStart moves back from 9
        /// to 6 and wordEnd reaches 2, so the result is "world". A range spanning paragraphs
        /// returns an empty string.
        /// </summary>
        public static string GetCurrentWord(this TextRange self)
        {
            if (self.Start.Paragraph != self.End.Paragraph)
            {
                return "";
            }

            string before = self.Start.GetTextInRun(LogicalDirection.Backward);
            string after = self.Start.GetTextInRun(LogicalDirection.Forward);
            // Scans left from the caret until a whitespace character or the start of the run is
            // reached. The loop after it scans right in the same way.
            int wordStart = before.Length;
            while (wordStart > 0 && !Char.IsWhiteSpace(before[wordStart - 1])) wordStart--;
            int wordEnd = 0;
            while (wordEnd < after.Length && !Char.IsWhiteSpace(after[wordEnd])) wordEnd++;
            return before.Substring(wordStart) + after.Substring(0, wordEnd);
        }
        /// <summary>
        /// A non-empty range is returned unchanged. A caret is widened to the word around it within
        /// its run, using the same whitespace rule as GetCurrentWord.
        /// </summary>
        public static TextRange ToWordRange(this TextRange self)
        {
            if (self.Start.CompareTo(self.End) != 0)
            {
                return self;
            }

            string before = self.Start.GetTextInRun(LogicalDirection.Backward);
            string after = self.Start.GetTextInRun(LogicalDirection.Forward);

            TextPointer rangeStart = self.Start;
            TextPointer rangeEnd = self.Start;

            // find beginning of word

            int wordBeforeCaret = 0;
            // Counts the non-whitespace characters directly before the caret. For example, "abc
            // def" before the caret gives 3.
            for (int i = before.Length - 1; i >= 0; i--)
            {
                var b = before[i];
                if (Char.IsWhiteSpace(b))
                {
                    break;
                }
                wordBeforeCaret++;
            }

            // find end of word
            int wordAfterCaret = 0;
            for (int i = 0; i < after.Length; i++)
            {
                var a = after[i];
                if (Char.IsWhiteSpace(a))
                {
                    break;
                }
                wordAfterCaret++;
            }

            // Offsets are in TextPointer symbols. Inside a single run each character is one
            // symbol, so the counts from the run text map directly onto positions.
            rangeStart = self.Start.GetPositionAtOffset(-wordBeforeCaret);
            rangeEnd = self.Start.GetPositionAtOffset(wordAfterCaret);

            return new TextRange(rangeStart, rangeEnd);
        }
        public static IEnumerable<Block> EnumerateBlocks(this TextRange self)
        {
            return self.EnumerateBlocks<Block>();
        }
        /// <summary>
        /// Walks context positions from Start toward End and yields each distinct T that contains
        /// them, in document order. The dictionary serves as a visited set, so a paragraph with
        /// many runs is reported once.
        /// </summary>
        public static IEnumerable<T> EnumerateBlocks<T>(this TextRange self) where T : class
        {
            // Keys and values are the same object, so only key membership matters.
            var visited = new Dictionary<T, T>();

            TextPointer position = self.Start;
            while (position != null)
            {
                Run run = position.Parent as Run;
                Block parent = position.Parent as Block;

                // Don't repeatedly return the same paragraph for each inline on that paragraph
                if (run != null)
                {
                    // For a run the search begins above it, so a Run is never yielded as its own
                    // container.
                    T anc = run.FindVisualAncestor<T>();
                    if (anc != null && !visited.ContainsKey(anc))
                    {
                        visited[anc] = anc;
                        yield return anc;
                    }
                }
                else if (parent != null)
                {
                    // For a block position the block itself can match T, so a Paragraph, TableCell
                    // or Table can be yielded directly.
                    T root = parent.FindVisualAncestorOrSelf<T>();
                    if (root != null && !visited.ContainsKey(root))
                    {
                        visited[root] = root;
                        yield return root;
                    }
                }

                // Move to the beginning of the next block
                position = position.GetNextContextPosition(LogicalDirection.Forward);
                if (position != null)
                {
                    // The end check comes after the position advances, so the element around Start
                    // is always examined even when Start equals End. Positions at or past End are
                    // never examined.
                    if (position.CompareTo(self.End) >= 0)
                    {
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Yields each distinct Run touched by walking the range. When a position's parent is a
        /// Block, every Run that EnumerateVisualDecendents returns for that block is yielded at
        /// once.
        /// </summary>
        public static IEnumerable<Run> EnumerateRuns(this TextRange self)
        {
            TextPointer position = self.Start;
            var visited = new Dictionary<Run, Run>();

            while (position != null)
            {
                Run run = position.Parent as Run;
                Block parent = position.Parent as Block;

                // Don't repeatedly return the same paragraph for each inline on that paragraph
                if (run != null)
                {
                    if (!visited.ContainsKey(run))
                    {
                        visited[run] = run;
                        yield return run;
                    }
                }
                else if (parent != null)
                {
                    // Runs already yielded by an earlier position or block are skipped. This keeps
                    // each Run unique across the whole enumeration.
                    foreach (var d in parent.EnumerateVisualDecendents<Run>())
                    {
                        if (visited.ContainsKey(d)) continue;

                        visited[d] = d;
                        yield return d;
                    }
                }

                // Move to the beginning of the next block
                position = position.GetNextContextPosition(LogicalDirection.Forward);
                if (position != null)
                {
                    if (position.CompareTo(self.End) >= 0)
                    {
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Folds the property over the blocks in the range. It returns the shared value,
        /// DependencyProperty.UnsetValue when two compared values differ, or null for an empty
        /// range. Properties listed as static fields of ConditionProperties are read as dependency
        /// properties on any block. Those of ChromeProperties are read that way on paragraphs only.
        /// All other properties are read through the CLR property with the same name.
        /// </summary>
        public static object GetBlockPropertyValue(this TextRange self, DependencyProperty d)
        {
            object result = null;
            int count = 0;
            foreach (var b in self.EnumerateBlocks())
            {
                // HasStaticFieldValue is checked against the property itself, so only properties
                // registered on that type take this branch.
                if (b != null && typeof(ConditionProperties).HasStaticFieldValue(d))
                {
                    object current = b.GetValue(d);
                    // The comparison runs only once a non-null result exists. For example, block
                    // values null, 5, 5 give 5, values 5, 7 give UnsetValue, and values 5, null
                    // also give UnsetValue.
                    if (!Value.SafeEquals(current, result) && result != null && count > 0)
                    {
                        return DependencyProperty.UnsetValue;
                    }
                    result = current;
                    count++;
                }
                else if (b is Paragraph && typeof(ChromeProperties).HasStaticFieldValue(d))
                {
                    object current = b.GetValue(d);
                    if (!Value.SafeEquals(current, result) && result != null && count > 0)
                    {
                        return DependencyProperty.UnsetValue;
                    }
                    result = current;
                    count++;
                }
                else
                {
                    // Reflection by property name covers Block types that expose the value as a
                    // CLR property. Blocks without such a property leave the result unchanged.
                    PropertyInfo x = b.GetType().GetProperty(d.Name);
                    if (x != null)
                    {
                        object current = x.GetValue(b, null);
                        if (!Value.SafeEquals(current, result) && result != null && count > 0)
                        // Return Unset, if any two properties are different. An empty selection, or same properties
                        {
                            return DependencyProperty.UnsetValue;
                        }
                        result = current;
                    }
                    // The counter advances even when the block has no matching property, which
                    // only affects when later comparisons begin.
                    count++;
                }
            }
            return result;
        }

        /// <summary>
        /// Applies the value to each block in the range and returns how many blocks accepted it.
        /// </summary>
        public static int ApplyBlockPropertyValue(this TextRange self, DependencyProperty d, object value)
        {
            int applyCount = 0;
            // A MultiplePropertyValue is rejected before any change begins, so nothing is written
            // and 0 is returned.
            if (value is MultiplePropertyValue)
            {
                return 0;
            }
            // BeginChange and EndChange look up the RichTextBox through the primary block, so the
            // range must sit inside a RichTextBox.
            self.BeginChange();

            foreach (var b in self.EnumerateBlocks())
            {
                applyCount += self.ApplyValue(b, d, value);
            }

            self.EndChange();
            return applyCount;
        }

        /// <summary>
        /// Writes one property to element b and returns 1 when the write was made, or 0 when no
        /// path applies. The only exception is TablePatternProperty, which acts on every table in
        /// the range and returns the number of tables. Every successful path raises
        /// RaiseValueAppliedEvent with the property so listeners can react.
        /// </summary>
        public static int ApplyValue(this TextRange self, FrameworkContentElement b, DependencyProperty d, object value)
        {
            // The table pattern is set on each Table found by walking the range. The element b
            // passed in is ignored, so a caller looping over blocks repeats this for every block.
            if (d == Custom.TablePatternProperty)
            {
                int applyCount = 0;
                foreach (Table table in self.EnumerateBlocks<Table>())
                {
                    applyCount++;
                    table.SetTablePattern(value);
                    table.RaiseValueAppliedEvent(d);
                }
                return applyCount;
            }

            // Applying a style first clears local values of the properties a style would normally
            // set. In WPF a local value takes precedence over a style setter, so without the
            // clearing, previous direct formatting would hide the new style.
            if (d == FrameworkElement.StyleProperty)
            {
                // LookupResourceName turns the value into what is stored below. A string result is
                // applied as a style reference, while null clears the style. Any other result
                // continues to the generic paths further down.
                var v = b.LookupResourceName(value);

                // Each cast block clears the properties declared by that element type. An element
                // that is several types at once, such as a Paragraph that is also a Block and a
                // TextElement, has every matching group cleared.
                var t = b as TextElement;
                if (t != null)
                {
                    t.SetValue(TextElement.BackgroundProperty, DependencyProperty.UnsetValue);
                    t.SetValue(TextElement.FontFamilyProperty, DependencyProperty.UnsetValue);
                    t.SetValue(TextElement.FontSizeProperty, DependencyProperty.UnsetValue);
                    t.SetValue(TextElement.FontStretchProperty, DependencyProperty.UnsetValue);
                    t.SetValue(TextElement.FontStyleProperty, DependencyProperty.UnsetValue);
                    t.SetValue(TextElement.FontWeightProperty, DependencyProperty.UnsetValue);
                    t.SetValue(TextElement.ForegroundProperty, DependencyProperty.UnsetValue);
                    t.SetValue(TextElement.TextEffectsProperty, DependencyProperty.UnsetValue);
                }
                var i = b as Inline;
                if (i != null)
                {
                    i.SetValue(Inline.BaselineAlignmentProperty, DependencyProperty.UnsetValue);
                    i.SetValue(Inline.FlowDirectionProperty, DependencyProperty.UnsetValue);
                    i.SetValue(Inline.TextDecorationsProperty, DependencyProperty.UnsetValue);
                }
                var hyperlink = b as Hyperlink;
                var span = b as Span;
                var bl = b as Block;
                if (bl != null)
                {
                    bl.SetValue(Block.BorderBrushProperty, DependencyProperty.UnsetValue);
                    bl.SetValue(Block.BorderThicknessProperty, DependencyProperty.UnsetValue);
                    bl.SetValue(Block.BreakColumnBeforeProperty, DependencyProperty.UnsetValue);
                    bl.SetValue(Block.BreakPageBeforeProperty, DependencyProperty.UnsetValue);
                    bl.SetValue(Block.ClearFloatersProperty, DependencyProperty.UnsetValue);
                    bl.SetValue(Block.FlowDirectionProperty, DependencyProperty.UnsetValue);
                    bl.SetValue(Block.IsHyphenationEnabledProperty, DependencyProperty.UnsetValue);
                    bl.SetValue(Block.LineHeightProperty, DependencyProperty.UnsetValue);
                    bl.SetValue(Block.LineStackingStrategyProperty, DependencyProperty.UnsetValue);
                    bl.SetValue(Block.MarginProperty, DependencyProperty.UnsetValue);
                    bl.SetValue(Block.PaddingProperty, DependencyProperty.UnsetValue);
                    bl.SetValue(Block.TextAlignmentProperty, DependencyProperty.UnsetValue);
                }
                var p = b as Paragraph;
                if (p != null)
                {
                    p.SetValue(Paragraph.KeepTogetherProperty, DependencyProperty.UnsetValue);
                    p.SetValue(Paragraph.KeepWithNextProperty, DependencyProperty.UnsetValue);
                    p.SetValue(Paragraph.TextIndentProperty, DependencyProperty.UnsetValue);
                    p.SetValue(Paragraph.TextDecorationsProperty, DependencyProperty.UnsetValue);
                    p.SetValue(Paragraph.MinOrphanLinesProperty, DependencyProperty.UnsetValue);
                    p.SetValue(Paragraph.MinWidowLinesProperty, DependencyProperty.UnsetValue);
                }
                var c = b as TableCell;
                if (c != null)
                {
                    c.SetValue(TableCell.BorderBrushProperty, DependencyProperty.UnsetValue);
                    c.SetValue(TableCell.BorderThicknessProperty, DependencyProperty.UnsetValue);
                    c.SetValue(TableCell.FlowDirectionProperty, DependencyProperty.UnsetValue);
                    c.SetValue(TableCell.LineHeightProperty, DependencyProperty.UnsetValue);
                    c.SetValue(TableCell.LineStackingStrategyProperty, DependencyProperty.UnsetValue);
                    c.SetValue(TableCell.TextAlignmentProperty, DependencyProperty.UnsetValue);
                }
                var co = b as TableColumn;
                if (co != null)
                {
                    co.SetValue(TableColumn.BackgroundProperty, DependencyProperty.UnsetValue);
                }
                var r = b as TableRow;
                var rg = b as TableRowGroup;
                var ta = b as Table;
                if (ta != null)
                {
                    ta.SetValue(Table.CellSpacingProperty, DependencyProperty.UnsetValue);
                }
                var li = b as ListItem;
                if (li != null)
                {
                    li.SetValue(ListItem.BorderBrushProperty, DependencyProperty.UnsetValue);
                    li.SetValue(ListItem.BorderThicknessProperty, DependencyProperty.UnsetValue);
                    li.SetValue(ListItem.FlowDirectionProperty, DependencyProperty.UnsetValue);
                    li.SetValue(ListItem.MarginProperty, DependencyProperty.UnsetValue);
                    li.SetValue(ListItem.PaddingProperty, DependencyProperty.UnsetValue);
                    li.SetValue(ListItem.LineHeightProperty, DependencyProperty.UnsetValue);
                    li.SetValue(ListItem.LineStackingStrategyProperty, DependencyProperty.UnsetValue);
                    li.SetValue(ListItem.TextAlignmentProperty, DependencyProperty.UnsetValue);
                }
                var l = b as List;
                if (l != null)
                {
                    l.SetValue(List.MarkerOffsetProperty, DependencyProperty.UnsetValue);
                    l.SetValue(List.MarkerStyleProperty, DependencyProperty.UnsetValue);
                }


                // The local values are already cleared at this point, so the referenced style
                // determines the look.
                if (v is string)
                {
                    b.SetStyleReference(v);
                    b.RaiseValueAppliedEvent(d);

                    return 1;
                }
                else if (v == null)
                {
                    // Setting Style to null removes the style entirely. Together with the clearing
                    // above, this leaves the element on inherited and default values.
                    b.Style = null;
                    b.RaiseValueAppliedEvent(d);

                    return 1;
                }
            }

            // Properties from ConditionProperties are set as dependency properties on any
            // TextElement, whoever owns them.
            if ((b is TextElement) && (typeof(ConditionProperties).HasStaticFieldValue(d)))
            {
                b.SetValue(d, value);
                b.RaiseValueAppliedEvent(d);
                return 1;
            }
            // Properties from ChromeProperties are accepted only on paragraphs. For other elements
            // the method falls through to the later paths.
            if ((b is Paragraph) && (typeof(ChromeProperties).HasStaticFieldValue(d)))
            {
                b.SetValue(d, value);
                b.RaiseValueAppliedEvent(d);
                return 1;
            }

            // Any property named FontFamily is written through TextElement.FontFamilyProperty.
            // This lets a FontFamily property registered by another owner reach text elements.
            if (d.Name == "FontFamily")
            {
                b.SetValue(TextElement.FontFamilyProperty, value);
                b.RaiseValueAppliedEvent(d);
                return 1;
            }

            // For everything else, the property is set through the CLR property with the same
            // name, after converting the value to the property's type with Value.SafeGetValue. If
            // there is no such property, 0 is returned.
            PropertyInfo x = b.GetType().GetProperty(d.Name);
            if (x != null)
            {
                // UnsetValue is written as null through reflection, which clears reference-typed
                // properties.
                if (value == DependencyProperty.UnsetValue)
                {
                    x.SetValue(b, null, null);
                }
                else
                {
                    x.SetValue(b, Value.SafeGetValue(x.PropertyType, value), null);
                }
                b.RaiseValueAppliedEvent(d);
                return 1;
            }
            return 0;

        }

        /// <summary>
        /// Folds the property over the distinct Runs in the range, using the same rules as
        /// GetBlockPropertyValue: the shared value, UnsetValue when values differ, or null for an
        /// empty range.
        /// </summary>
        public static object GetInheritedPropertyValue(this TextRange self, DependencyProperty d)
        {
            object result = null;
            int count = 0;
            foreach (var b in self.EnumerateRuns())
            {
                object current = b.GetInheritedPropertyValue(d);
                if (!Value.SafeEquals(current, result) && result != null && count > 0)
                {
                    return DependencyProperty.UnsetValue;
                }
                result = current;
                count++;
            }
            return result;
        }

        /// <summary>
        /// Resolves OperateOn.Unknown. Properties not found as a dependency property on Inline are
        /// treated as paragraph properties. Any other value of what, and Unknown for inline
        /// properties, is returned unchanged.
        /// </summary>
        public static OperateOn GetOperateOn(this TextRange self, OperateOn what, DependencyProperty d)
        {
            if (what == OperateOn.Unknown)
            {
                // Lookup is by name only, so a property registered elsewhere with the same name as
                // an Inline property counts as an inline one.
                var container = ExtensionMethods_Type.TryGetDependencyProperty(typeof(Inline), d.Name);
                if (container == null)
                {
                    what = OperateOn.Paragraph;
                }
            }
            return what;
        }

        /// <summary>
        /// Reads a property for the part of the document chosen by what and returns the shared
        /// value or UnsetValue.
        /// </summary>
        public static object GetInheritedPropertyValue(this TextRange self, OperateOn what, DependencyProperty d)
        {
            // A selected embedded element takes priority over what, so property panels show the
            // element's values instead of the surrounding text's.
            if (self.GetInlineContainer() != null)
            {
                return self.GetElementPropertyValue(d);
            }

            // Unknown is resolved here, before the switch. An Unknown that GetOperateOn returns
            // unchanged reaches the default case.
            what = self.GetOperateOn(what, d);

            object result = null;
            switch (what)
            {
                case OperateOn.Text:
                    result = self.GetInheritedPropertyValue<Inline>(d);

                    // Style can not be set to anything outside of TextElements and FrameworkElements (eg. TableRow) and is not relevant for all inlines
                    if (result == null && d != FrameworkElement.StyleProperty)
                    {
                        // When no inline yields a value, it falls back to WPF's own
                        // TextRange.GetPropertyValue. Style is excluded from this fallback.
                        result = self.GetPropertyValue(d);
                    }
                    return result;
                case OperateOn.Element:
                    return self.GetElementPropertyValue(d);
                case OperateOn.Paragraph:
                    return self.GetInheritedPropertyValue<Paragraph>(d);
                case OperateOn.List:
                    return self.GetInheritedPropertyValue<List>(d);
                case OperateOn.ListItem:
                    return self.GetInheritedPropertyValue<ListItem>(d);
                case OperateOn.TableColumn:
                    return self.GetTableColumnPropertyValue(d);
                case OperateOn.TableCell:
                    return self.GetTableCellPropertyValue(d);
                case OperateOn.TableRow:
                    return self.GetInheritedPropertyValue<TableRow>(d);
                case OperateOn.TableRowGroup:
                    return self.GetInheritedPropertyValue<TableRowGroup>(d);
                case OperateOn.Table:
                    return self.GetInheritedPropertyValue<Table>(d);
                // Any OperateOn value without a case, including Unknown, raises
                // ArgumentOutOfRangeException.
                default:
                    throw new ArgumentOutOfRangeException("what");
            }
        }

        /// <summary>
        /// Folds the property over every distinct T containing part of the range, such as
        /// paragraphs, list items or table rows. It returns UnsetValue as soon as two non-null
        /// values differ.
        /// </summary>
        public static object GetInheritedPropertyValue<T>(this TextRange self, DependencyProperty d) where T : TextElement
        {
            object result = null;
            int count = 0;
            foreach (T b in self.EnumerateBlocks<T>())
            {
                object current = b.GetInheritedPropertyValue(d);
                if (Value.SafeEquals(current, result) == false && result != null && count > 0)
                {
                    return DependencyProperty.UnsetValue;
                }
                result = current;
                count++;
            }
            return result;
        }

        /// <summary>
        /// Reads from the embedded control, unwrapped from any Border. When nothing is embedded, it
        /// reads from the inlines instead.
        /// </summary>
        public static object GetElementPropertyValue(this TextRange self, DependencyProperty d)
        {
            UIElement primaryEmbedded = self.GetPrimaryEmbedded();

            if (primaryEmbedded == null)
            {
                return self.GetInheritedPropertyValue<Inline>(d);
            }

            return primaryEmbedded.GetInheritedPropertyValue(d);
        }

        /// <summary>
        /// Reads through GetPropertyValue on each selected TableColumn definition. A selection that
        /// reaches past the declared columns therefore only reads the existing ones.
        /// </summary>
        public static object GetTableColumnPropertyValue(this TextRange self, DependencyProperty d)
        {
            object result = null;
            int count = 0;
            foreach (TableColumn b in self.EnumerateTableColumns())
            {
                object current = b.GetPropertyValue(d);
                if (Value.SafeEquals(current, result) == false && result != null && count > 0)
                {
                    return DependencyProperty.UnsetValue;
                }
                result = current;
                count++;
            }
            return result;
        }

        /// <summary>
        /// Folds the property over the cells inside the table selection, or over all cells met when
        /// the range has no selection rectangle.
        /// </summary>
        public static object GetTableCellPropertyValue(this TextRange self, DependencyProperty d)
        {
            object result = null;
            int count = 0;
            foreach (var b in self.EnumerateTableCells())
            {
                object current = b.GetInheritedPropertyValue(d);
                if (Value.SafeEquals(current, result) == false && result != null && count > 0)
                {
                    return DependencyProperty.UnsetValue;
                }
                result = current;
                count++;
            }
            return result;
        }
        /// <summary>
        /// Writes a property to the part of the document chosen by what and returns a count of
        /// targets written. A selected embedded element takes priority, just as in the getter.
        /// </summary>
        public static int ApplyInheritedPropertyValue(this TextRange self, OperateOn what, DependencyProperty d, object value)
        {
            // As in the getter, an InlineUIContainer selection sends every write to the embedded
            // element, whatever what asks for.
            if (self.GetInlineContainer() != null)
            {
                return self.ApplyElementPropertyValue(d, value);
            }

            what = self.GetOperateOn(what, d);

            int rval = 0;
            switch (what)
            {
                case OperateOn.Text:
                    rval = self.ApplyInheritedPropertyValue<Inline>(d, value);

                    // Style can not be set to anything outside of TextElements and FrameworkElements (eg. TableRow) and is not relevant for all inlines
                    if (rval == 0)
                    {
                        // When no inline accepted the style, the word around the caret, or the
                        // selection itself when it is not a caret, is wrapped in a new Span, and
                        // the style is applied to that span.
                        if (d == FrameworkElement.StyleProperty)
                        {
                            TextRange current = self.ToWordRange();
                            // The Span(TextPointer, TextPointer) constructor wraps the content
                            // between the pointers. For a caret outside any word, the span is
                            // empty.
                            Span s = new Span(current.Start, current.End);
                            if (value is Style)
                            {
                                Style st = value as Style;
                                s.Style = st;
                            }
                            else
                            {
                                s.SetStyleReference(value);
                            }
                            return 1;
                        }

                        // Other properties that no inline accepted go to WPF's
                        // TextRange.ApplyPropertyValue, which formats the selected text directly.
                        self.ApplyPropertyValue(d, value);
                    }

                    // The text path reports 1 whether one or many inlines were written.
                    return 1;
                case OperateOn.Element:
                    return self.ApplyElementPropertyValue(d, value);
                case OperateOn.Paragraph:
                    return self.ApplyInheritedPropertyValue<Paragraph>(d, value);
                case OperateOn.List:
                    return self.ApplyInheritedPropertyValue<List>(d, value);
                case OperateOn.ListItem:
                    return self.ApplyInheritedPropertyValue<ListItem>(d, value);
                case OperateOn.TableColumn:
                    return self.ApplyTableColumnPropertyValue(d, value);
                case OperateOn.TableCell:
                    return self.ApplyTableCellPropertyValue(d, value);
                case OperateOn.TableRow:
                    return self.ApplyInheritedPropertyValue<TableRow>(d, value);
                case OperateOn.TableRowGroup:
                    return self.ApplyInheritedPropertyValue<TableRowGroup>(d, value);
                case OperateOn.Table:
                    return self.ApplyInheritedPropertyValue<Table>(d, value);
                default:
                    throw new ArgumentOutOfRangeException("what");
            }
        }

        /// <summary>
        /// Applies the value to every distinct T containing part of the range and returns the total
        /// that ApplyValue reports. A MultiplePropertyValue writes nothing.
        /// </summary>
        public static int ApplyInheritedPropertyValue<T>(this TextRange self, DependencyProperty d, object value) where T : TextElement
        {
            int applyCount = 0;
            if (value is MultiplePropertyValue)
            {
                return 0;
            }
            self.BeginChange();
            foreach (T b in self.EnumerateBlocks<T>())
            {
                applyCount += self.ApplyValue(b, d, value);
            }

            self.EndChange();

            return applyCount;
        }

        /// <summary>
        /// Writes to the embedded control when the range selects an InlineUIContainer, and to the
        /// inlines otherwise. Border-related properties that the control does not take are put on a
        /// wrapping Border, which is created on demand. It returns 1 whenever a container is
        /// present.
        /// </summary>
        public static int ApplyElementPropertyValue(this TextRange self, DependencyProperty d, object value)
        {
            if (value is MultiplePropertyValue)
            {
                return 0;
            }

            InlineUIContainer container = self.GetInlineContainer();
            UIElement primaryEmbedded = self.GetPrimaryEmbedded();
            UIElement root = self.GetPrimaryRootEmbedded();
            if (container == null)
            {
                return self.ApplyInheritedPropertyValue<Inline>(d, value);
            }
            self.BeginChange();
            // The control gets the first chance. A false result means the property does not apply
            // to it.
            bool done = primaryEmbedded.ApplyPropertyValue(d, value);
            if (done == false)
            {
                Border rootBorder = root as Border;
                // If there is no Border yet and the value is not null, only border, background,
                // padding and corner properties cause one to be created. Any other rejected
                // property is dropped.
                if (rootBorder == null && value != null)
                {
                    if (d == Block.BorderBrushProperty || d == Block.BorderThicknessProperty || d == Inline.BackgroundProperty || d == Block.PaddingProperty || d == Border.CornerRadiusProperty)
                    {
                        // The new Border replaces the container's child and holds the element
                        // returned by Clone. In WPF an element can have only one parent, so the
                        // existing child cannot be placed in the Border while the container still
                        // holds it.
                        Border newBorder = new Border();
                        newBorder.Child = container.Child.Clone<UIElement>();
                        container.Child = newBorder;
                        newBorder.ApplyPropertyValue(d, value);
                    }
                }
                else
                {
                    // When a Border exists, or the value is null, the write goes to the root,
                    // which is either the Border or the unwrapped control.
                    if (d == Block.BorderThicknessProperty)
                    {
                        // A thickness value for which IsNull holds on its string form removes the
                        // wrapping Border and puts the cloned inner control back into the
                        // container. Any other thickness value is applied to the root.
                        if (Value.GetStringValue(value, "").IsNull())
                        {
                            if (rootBorder != null)
                            {
                                container.Child = rootBorder.Child.Clone<UIElement>();
                            }
                        }
                        else
                        {
                            root.ApplyPropertyValue(d, value);
                        }
                    }
                    else
                    {
                        root.ApplyPropertyValue(d, value);
                    }
                }
            }

            self.EndChange();
            return 1;
        }

        /// <summary>
        /// Applies the value to each cell of the table selection, or to every cell met when there
        /// is no rectangle. It returns the number of cells ApplyValue accepted.
        /// </summary>
        public static int ApplyTableCellPropertyValue(this TextRange self, DependencyProperty d, object value)
        {
            int applyCount = 0;
            if (value is MultiplePropertyValue)
            {
                return 0;
            }

            self.BeginChange();
            foreach (var b in self.EnumerateTableCells())
            {
                applyCount += self.ApplyValue(b, d, value);
            }
            self.EndChange();
            return applyCount;
        }

        /// <summary>
        /// Applies the value to the selected TableColumn definitions, skipping indices the table
        /// does not declare. It returns the number of columns written.
        /// </summary>
        public static int ApplyTableColumnPropertyValue(this TextRange self, DependencyProperty d, object value)
        {
            int applyCount = 0;
            if (value is MultiplePropertyValue)
            {
                return 0;
            }
            self.BeginChange();
            foreach (var b in self.EnumerateTableColumns())
            {
                applyCount += self.ApplyValue(b, d, value);
            }
            self.EndChange();
            return applyCount;
        }

        /// <summary>
        /// Starts a change block on the RichTextBox containing the primary block. WPF groups the
        /// edits made until the matching EndChange into one undo unit, so calls must be paired.
        /// </summary>
        public static void BeginChange(this TextRange self)
        {
            RichTextBox rtb = self.GetPrimaryBlock().FindVisualAncestor<RichTextBox>();
            rtb.BeginChange();
        }
        /// <summary>
        /// Closes the change block opened by BeginChange. It resolves the RichTextBox again from
        /// the primary block, so it must be called while the range still starts inside the same
        /// box.
        /// </summary>
        public static void EndChange(this TextRange self)
        {
            RichTextBox rtb = self.GetPrimaryBlock().FindVisualAncestor<RichTextBox>();
            rtb.EndChange();
        }
    }
}
