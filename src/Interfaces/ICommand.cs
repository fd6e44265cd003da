/*
 * Command-pattern contract whose implementers carry out an action with Do, reverse it with Undo
 * and reapply it with Redo.
 */
namespace ExcelDiffTool.Interfaces
{
    //*****************************************************************************
    // コマンドパターン用のインタフェース定義
    //*****************************************************************************
    public interface ICommand
    {
        void Do();
        void Undo();
        void Redo();
    }
}
