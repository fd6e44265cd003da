/*
 * Connects the Excel ribbon to a ResultBook model for the active workbook. Button clicks and
 * keyboard shortcuts are forwarded to that model, and the ribbon's enabled, checked and tooltip
 * state is rebuilt from it whenever it raises PropertyChanged. The attached model lives in the
 * resultBook field. Its setter is the one place that hooks and unhooks the model's change event
 * and the global keyboard hook, so shortcuts are live only while a workbook is attached.
 * Ribbon1_Load must store the base supertips before readModel starts appending reason text to
 * them.
 */
using Microsoft.Office.Tools.Ribbon;
using Microsoft.Office.Interop.Excel;
using System;
using System.Linq;
using ExcelDiffTool.Models;
using ExcelDiffTool.Properties;
using ExcelDiffTool.View;
using System.Windows.Forms;
using ExcelDiffCmn;

namespace ExcelDiffTool
{
    public partial class Ribbon1
    {
        /// <summary>
        /// Null when the tool is switched off or no workbook is attached; readModel then disables
        /// every item except btnEnable and btnAbout.
        /// </summary>
        private ResultBook resultBook;
        /// <summary>
        /// These fields hold each button's designer supertip as captured at load. readModel
        /// rebuilds the tooltip from this base every time, so the reason text does not pile up
        /// across refreshes.
        /// </summary>
        private string superTipMoveOrg;
        private string superTipCopyDown;
        private string superTipCopyUp;
        private string superTipCopyDownBlock;
        private string superTipCopyUpBlock;
        public ResultBook ResultBook {
            // The old model's PropertyChanged handler and the key handlers are removed and the
            // hook uninstalled before the field is replaced. This keeps a single subscription and
            // a single installed hook even when the same book is assigned twice.
            set {
                // PropertyChangedイベント解除
                if (resultBook != null) {
                    resultBook.PropertyChanged -= ResultBook_PropertyChanged;
                    keyboardHook.KeyUp -= KeyboardHook_KeyUp;
                    keyboardHook.KeyDown -= KeyboardHook_KeyDown;
                    keyboardHook.Uninstall();
                }
                resultBook = value;
                if (resultBook != null) {
                    // The model takes the ribbon toggle's state before it is subscribed, so this
                    // assignment does not reach readModel through the handler.
                    resultBook.FlagEnable = btnEnable.Checked;
                    // PropertyChangedイベント登録
                    resultBook.PropertyChanged += ResultBook_PropertyChanged;
                    // Reads through the property getter, which already returns the newly assigned
                    // model, so the model starts on the workbook's current sheet.
                    resultBook.SetSheet(ResultBook.Book.ActiveSheet);
                    // タブ切り替え
                    string id = Tabs[0].ControlId.ToString();
                    // #266020 リボンタブを固定しないと1枚目のシートを選択したときにタブが切り替わる
                    this.tabExcelDiff.RibbonUI.ActivateTab(id);
                    // The keys are rehooked and the hook installed only on the non-null path.
                    // Every shortcut-driven handler therefore runs with a model attached.
                    keyboardHook.KeyUp += KeyboardHook_KeyUp;
                    keyboardHook.KeyDown += KeyboardHook_KeyDown;
                    keyboardHook.Install();
                }
                // Runs on both paths, so the ribbon reflects the new model or shows its disabled
                // state after a null assignment.
                readModel();
            }
            get { return resultBook; }
        }

        private void Ribbon1_Load(object sender, RibbonUIEventArgs e)
        {
            // Passes this add-in's own assembly to the helper.
            LibAssembly.AssemblyHelper.Initialize(System.Reflection.Assembly.GetExecutingAssembly());
            // Restores the enable toggle saved by Ribbon1_Close in the previous session.
            btnEnable.Checked = ExcelDiffTool.Properties.Settings.Default.ExcelDiffEnable;
            // スーパーチップ退避
            superTipMoveOrg = btnMoveOrg.SuperTip;
            superTipCopyDown = btnCopyDown.SuperTip;
            superTipCopyUp = btnCopyUp.SuperTip;
            superTipCopyUpBlock = btnCopyUpBlock.SuperTip;
            superTipCopyDownBlock = btnCopyDownBlock.SuperTip;
        }

        private void Ribbon1_Close(object sender, EventArgs e)
        {
            // Saves the toggle for the next load. Setting ResultBook to null then unhooks the
            // model and uninstalls the keyboard hook.
            ExcelDiffTool.Properties.Settings.Default.ExcelDiffEnable = btnEnable.Checked;
            ResultBook = null;
        }

