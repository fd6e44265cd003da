/*
 * Performs the actual cell copy shared by row and column commands. Do saves the target's
 * formatting, paints the target with an edit colour (or the no-exist colour when there is no
 * source), replaces its content with the source values, and updates the ResultCell colours. Undo
 * restores the saved formatting. Both wrap their work in ExceptRange and ConcatRange on
 * ResultColor with Excel events off, so sheet change handlers do not fire mid-edit.
 */
using System.Drawing;
using System.Collections.Generic;
using System.Linq;
using ExcelDiffTool.Interfaces;
using ExcelDiffTool.Extentions;
using excel = Microsoft.Office.Interop.Excel;
using System;

namespace ExcelDiffTool.Models.Commands
{
    class CellCopyCommand : ICommand
    {
        /// <summary>
        /// Must be non-empty: Do and Undo both call First() on it.
        /// </summary>
        List<ResultCell> toCells;
        excel.Range fromRange;
        excel.Range toRange;
        ResultColor resultColor;
        /// <summary>
        /// Only Do assigns this, so Undo requires an earlier Do.
        /// </summary>
        CellProperty backup;
        public CellCopyCommand(List<ResultCell> toTargetList, excel.Range fromRange, excel.Range toRange, ResultColor resultColor)
        {
            this.toCells = toTargetList;
            this.fromRange = fromRange;
            this.toRange = toRange;
            this.resultColor = resultColor;
        }

        public void Do()
        {
            excel.Application application = toRange.Application;
            application.EnableEvents = false;
            int toFileIndex = toCells.First().GetFileIndex();
            
            resultColor.ExceptRange(toRange, toCells);

            //save font and color for undo
            backup = new CellProperty(toRange);

            dynamic toColor;
            // A null source means the source side does not exist, so the target is painted
            // ColorNoExist2 and left empty.
            if (fromRange != null)
            {
                toColor = resultColor.GetEditColor(fromRange, toRange);
            }
            else
            {
                toColor = resultColor.ColorNoExist2;
            }
            // Cleanup Range Content
            toRange.ClearContents();
            toRange.ClearComments();
            toRange.Interior.Color = toColor;
            // Font colour is reset to automatic so leftover highlighting from earlier edits does
            // not remain.
            toRange.Font.ColorIndex = excel.XlColorIndex.xlColorIndexAutomatic;

            //Copy content from fromRange
            if (fromRange != null)
            {
                toRange.SetObjectValue(fromRange.GetObjectValue());
            }
            // Keeps the model's cell colours in step with the sheet colour just applied.
            toCells.ForEach(a=> {
                a.Color = toColor;
            });

            resultColor.ConcatRange(toRange, toCells);

            application.EnableEvents = true;
        }

        public void Redo()
        {
            Do();
        }

        public void Undo()
        {
            excel.Application application = toCells.First().resultSheet.sheet.Application;
            application.EnableEvents = false;


            // The range is rebuilt from the cells themselves, so it covers exactly the cells that
            // Do recoloured.
            excel.Range range = application.Union2(toCells.Select(a => a.Range).ToArray());

            resultColor.ExceptRange(range, toCells);

            //Restore font and color from backup
            backup.Restore(true);

            resultColor.ConcatRange(range, toCells);

            application.EnableEvents = true;
        }
    }
}
