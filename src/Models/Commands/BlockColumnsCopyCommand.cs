/*
 * Builds one undoable action that copies a horizontal block of cells, one column at a time.
 * Starting from a source/target pair, it widens left and right across neighbouring columns. It
 * stops on each side at the first column where either the source or the target cell has a
 * different column colour than the starting pair. Each collected pair becomes a ColumnCopyCommand,
 * and Do and Undo run the whole list.
 */
using ExcelDiffTool.Interfaces;
using System.Collections.Generic;
using System.Drawing;
using excel = Microsoft.Office.Interop.Excel;

namespace ExcelDiffTool.Models.Commands
{
    class BlockColumnsCopyCommand : ICommand
    {
        List<ColumnCopyCommand> commandList = new List<ColumnCopyCommand>();
        public BlockColumnsCopyCommand(ResultCell fromCell, ResultCell toCell)
        {
            // Every neighbour's target uses this same row distance. For example, from row 4 to row
            // 6 gives offset 2, so each target stays on row 6.
            int offset = toCell.Row - fromCell.Row;
            ResultSheet resultSheet = fromCell.resultSheet;

            //Get First and Last Cell
            excel.Range first = resultSheet.firstCell;
            excel.Range last = resultSheet.lastCell;

            List<System.Tuple<ResultCell, ResultCell>> pairs = new List<System.Tuple<ResultCell, ResultCell>>();
            pairs.Add(System.Tuple.Create(fromCell, toCell));

            int fromColumn = fromCell.Column;
            Color fromColor = fromCell.GetColorColumn();
            Color toColor = toCell.GetColorColumn();
            // Leftward walk. If the start is column 5, columns 4 and 3 match and column 2 differs,
            // pairs are added for 4 and 3 only. The walk never goes left of the sheet's first cell
            // column.
            for (int iCol = fromColumn - 1; iCol >= first.Column; iCol--)
            {
                ResultCell fromRCell = new ResultCell(fromCell.Row, iCol, resultSheet);
                ResultCell toRCell = new ResultCell(fromCell.Row + offset, iCol, resultSheet);
                if ((fromRCell.GetColorColumn() != fromColor) || (toRCell.GetColorColumn() != toColor))
                {
                    break;
                }
                pairs.Add(System.Tuple.Create(fromRCell, toRCell));
            }
            // Rightward walk with the same stop rule, bounded by the last cell column.
            for (int iCol = fromColumn + 1; iCol <= last.Column; iCol++)
            {
                ResultCell fromRCell = new ResultCell(fromCell.Row, iCol, resultSheet);
                ResultCell toRCell = new ResultCell(fromCell.Row + offset, iCol, resultSheet);

                if ((fromRCell.GetColorColumn() != fromColor) || (toRCell.GetColorColumn() != toColor))
                {
                    break;
                }
                pairs.Add(System.Tuple.Create(fromRCell, toRCell));
            }

            // The order is the starting pair, then leftward pairs nearest first, then rightward
            // pairs.
            foreach (System.Tuple<ResultCell,ResultCell> pair in pairs)
            {
                commandList.Add(new ColumnCopyCommand(pair.Item1, pair.Item2));
            }
        }

        public void Do()
        {
            commandList.ForEach(a => a.Do());
        }

        public void Redo()
        {
            Do();
        }

        public void Undo()
        {
            // Undo runs the column commands in the same order as Do.
            commandList.ForEach(a => a.Undo());
        }
    }
}