        // https://msdn.microsoft.com/ja-jp/library/ms229614.aspx
        private void ResultBook_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Every property change triggers a full ribbon refresh; the property name in the event
            // arguments is not checked.
            readModel();
        }

        /// <summary>
        /// Attaches the model the add-in's book manager returns for the book, but only when the
        /// tool is enabled and the book is not null. In every other case the ribbon is detached.
        /// </summary>
        public void SetBook(Microsoft.Office.Interop.Excel.Workbook book)
        {
            if (this.btnEnable.Checked) {
                if (book != null) {
                    var manager = Globals.ThisAddIn.bookManager;
                    ResultBook = manager.GetResultBook(book);
                } else {
                    ResultBook = null;
                }
            } else {
                ResultBook = null;
            }
        }
        /// <summary>
        /// Sheet changes are forwarded only while enabled and attached. Otherwise they are dropped
        /// without error.
        /// </summary>
        internal void SetSheet(Microsoft.Office.Interop.Excel._Worksheet sheet)
        {
            if(btnEnable.Checked && ResultBook != null) {
                ResultBook.SetSheet(sheet);
            }
        }
        /// <summary>
        /// The Designer wires btnFile1, btnFile2 and btnFile3 to this one handler. It always sends
        /// all three toggle states together, so it does not matter which button raised the click.
        /// </summary>
        private void btnFile1_Click(object sender, RibbonControlEventArgs e)
        {
            // As in the other handlers, the wait cursor covers only the model call, and any
            // exception is shown as a message instead of escaping into the ribbon event.
            using (new WaitCursor()) {
                try {
                    ResultBook.SetViewFile(btnFile1.Checked, btnFile2.Checked, btnFile3.Checked);
                } catch (Exception ex) {
                    LibMessage.MyMessage.ShowException(ex);
                }
            }
        }

        private void btnAllView_Click(object sender, RibbonControlEventArgs e)
        {
            using (new WaitCursor()) {
                try {
                    ResultBook.ClearFilter();
                } catch (Exception ex) {
                    LibMessage.MyMessage.ShowException(ex);
                }
            }
        }

        private void btnDiffView_Click(object sender, RibbonControlEventArgs e)
        {
            using (new WaitCursor()) {
                try {
                    ResultBook.SetChangeOnly();
                } catch (Exception ex) {
                    LibMessage.MyMessage.ShowException(ex);
                }
            }
        }

        private void btnMoveOrg_Click(object sender, RibbonControlEventArgs e)
        {
            using (new WaitCursor()) {
                try {
                    ResultBook.MoveOrg();
                } catch (Exception ex) {
                    LibMessage.MyMessage.ShowException(ex);
                }
            }
        }

        /// <summary>
        /// Wired to btnDiff.
        /// </summary>
        private void btnReDiff_Click(object sender, RibbonControlEventArgs e)
        {
            // WaitCursorはダイアログ表示でキャンセルしたとき面倒なので、このAPI内部で行う
            try {
                ResultBook.ReDiff();
            } catch (Exception ex) {
                LibMessage.MyMessage.ShowException(ex);
            }
        }


        /// <summary>
        /// Wired to btnExcelDiff. Like the re-diff handler, it runs without a wait cursor.
        /// </summary>
        private void btnDiffAll_Click(object sender, RibbonControlEventArgs e)
        {
            try {
                ResultBook.OpenProject();
            } catch (Exception ex) {
                LibMessage.MyMessage.ShowException(ex);
            }
        }

        /// <summary>
        /// The pane is shown or hidden first, then the flag is stored. readModel copies that flag
        /// back into this toggle on later refreshes.
        /// </summary>
        private void btnPaneDiff_Click(object sender, RibbonControlEventArgs e)
        {
            using (new WaitCursor()) {
                try {
                    ResultBook.SetVisibleDiffPane(btnPaneDiff.Checked);
                    ResultBook.FlagViewPaneDiff = btnPaneDiff.Checked;
                } catch (Exception ex) {
                    LibMessage.MyMessage.ShowException(ex);
                }
            }
        }

        /// <summary>
        /// Same order as the diff pane: apply visibility first, then store the flag that readModel
        /// reads back.
        /// </summary>
        private void btnPaneLocation_Click(object sender, RibbonControlEventArgs e)
        {
            using (new WaitCursor()) {
                try {
                    ResultBook.SetVisibleLocationPane(btnPaneLocation.Checked);
                    ResultBook.FlagViewPaneLocation = btnPaneLocation.Checked;
                } catch (Exception ex) {
                    LibMessage.MyMessage.ShowException(ex);
                }
            }
        }


