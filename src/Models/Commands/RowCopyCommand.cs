/*
 * Copies one row's cells from a source row to a target row through a CellCopyCommand. It takes
 * every cell in the target row, drops those in columns missing entirely from the target file,
 * removes the matching source cells from the source row, and delegates Do and Undo to the cell
 * command.
 */
using ExcelDiffTool.Extentions;
using ExcelDiffTool.Interfaces;
using System.Linq;
using excel = Microsoft.Office.Interop.Excel;

namespace ExcelDiffTool.Models.Commands
{
    class RowCopyCommand : ICommand
    {
        CellCopyCommand cellCopyCommand;
        public RowCopyCommand(ResultCell fromCell, ResultCell toCell)
        {

            ResultColor resultColor = fromCell.resultSheet.resultColor;
            int toFileIndex = toCell.GetFileIndex();
            // The sign is reversed compared with ColumnCopyCommand, so Offset[offset, 0] moves
            // target cells onto the source row. For example, from row 10 to row 11 gives offset
            // -1, so a target cell on row 11 maps to row 10.
            int offset = fromCell.Row - toCell.Row;

            //Copy
            //Cell List of Entire Row
            System.Collections.Generic.List<ResultCell> clList = toCell.GetListCell().GetEntireRow(toCell.Row);

            //Exclude cells that are Entire Column not existed.
            var clEntireColumnNoExist = clList.Where(a => resultColor.ListNoExist[toFileIndex].IsEntireColumn(a.Column));
            //Entire Row Excluded Entire Column No Exist
            clList = clList.Except(clEntireColumnNoExist).ToList();

            Microsoft.Office.Interop.Excel.Range fromEntireRow = fromCell.GetEntireRow();
            fromEntireRow = fromEntireRow.Except2(clEntireColumnNoExist.Select(a => a.Range.Offset[offset, 0]).ToArray());

            // Both ranges exclude the same columns, so the source and target stay aligned.
            cellCopyCommand = new CellCopyCommand(clList, fromEntireRow, clList.GetRange(), resultColor);
        }

        public void Do()
        {
            cellCopyCommand.Do();
        }

        public void Redo()
        {
            Do();
        }

        public void Undo()
        {
            cellCopyCommand.Undo();
        }
    }
}
