/*
 * Builds one undoable action that copies a vertical block of cells, one row at a time. Starting
 * from a source/target pair, it walks up and down in steps of two rows, or three when the sheet is
 * ThreeWay. It stops on each side at the first row where either cell's row colour differs from the
 * starting pair's. Each collected pair becomes a RowCopyCommand, and Do and Undo run the whole
 * list.
 */
using ExcelDiffTool.Interfaces;
using System.Collections.Generic;
using System.Drawing;
using excel = Microsoft.Office.Interop.Excel;

namespace ExcelDiffTool.Models.Commands
{
    class BlockRowsCopyCommand : ICommand
    {
        List<RowCopyCommand> commandList = new List<RowCopyCommand>();
        public BlockRowsCopyCommand(ResultCell fromCell, ResultCell toCell)
        {
            // Each neighbour target keeps this distance from its source row.
            int offset = toCell.Row - fromCell.Row;
            ResultSheet resultSheet = fromCell.resultSheet;
            bool threeway = resultSheet.ThreeWay;

            //Get First and Last Cell
            excel.Range first = resultSheet.firstCell;
            excel.Range last = resultSheet.lastCell;

            List<System.Tuple<ResultCell, ResultCell>> pairs = new List<System.Tuple<ResultCell, ResultCell>>();
            pairs.Add(System.Tuple.Create(fromCell, toCell));

            // For example, a two-way sheet with fromRow 10 checks rows 8, 6 and so on down to
            // first.Row, then rows 12, 14 and so on up to last.Row.
            int step = threeway ? 3 : 2;
            int fromRow = fromCell.Row;
            Color fromColor = fromCell.GetColorRow();
            Color toColor = toCell.GetColorRow();
            for (int iRow = fromRow - step; iRow >= first.Row; iRow-=step)
            {
                ResultCell fromRCell = new ResultCell(iRow, fromCell.Column, resultSheet);
                // With offset 1, source row 8 pairs with target row 9.
                ResultCell toRCell = new ResultCell(iRow+ offset, fromCell.Column, resultSheet);
                if ((fromRCell.GetColorRow() != fromColor) || (toRCell.GetColorRow() != toColor))
                {
                    break;
                }
                pairs.Add(System.Tuple.Create(fromRCell, toRCell));
            }
            // The downward walk is bounded by the sheet's last cell row and stops at the first
            // colour mismatch.
            for (int iRow = fromRow + step; iRow <= last.Row; iRow+=step)
            {
                ResultCell fromRCell = new ResultCell(iRow, fromCell.Column, resultSheet);
                ResultCell toRCell = new ResultCell(iRow + offset, fromCell.Column, resultSheet);

                if ((fromRCell.GetColorRow() != fromColor) || (toRCell.GetColorRow() != toColor))
                {
                    break;
                }
                pairs.Add(System.Tuple.Create(fromRCell, toRCell));
            }

            // The starting pair is first, then upward pairs nearest first, then downward pairs.
            foreach (System.Tuple<ResultCell, ResultCell> pair in pairs)
            {
                commandList.Add(new RowCopyCommand(pair.Item1, pair.Item2));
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
            // Undo runs the row commands in the same order as Do.
            commandList.ForEach(a => a.Undo());
        }
    }
}