        /// <summary>
        /// Needs no model, which is why readModel's null branch leaves btnAbout enabled.
        /// </summary>
        private void btnAbout_Click(object sender, RibbonControlEventArgs e)
        {
            try {
                AboutBoxDialog about = new AboutBoxDialog();
                about.ShowDialog();
            } catch (Exception ex) {
                LibMessage.MyMessage.ShowException(ex);
            }
        }
        private void btnCopyDown_Click(object sender, RibbonControlEventArgs e)
        {
            using (new WaitCursor()) {
                try {
                    ResultBook.CopyDown();
                } catch (Exception ex) {
                    LibMessage.MyMessage.ShowException(ex);
                }
            }
        }
        private void btnCopyUp_Click(object sender, RibbonControlEventArgs e)
        {
            using (new WaitCursor()) {
                try {
                    ResultBook.CopyUp();
                } catch (Exception ex) {
                    LibMessage.MyMessage.ShowException(ex);
                }
            }
        }
        private void btnUndo_Click(object sender, RibbonControlEventArgs e)
        {
            using (new WaitCursor()) {
                try {
                    ResultBook.Undo();
                } catch (Exception ex) {
                    LibMessage.MyMessage.ShowException(ex);
                }
            }
        }

        private void btnRedo_Click(object sender, RibbonControlEventArgs e)
        {
            using (new WaitCursor()) {
                try {
                    ResultBook.Redo();
                } catch (Exception ex) {
                    LibMessage.MyMessage.ShowException(ex);
                }
            }
        }

        /// <summary>
        /// The order of steps differs between the two paths. When checking, the book is attached
        /// first, so ResultBook exists before FlagEnable is set. When unchecking, the flag is
        /// cleared on the current model first, because SetBook(null) leaves ResultBook null
        /// afterwards.
        /// </summary>
        private void btnEnable_Click(object sender, RibbonControlEventArgs e)
        {
            using (new WaitCursor()) {
                try {
                    // Ribbon1.Factoryで作られているはずなのでthisではNGのはず
                    if (this.btnEnable.Checked) {
                        Globals.Ribbons.Ribbon1.SetBook(Globals.ThisAddIn.Application.ActiveWorkbook);
                        if (ResultBook != null) {
                            ResultBook.FlagEnable = true;
                        }
                    } else {
                        if (ResultBook != null) {
                            ResultBook.FlagEnable = false;
                        }
                        Globals.Ribbons.Ribbon1.SetBook(null);
                    }
                } catch (Exception ex) {
                    LibMessage.MyMessage.ShowException(ex);
                }
            }
        }

        private void btnMoveUp_Click(object sender, RibbonControlEventArgs e)
        {
            using (new WaitCursor()) {
                try {
                    ResultBook.MoveUp();
                } catch (Exception ex) {
                    LibMessage.MyMessage.ShowException(ex);
                }
            }
        }

        private void btnMoveDown_Click(object sender, RibbonControlEventArgs e)
        {
            using (new WaitCursor()) {
                try {
                    ResultBook.MoveDown();
                } catch (Exception ex) {
                    LibMessage.MyMessage.ShowException(ex);
                }
            }
        }

        private void btnMoveLeft_Click(object sender, RibbonControlEventArgs e)
        {
            using (new WaitCursor()) {
                try {
                    ResultBook.MoveLeft();
                } catch (Exception ex) {
                    LibMessage.MyMessage.ShowException(ex);
                }
            }
        }

        private void btnMoveRight_Click(object sender, RibbonControlEventArgs e)
        {
            using (new WaitCursor()) {
                try {
                    ResultBook.MoveRight();
                } catch (Exception ex) {
                    LibMessage.MyMessage.ShowException(ex);
                }
            }
        }
        private void btnCopyDownBlock_Click(object sender, RibbonControlEventArgs e)
        {
            using (new WaitCursor()) {
                try {
                    ResultBook.CopyDownBlock();
                } catch (Exception ex) {
                    LibMessage.MyMessage.ShowException(ex);
                }
            }
        }

        private void btnCopyUpBlock_Click(object sender, RibbonControlEventArgs e)
        {
            using (new WaitCursor()) {
                try {
                    ResultBook.CopyUpBlock();
                } catch (Exception ex) {
                    LibMessage.MyMessage.ShowException(ex);
                }
            }
        }

        private void btnMoveBlockDown_Click(object sender, RibbonControlEventArgs e)
        {
            using (new WaitCursor()) {
                try {
                    ResultBook.MoveBlockDown();
                } catch (Exception ex) {
                    LibMessage.MyMessage.ShowException(ex);
                }
            }
        }

