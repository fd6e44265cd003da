/*
 * Declares two enums: one for a rotation direction and one choosing among Circle, Arc or Rotate.
 */
using Excel = Microsoft.Office.Interop.Excel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace ExcelDiffTool.Views.Controls
{
    public enum Direction
    {
        Clockwise,
        AntiClockwise
    }

    public enum Orientation
    {
        Circle,
        Arc,
        Rotate,
    }
}
