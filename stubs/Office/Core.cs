// Stand-in for Office's shared object library (Microsoft.Office.Core): the ribbon control size that the designer sets.
namespace Microsoft.Office.Core
{
    public enum RibbonControlSize { RibbonControlSizeRegular = 0, RibbonControlSizeLarge = 1 }
}