        private void btnMoveBlockUp_Click(object sender, RibbonControlEventArgs e)
        {
            using (new WaitCursor()) {
                try {
                    ResultBook.MoveBlockUp();
                } catch (Exception ex) {
                    LibMessage.MyMessage.ShowException(ex);
                }
            }
        }

        private void btnSaveSheet_Click(object sender, RibbonControlEventArgs e)
        {
            using (new WaitCursor()) {
                try {
                    ResultBook.MergeSheet();
                } catch (Exception ex) {
                    LibMessage.MyMessage.ShowException(ex);
                }
            }
        }

        private void btnSaveBook_Click(object sender, RibbonControlEventArgs e)
        {
            using (new WaitCursor()) {
                try {
                    ResultBook.MergeBook();
                } catch (Exception ex) {
                    LibMessage.MyMessage.ShowException(ex);
                }
            }
        }


        /// <summary>
        /// When a model is attached, every item in every group is enabled first, and then specific
        /// buttons are disabled from the model's Can* properties. Reversing that order would
        /// re-enable buttons the model had just refused.
        /// </summary>
        private void readModel()
        {
            if (ResultBook != null) {
                (from a in this.tabExcelDiff.Groups from b in a.Items select b).ToList().ForEach(a => a.Enabled = true);
                this.btnPaneDiff.Checked = ResultBook.FlagViewPaneDiff;
                this.btnPaneLocation.Checked = ResultBook.FlagViewPaneLocation;
                this.btnFile1.Checked = ResultBook.FlagViewFile1;
                this.btnFile2.Checked = ResultBook.FlagViewFile2;
                this.btnFile3.Checked = ResultBook.FlagViewFile3;
                // The third file toggle is usable only for a three-way comparison. This line runs
                // after the blanket enable, so it wins.
                this.btnFile3.Enabled = ResultBook.ThreeWay;
                btnMoveOrg.Enabled = ResultBook.CanMoveOrg;
                // The tooltip is the saved base text, a CRLF, then the model's reason string, so
                // the user can see why the button is enabled or disabled.
                btnMoveOrg.SuperTip = superTipMoveOrg + "\r\n" + resultBook.CanMoveOrgReason;
                //bwin
                btnCopyDown.Enabled = ResultBook.CanCopyDown;
                btnCopyDown.SuperTip = superTipCopyDown + "\r\n" + resultBook.CanCopyDownReason;
                //blk
                btnCopyDownBlock.Enabled = ResultBook.CanCopyDown;
                btnCopyDownBlock.SuperTip = superTipCopyDownBlock + "\r\n" + resultBook.CanCopyDownReason;
                // bw3
                btnCopyUp.Enabled = ResultBook.CanCopyUp;
                btnCopyUp.SuperTip = superTipCopyUp + "\r\n" + resultBook.CanCopyUpReason;
                btnCopyUpBlock.Enabled = ResultBook.CanCopyUp;
                btnCopyUpBlock.SuperTip = superTipCopyUpBlock + "\r\n" + resultBook.CanCopyUpReason;
                btnSaveSheet.Enabled = ResultBook.CanSaveSheet;
                btnSaveBook.Enabled = ResultBook.CanSaveBook;
                // The save menu is enabled when at least one entry can run. For example,
                // CanSaveSheet false and CanSaveBook true leaves the menu enabled with only the
                // book entry active.
                btnSave.Enabled = btnSaveSheet.Enabled || btnSaveBook.Enabled;
                btnUndo.Enabled = ResultBook.CanUndo;
                btnRedo.Enabled = ResultBook.CanRedo;
                btnDiff.Enabled = ResultBook.CanExcelDiff;
                btnExcelDiff.Enabled = ResultBook.CanExcelDiff;

            } else {
                (from a in this.tabExcelDiff.Groups from b in a.Items where b.Name != "btnEnable" && b.Name != "btnAbout" select b).ToList().ForEach(a => a.Enabled = false);
            }
        }

        /// <summary>
        /// Ctrl+Alt+Shiftを押しているか確認します。
        /// </summary>
        /// <returns>押しているときtrue。</returns>
        private bool isCtrlAltShift(bool ctrl, bool alt, bool shift)
        {
            // All three modifier flags must equal the requested values exactly. For example,
            // isCtrlAltShift(false, true, true) is true for Alt+Shift and false for
            // Ctrl+Alt+Shift.
            bool ctrlFlag = (Control.ModifierKeys & Keys.Control) == Keys.Control;
            bool altFlag = (Control.ModifierKeys & Keys.Alt) == Keys.Alt;
            bool shiftFlag = (Control.ModifierKeys & Keys.Shift) == Keys.Shift;

            return (ctrl == ctrlFlag && alt == altFlag && shift == shiftFlag);

        }

