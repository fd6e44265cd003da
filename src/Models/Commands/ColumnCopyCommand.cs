/*
 * Copies one column's cells from a source position to a target position in the result sheet
 * through a CellCopyCommand. It takes every cell in the target's column, drops those on rows that
 * are missing entirely in the target file, removes the matching source cells from the source
 * column, and hands both ranges to CellCopyCommand.
 */
using ExcelDiffTool.Extentions;
using ExcelDiffTool.Interfaces;
using System.Linq;
using excel = Microsoft.Office.Interop.Excel;
namespace ExcelDiffTool.Models.Commands
{
    class ColumnCopyCommand : ICommand
    {
        CellCopyCommand cellCopyCommand;
        public ColumnCopyCommand(ResultCell fromCell, ResultCell toCell)
        {

            ResultColor resultColor = fromCell.resultSheet.resultColor;
            int toFileIndex = toCell.GetFileIndex();
            // Used negated below to map target rows back to source rows. For example, from row 4
            // to row 6 gives offset 2, so a target cell on row 12 maps to source row 10.
            int offset = toCell.Row - fromCell.Row;

            //Copy
            //Cell List of Entire Column
            System.Collections.Generic.List<ResultCell> clList = toCell.GetListCell().GetEntireColumn(toCell.Column);

            //Exclude cells that are Entire Row not existed.
            var clEntireRowNoExist = clList.Where(a => resultColor.ListNoExist[toFileIndex].IsEntireRow(a.Row));
            //Entire Column Excluded Entire Row No Exist
            clList = clList.Except(clEntireRowNoExist).ToList();

            Microsoft.Office.Interop.Excel.Range fromEntireColumn = fromCell.GetEntireColumn();
            fromEntireColumn = fromEntireColumn.Except2(clEntireRowNoExist.Select(a => a.Range.Offset[-offset, 0]).ToArray());

            // Target and source ranges now cover matching cells, with the missing rows removed
            // from both.
            cellCopyCommand = new CellCopyCommand(clList, fromEntireColumn, clList.GetRange(), resultColor);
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