        /// <summary>
        /// Created with the ribbon, but installed only while the ResultBook setter has a model
        /// attached.
        /// </summary>
        private KeyboardHook keyboardHook = new KeyboardHook();
        /// <summary>
        /// Returns true when the key and modifier combination is matched. The exact three-modifier
        /// checks come before the looser Alt-only and Ctrl-only checks because the chain is
        /// else-if. For example, Ctrl+Alt+Shift+O enters the first branch, matches nothing there
        /// and returns false without reaching the Alt+O case.
        /// </summary>
        private bool KeyboardHook_KeyUp(Keys keyData)
        {
            // Ctrl+Alt+Shift with Up or Down copies a whole block. Alt+Shift alone copies one step
            // below.
            if (isCtrlAltShift(true, true, true)) {
                switch (keyData) {
                    case Keys.Down:
                        btnCopyDownBlock_Click(null, null);
                        return true;
                    case Keys.Up:
                        btnCopyUpBlock_Click(null, null);
                        return true;
                    default:
                        break;
                }
            } else if (isCtrlAltShift(false, true, true)) {
                switch (keyData) {
                    case Keys.Down:
                        btnCopyDown_Click(null, null);
                        return true;
                    case Keys.Up:
                        btnCopyUp_Click(null, null);
                        return true;
                    default:
                        break;
                }
            } else if (isCtrlAltShift(true, true, false)) {
                // Ctrl+Alt with Up or Down is claimed on key-up with no action, because
                // KeyboardHook_KeyDown already performs the block move for these keys.
                switch (keyData) {
                    case Keys.Down:
                        return true;
                    case Keys.Up:
                        return true;
                    default:
                        break;
                }
            } else if ((Control.ModifierKeys & Keys.Alt) == Keys.Alt) {
                switch (keyData) {
                    case Keys.O:
                        btnMoveOrg_Click(null, null);
                        return true;
                    case Keys.L:
                        btnAllView_Click(null, null);
                        return true;
                    case Keys.D1:
                        // The toggle is flipped before calling the shared handler, because that
                        // handler reads all three Checked states rather than the key.
                        btnFile1.Checked = !btnFile1.Checked;
                        btnFile1_Click(null, null);
                        return true;
                    case Keys.D2:
                        btnFile2.Checked = !btnFile2.Checked;
                        btnFile1_Click(null, null);
                        return true;
                    case Keys.D3:
                        btnFile3.Checked = !btnFile3.Checked;
                        btnFile1_Click(null, null);
                        return true;
                    // Alt with Up or Down is claimed on key-up only; the cell move happens in
                    // KeyboardHook_KeyDown.
                    case Keys.Down:
                        return true;
                    case Keys.Up:
                        return true;
                    default:
                        break;
                }
            } else if ((Control.ModifierKeys & Keys.Control) == Keys.Control) {
                switch (keyData) {
                    case Keys.Z:
                        btnUndo_Click(null, null);
                        return true;
                    case Keys.Y:
                        btnRedo_Click(null, null);
                        return true;
                    default:
                        break;
                }
            }
            return false;
        }
        /// <summary>
        /// Moves run on key-down, so holding a key can trigger the move repeatedly. The matching
        /// key-up events are claimed in KeyboardHook_KeyUp so the release is not handled twice.
        /// </summary>
        private bool KeyboardHook_KeyDown(Keys keyData)
        {
            // Ctrl+Alt with Up or Down moves by block. Any other key here leaves the switch
            // without a default case and returns false.
            if (isCtrlAltShift(true, true, false)) {
                switch (keyData) {
                    case Keys.Down:
                        btnMoveBlockDown_Click(null, null);
                        return true;
                    case Keys.Up:
                        btnMoveBlockUp_Click(null, null);
                        return true;
                }
            } else if (isCtrlAltShift(false, true, false)) {
                switch (keyData) {
                    case Keys.Left:
                        btnMoveLeft_Click(null, null);
                        return true;
                    case Keys.Right:
                        btnMoveRight_Click(null, null);
                        return true;
                    case Keys.Down:
                        btnMoveDown_Click(null, null);
                        return true;
                    case Keys.Up:
                        btnMoveUp_Click(null, null);
                        return true;
                    default:
                        break;
                }
            }
            return false;
        }

        private void btnUpdateCheck_Click(object sender, RibbonControlEventArgs e)
        {
            // Delegates the update check to the web member. Unlike the other handlers, this one
            // has no wait cursor and no exception handling.
            web.CheckUpdate();
        }
    }

}
