using Microsoft.Office.Tools.Ribbon;

namespace ExcelDiffTool
{
    partial class Ribbon1 : Microsoft.Office.Tools.Ribbon.RibbonBase
    {
        /// <summary>
        /// 必要なデザイナー変数です。
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        public Ribbon1()
            : base(Globals.Factory.GetRibbonFactory())
        {
            InitializeComponent();
        }

        /// <summary> 
        /// 使用中のリソースをすべてクリーンアップします。
        /// </summary>
        /// <param name="disposing">マネージ リソースを破棄する場合は true を指定し、その他の場合は false を指定します。</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region コンポーネント デザイナーで生成されたコード

        /// <summary>
        /// デザイナー サポートに必要なメソッドです。このメソッドの内容を
        /// コード エディターで変更しないでください。
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Ribbon1));
            this.tabExcelDiff = this.Factory.CreateRibbonTab();
            this.groupExcelDiffTool = this.Factory.CreateRibbonGroup();
            this.btnEnable = this.Factory.CreateRibbonToggleButton();
            this.groupPanelView = this.Factory.CreateRibbonGroup();
            this.btnPaneLocation = this.Factory.CreateRibbonToggleButton();
            this.btnPaneDiff = this.Factory.CreateRibbonToggleButton();
            this.groupResultView = this.Factory.CreateRibbonGroup();
            this.btnFile1 = this.Factory.CreateRibbonToggleButton();
            this.btnFile2 = this.Factory.CreateRibbonToggleButton();
            this.btnFile3 = this.Factory.CreateRibbonToggleButton();
            this.btnDiffView = this.Factory.CreateRibbonButton();
            this.btnAllView = this.Factory.CreateRibbonButton();
            this.groupMove = this.Factory.CreateRibbonGroup();
            this.btnMoveLeft = this.Factory.CreateRibbonButton();
            this.btnMoveRight = this.Factory.CreateRibbonButton();
            this.btnMoveDown = this.Factory.CreateRibbonButton();
            this.btnMoveUp = this.Factory.CreateRibbonButton();
            this.btnMoveBlockDown = this.Factory.CreateRibbonButton();
            this.btnMoveBlockUp = this.Factory.CreateRibbonButton();
            this.separator1 = this.Factory.CreateRibbonSeparator();
            this.btnMoveOrg = this.Factory.CreateRibbonButton();
            this.groupMerge = this.Factory.CreateRibbonGroup();
            this.btnUndo = this.Factory.CreateRibbonButton();
            this.btnRedo = this.Factory.CreateRibbonButton();
            this.btnCopyDown = this.Factory.CreateRibbonButton();
            this.btnCopyUp = this.Factory.CreateRibbonButton();
            this.btnCopyDownBlock = this.Factory.CreateRibbonButton();
            this.btnCopyUpBlock = this.Factory.CreateRibbonButton();
            this.btnSave = this.Factory.CreateRibbonMenu();
            this.btnSaveSheet = this.Factory.CreateRibbonButton();
            this.btnSaveBook = this.Factory.CreateRibbonButton();
            this.groupExcelDiff = this.Factory.CreateRibbonGroup();
            this.btnDiff = this.Factory.CreateRibbonButton();
            this.btnExcelDiff = this.Factory.CreateRibbonButton();
            this.groupAbout = this.Factory.CreateRibbonGroup();
            this.btnUpdateCheck = this.Factory.CreateRibbonButton();
            this.btnAbout = this.Factory.CreateRibbonButton();
            this.tabExcelDiff.SuspendLayout();
            this.groupExcelDiffTool.SuspendLayout();
            this.groupPanelView.SuspendLayout();
            this.groupResultView.SuspendLayout();
            this.groupMove.SuspendLayout();
            this.groupMerge.SuspendLayout();
            this.groupExcelDiff.SuspendLayout();
            this.groupAbout.SuspendLayout();
            this.SuspendLayout();
            // 
            // tabExcelDiff
            // 
            this.tabExcelDiff.Groups.Add(this.groupExcelDiffTool);
            this.tabExcelDiff.Groups.Add(this.groupPanelView);
            this.tabExcelDiff.Groups.Add(this.groupResultView);
            this.tabExcelDiff.Groups.Add(this.groupMove);
            this.tabExcelDiff.Groups.Add(this.groupMerge);
            this.tabExcelDiff.Groups.Add(this.groupExcelDiff);
            this.tabExcelDiff.Groups.Add(this.groupAbout);
            resources.ApplyResources(this.tabExcelDiff, "tabExcelDiff");
            this.tabExcelDiff.Name = "tabExcelDiff";
            // 
            // groupExcelDiffTool
            // 
            this.groupExcelDiffTool.Items.Add(this.btnEnable);
            resources.ApplyResources(this.groupExcelDiffTool, "groupExcelDiffTool");
            this.groupExcelDiffTool.Name = "groupExcelDiffTool";
            // 
            // btnEnable
            // 
            this.btnEnable.ControlSize = Microsoft.Office.Core.RibbonControlSize.RibbonControlSizeLarge;
            this.btnEnable.Image = global::ExcelDiffTool.Properties.Resources.ExcelDiffTool32;
            resources.ApplyResources(this.btnEnable, "btnEnable");
            this.btnEnable.Name = "btnEnable";
            this.btnEnable.ShowImage = true;
            this.btnEnable.Click += new Microsoft.Office.Tools.Ribbon.RibbonControlEventHandler(this.btnEnable_Click);
            // 
            // groupPanelView
            // 
            this.groupPanelView.Items.Add(this.btnPaneLocation);
            this.groupPanelView.Items.Add(this.btnPaneDiff);
            resources.ApplyResources(this.groupPanelView, "groupPanelView");
            this.groupPanelView.Name = "groupPanelView";
            // 
            // btnPaneLocation
            // 
            this.btnPaneLocation.Checked = true;
            this.btnPaneLocation.ControlSize = Microsoft.Office.Core.RibbonControlSize.RibbonControlSizeLarge;
            this.btnPaneLocation.Image = global::ExcelDiffTool.Properties.Resources.PanelLocation;
            resources.ApplyResources(this.btnPaneLocation, "btnPaneLocation");
            this.btnPaneLocation.Name = "btnPaneLocation";
            this.btnPaneLocation.ShowImage = true;
            this.btnPaneLocation.Click += new Microsoft.Office.Tools.Ribbon.RibbonControlEventHandler(this.btnPaneLocation_Click);
            // 
            // btnPaneDiff
            // 
            this.btnPaneDiff.Checked = true;
            this.btnPaneDiff.ControlSize = Microsoft.Office.Core.RibbonControlSize.RibbonControlSizeLarge;
            this.btnPaneDiff.Image = global::ExcelDiffTool.Properties.Resources.PanelDiff;
            resources.ApplyResources(this.btnPaneDiff, "btnPaneDiff");
            this.btnPaneDiff.Name = "btnPaneDiff";
            this.btnPaneDiff.ShowImage = true;
            this.btnPaneDiff.Click += new Microsoft.Office.Tools.Ribbon.RibbonControlEventHandler(this.btnPaneDiff_Click);
            // 
            // groupResultView
            // 
            this.groupResultView.Items.Add(this.btnFile1);
            this.groupResultView.Items.Add(this.btnFile2);
            this.groupResultView.Items.Add(this.btnFile3);
            this.groupResultView.Items.Add(this.btnDiffView);
            this.groupResultView.Items.Add(this.btnAllView);
            resources.ApplyResources(this.groupResultView, "groupResultView");
            this.groupResultView.Name = "groupResultView";
            // 
            // btnFile1
            // 
            this.btnFile1.Checked = true;
            this.btnFile1.Image = global::ExcelDiffTool.Properties.Resources._1;
            resources.ApplyResources(this.btnFile1, "btnFile1");
            this.btnFile1.Name = "btnFile1";
            this.btnFile1.ShowImage = true;
            this.btnFile1.Click += new Microsoft.Office.Tools.Ribbon.RibbonControlEventHandler(this.btnFile1_Click);
            // 
            // btnFile2
            // 
            this.btnFile2.Checked = true;
            this.btnFile2.Image = global::ExcelDiffTool.Properties.Resources._2;
            resources.ApplyResources(this.btnFile2, "btnFile2");
            this.btnFile2.Name = "btnFile2";
            this.btnFile2.ShowImage = true;
            this.btnFile2.Click += new Microsoft.Office.Tools.Ribbon.RibbonControlEventHandler(this.btnFile1_Click);
            // 
            // btnFile3
            // 
            this.btnFile3.Checked = true;
            this.btnFile3.Image = global::ExcelDiffTool.Properties.Resources._3;
            resources.ApplyResources(this.btnFile3, "btnFile3");
            this.btnFile3.Name = "btnFile3";
            this.btnFile3.ShowImage = true;
            this.btnFile3.Click += new Microsoft.Office.Tools.Ribbon.RibbonControlEventHandler(this.btnFile1_Click);
            // 
            // btnDiffView
            // 
            this.btnDiffView.ControlSize = Microsoft.Office.Core.RibbonControlSize.RibbonControlSizeLarge;
            resources.ApplyResources(this.btnDiffView, "btnDiffView");
            this.btnDiffView.Name = "btnDiffView";
            this.btnDiffView.ShowImage = true;
            this.btnDiffView.Click += new Microsoft.Office.Tools.Ribbon.RibbonControlEventHandler(this.btnDiffView_Click);
            // 
            // btnAllView
            // 
            this.btnAllView.ControlSize = Microsoft.Office.Core.RibbonControlSize.RibbonControlSizeLarge;
            this.btnAllView.Image = global::ExcelDiffTool.Properties.Resources.All;
            resources.ApplyResources(this.btnAllView, "btnAllView");
            this.btnAllView.Name = "btnAllView";
            this.btnAllView.ShowImage = true;
            this.btnAllView.Click += new Microsoft.Office.Tools.Ribbon.RibbonControlEventHandler(this.btnAllView_Click);
            // 
            // groupMove
            // 
            this.groupMove.Items.Add(this.btnMoveLeft);
            this.groupMove.Items.Add(this.btnMoveRight);
            this.groupMove.Items.Add(this.btnMoveDown);
            this.groupMove.Items.Add(this.btnMoveUp);
            this.groupMove.Items.Add(this.btnMoveBlockDown);
            this.groupMove.Items.Add(this.btnMoveBlockUp);
            this.groupMove.Items.Add(this.separator1);
            this.groupMove.Items.Add(this.btnMoveOrg);
            resources.ApplyResources(this.groupMove, "groupMove");
            this.groupMove.Name = "groupMove";
            // 
            // btnMoveLeft
            // 
            this.btnMoveLeft.ControlSize = Microsoft.Office.Core.RibbonControlSize.RibbonControlSizeLarge;
            this.btnMoveLeft.Image = global::ExcelDiffTool.Properties.Resources.arrow_left;
            resources.ApplyResources(this.btnMoveLeft, "btnMoveLeft");
            this.btnMoveLeft.Name = "btnMoveLeft";
            this.btnMoveLeft.ShowImage = true;
            this.btnMoveLeft.Click += new Microsoft.Office.Tools.Ribbon.RibbonControlEventHandler(this.btnMoveLeft_Click);
            // 
            // btnMoveRight
            // 
            this.btnMoveRight.ControlSize = Microsoft.Office.Core.RibbonControlSize.RibbonControlSizeLarge;
            this.btnMoveRight.Image = global::ExcelDiffTool.Properties.Resources.arrow_right;
            resources.ApplyResources(this.btnMoveRight, "btnMoveRight");
            this.btnMoveRight.Name = "btnMoveRight";
            this.btnMoveRight.ShowImage = true;
            this.btnMoveRight.Click += new Microsoft.Office.Tools.Ribbon.RibbonControlEventHandler(this.btnMoveRight_Click);
            // 
            // btnMoveDown
            // 
            this.btnMoveDown.ControlSize = Microsoft.Office.Core.RibbonControlSize.RibbonControlSizeLarge;
            this.btnMoveDown.Image = global::ExcelDiffTool.Properties.Resources.arrow_down;
            resources.ApplyResources(this.btnMoveDown, "btnMoveDown");
            this.btnMoveDown.Name = "btnMoveDown";
            this.btnMoveDown.ShowImage = true;
            this.btnMoveDown.Click += new Microsoft.Office.Tools.Ribbon.RibbonControlEventHandler(this.btnMoveDown_Click);
            // 
            // btnMoveUp
            // 
            this.btnMoveUp.ControlSize = Microsoft.Office.Core.RibbonControlSize.RibbonControlSizeLarge;
            this.btnMoveUp.Image = global::ExcelDiffTool.Properties.Resources.arrow_up;
            resources.ApplyResources(this.btnMoveUp, "btnMoveUp");
            this.btnMoveUp.Name = "btnMoveUp";
            this.btnMoveUp.ShowImage = true;
            this.btnMoveUp.Click += new Microsoft.Office.Tools.Ribbon.RibbonControlEventHandler(this.btnMoveUp_Click);
            // 
            // btnMoveBlockDown
            // 
            this.btnMoveBlockDown.ControlSize = Microsoft.Office.Core.RibbonControlSize.RibbonControlSizeLarge;
            this.btnMoveBlockDown.Image = global::ExcelDiffTool.Properties.Resources.MoveBlockDown;
            resources.ApplyResources(this.btnMoveBlockDown, "btnMoveBlockDown");
            this.btnMoveBlockDown.Name = "btnMoveBlockDown";
            this.btnMoveBlockDown.ShowImage = true;
            this.btnMoveBlockDown.Click += new Microsoft.Office.Tools.Ribbon.RibbonControlEventHandler(this.btnMoveBlockDown_Click);
            // 
            // btnMoveBlockUp
            // 
            this.btnMoveBlockUp.ControlSize = Microsoft.Office.Core.RibbonControlSize.RibbonControlSizeLarge;
            this.btnMoveBlockUp.Image = global::ExcelDiffTool.Properties.Resources.MoveBlockUp;
            resources.ApplyResources(this.btnMoveBlockUp, "btnMoveBlockUp");
            this.btnMoveBlockUp.Name = "btnMoveBlockUp";
            this.btnMoveBlockUp.ShowImage = true;
            this.btnMoveBlockUp.Click += new Microsoft.Office.Tools.Ribbon.RibbonControlEventHandler(this.btnMoveBlockUp_Click);
            // 
            // separator1
            // 
            this.separator1.Name = "separator1";
            // 
            // btnMoveOrg
            // 
            this.btnMoveOrg.ControlSize = Microsoft.Office.Core.RibbonControlSize.RibbonControlSizeLarge;
            this.btnMoveOrg.Image = global::ExcelDiffTool.Properties.Resources.MoveOrg;
            resources.ApplyResources(this.btnMoveOrg, "btnMoveOrg");
            this.btnMoveOrg.Name = "btnMoveOrg";
            this.btnMoveOrg.ShowImage = true;
            this.btnMoveOrg.Click += new Microsoft.Office.Tools.Ribbon.RibbonControlEventHandler(this.btnMoveOrg_Click);
            // 
            // groupMerge
            // 
            this.groupMerge.Items.Add(this.btnUndo);
            this.groupMerge.Items.Add(this.btnRedo);
            this.groupMerge.Items.Add(this.btnCopyDown);
            this.groupMerge.Items.Add(this.btnCopyUp);
            this.groupMerge.Items.Add(this.btnCopyDownBlock);
            this.groupMerge.Items.Add(this.btnCopyUpBlock);
            this.groupMerge.Items.Add(this.btnSave);
            resources.ApplyResources(this.groupMerge, "groupMerge");
            this.groupMerge.Name = "groupMerge";
            // 
            // btnUndo
            // 
            this.btnUndo.Image = global::ExcelDiffTool.Properties.Resources.undo1;
            resources.ApplyResources(this.btnUndo, "btnUndo");
            this.btnUndo.Name = "btnUndo";
            this.btnUndo.ShowImage = true;
            this.btnUndo.Click += new Microsoft.Office.Tools.Ribbon.RibbonControlEventHandler(this.btnUndo_Click);
            // 
            // btnRedo
            // 
            this.btnRedo.Image = global::ExcelDiffTool.Properties.Resources.redo1;
            resources.ApplyResources(this.btnRedo, "btnRedo");
            this.btnRedo.Name = "btnRedo";
            this.btnRedo.ShowImage = true;
            this.btnRedo.Click += new Microsoft.Office.Tools.Ribbon.RibbonControlEventHandler(this.btnRedo_Click);
            // 
            // btnCopyDown
            // 
            this.btnCopyDown.ControlSize = Microsoft.Office.Core.RibbonControlSize.RibbonControlSizeLarge;
            this.btnCopyDown.Image = global::ExcelDiffTool.Properties.Resources.CopyDown;
            resources.ApplyResources(this.btnCopyDown, "btnCopyDown");
            this.btnCopyDown.Name = "btnCopyDown";
            this.btnCopyDown.ShowImage = true;
            this.btnCopyDown.Click += new Microsoft.Office.Tools.Ribbon.RibbonControlEventHandler(this.btnCopyDown_Click);
            // 
            // btnCopyUp
            // 
            this.btnCopyUp.ControlSize = Microsoft.Office.Core.RibbonControlSize.RibbonControlSizeLarge;
            this.btnCopyUp.Image = global::ExcelDiffTool.Properties.Resources.CopyUp;
            resources.ApplyResources(this.btnCopyUp, "btnCopyUp");
            this.btnCopyUp.Name = "btnCopyUp";
            this.btnCopyUp.ShowImage = true;
            this.btnCopyUp.Click += new Microsoft.Office.Tools.Ribbon.RibbonControlEventHandler(this.btnCopyUp_Click);
            // 
            // btnCopyDownBlock
            // 
            this.btnCopyDownBlock.ControlSize = Microsoft.Office.Core.RibbonControlSize.RibbonControlSizeLarge;
            this.btnCopyDownBlock.Image = global::ExcelDiffTool.Properties.Resources.CopyDownBlock;
            resources.ApplyResources(this.btnCopyDownBlock, "btnCopyDownBlock");
            this.btnCopyDownBlock.Name = "btnCopyDownBlock";
            this.btnCopyDownBlock.ShowImage = true;
            this.btnCopyDownBlock.Click += new Microsoft.Office.Tools.Ribbon.RibbonControlEventHandler(this.btnCopyDownBlock_Click);
            // 
            // btnCopyUpBlock
            // 
            this.btnCopyUpBlock.ControlSize = Microsoft.Office.Core.RibbonControlSize.RibbonControlSizeLarge;
            this.btnCopyUpBlock.Image = global::ExcelDiffTool.Properties.Resources.CopyUpBlock;
            resources.ApplyResources(this.btnCopyUpBlock, "btnCopyUpBlock");
            this.btnCopyUpBlock.Name = "btnCopyUpBlock";
            this.btnCopyUpBlock.ShowImage = true;
            this.btnCopyUpBlock.Click += new Microsoft.Office.Tools.Ribbon.RibbonControlEventHandler(this.btnCopyUpBlock_Click);
            // 
            // btnSave
            // 
            this.btnSave.ControlSize = Microsoft.Office.Core.RibbonControlSize.RibbonControlSizeLarge;
            this.btnSave.Dynamic = true;
            this.btnSave.Image = global::ExcelDiffTool.Properties.Resources.save2;
            this.btnSave.Items.Add(this.btnSaveSheet);
            this.btnSave.Items.Add(this.btnSaveBook);
            this.btnSave.ItemSize = Microsoft.Office.Core.RibbonControlSize.RibbonControlSizeLarge;
            resources.ApplyResources(this.btnSave, "btnSave");
            this.btnSave.Name = "btnSave";
            this.btnSave.ShowImage = true;
            // 
            // btnSaveSheet
            // 
            this.btnSaveSheet.ControlSize = Microsoft.Office.Core.RibbonControlSize.RibbonControlSizeLarge;
            this.btnSaveSheet.Image = global::ExcelDiffTool.Properties.Resources.SaveSheet;
            resources.ApplyResources(this.btnSaveSheet, "btnSaveSheet");
            this.btnSaveSheet.Name = "btnSaveSheet";
            this.btnSaveSheet.ShowImage = true;
            this.btnSaveSheet.Click += new Microsoft.Office.Tools.Ribbon.RibbonControlEventHandler(this.btnSaveSheet_Click);
            // 
            // btnSaveBook
            // 
            this.btnSaveBook.ControlSize = Microsoft.Office.Core.RibbonControlSize.RibbonControlSizeLarge;
            this.btnSaveBook.Image = global::ExcelDiffTool.Properties.Resources.SaveBook;
            resources.ApplyResources(this.btnSaveBook, "btnSaveBook");
            this.btnSaveBook.Name = "btnSaveBook";
            this.btnSaveBook.ShowImage = true;
            this.btnSaveBook.Click += new Microsoft.Office.Tools.Ribbon.RibbonControlEventHandler(this.btnSaveBook_Click);
            // 
            // groupExcelDiff
            // 
            this.groupExcelDiff.Items.Add(this.btnDiff);
            this.groupExcelDiff.Items.Add(this.btnExcelDiff);
            resources.ApplyResources(this.groupExcelDiff, "groupExcelDiff");
            this.groupExcelDiff.Name = "groupExcelDiff";
            // 
            // btnDiff
            // 
            this.btnDiff.ControlSize = Microsoft.Office.Core.RibbonControlSize.RibbonControlSizeLarge;
            this.btnDiff.Image = global::ExcelDiffTool.Properties.Resources.AllPage;
            resources.ApplyResources(this.btnDiff, "btnDiff");
            this.btnDiff.Name = "btnDiff";
            this.btnDiff.ShowImage = true;
            this.btnDiff.Click += new Microsoft.Office.Tools.Ribbon.RibbonControlEventHandler(this.btnReDiff_Click);
            // 
            // btnExcelDiff
            // 
            this.btnExcelDiff.ControlSize = Microsoft.Office.Core.RibbonControlSize.RibbonControlSizeLarge;
            resources.ApplyResources(this.btnExcelDiff, "btnExcelDiff");
            this.btnExcelDiff.Name = "btnExcelDiff";
            this.btnExcelDiff.ShowImage = true;
            this.btnExcelDiff.Click += new Microsoft.Office.Tools.Ribbon.RibbonControlEventHandler(this.btnDiffAll_Click);
            // 
            // groupAbout
            // 
            this.groupAbout.Items.Add(this.btnUpdateCheck);
            this.groupAbout.Items.Add(this.btnAbout);
            resources.ApplyResources(this.groupAbout, "groupAbout");
            this.groupAbout.Name = "groupAbout";
            // 
            // btnUpdateCheck
            // 
            this.btnUpdateCheck.ControlSize = Microsoft.Office.Core.RibbonControlSize.RibbonControlSizeLarge;
            this.btnUpdateCheck.Image = global::ExcelDiffTool.Properties.Resources.update;
            resources.ApplyResources(this.btnUpdateCheck, "btnUpdateCheck");
            this.btnUpdateCheck.Name = "btnUpdateCheck";
            this.btnUpdateCheck.ShowImage = true;
            this.btnUpdateCheck.Click += new Microsoft.Office.Tools.Ribbon.RibbonControlEventHandler(this.btnUpdateCheck_Click);
            // 
            // btnAbout
            // 
            this.btnAbout.ControlSize = Microsoft.Office.Core.RibbonControlSize.RibbonControlSizeLarge;
            this.btnAbout.Image = global::ExcelDiffTool.Properties.Resources.information;
            resources.ApplyResources(this.btnAbout, "btnAbout");
            this.btnAbout.Name = "btnAbout";
            this.btnAbout.ShowImage = true;
            this.btnAbout.Click += new Microsoft.Office.Tools.Ribbon.RibbonControlEventHandler(this.btnAbout_Click);
            // 
            // Ribbon1
            // 
            this.Name = "Ribbon1";
            this.RibbonType = "Microsoft.Excel.Workbook";
            this.Tabs.Add(this.tabExcelDiff);
            this.Close += new System.EventHandler(this.Ribbon1_Close);
            this.Load += new Microsoft.Office.Tools.Ribbon.RibbonUIEventHandler(this.Ribbon1_Load);
            this.tabExcelDiff.ResumeLayout(false);
            this.tabExcelDiff.PerformLayout();
            this.groupExcelDiffTool.ResumeLayout(false);
            this.groupExcelDiffTool.PerformLayout();
            this.groupPanelView.ResumeLayout(false);
            this.groupPanelView.PerformLayout();
            this.groupResultView.ResumeLayout(false);
            this.groupResultView.PerformLayout();
            this.groupMove.ResumeLayout(false);
            this.groupMove.PerformLayout();
            this.groupMerge.ResumeLayout(false);
            this.groupMerge.PerformLayout();
            this.groupExcelDiff.ResumeLayout(false);
            this.groupExcelDiff.PerformLayout();
            this.groupAbout.ResumeLayout(false);
            this.groupAbout.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        internal Microsoft.Office.Tools.Ribbon.RibbonTab tabExcelDiff;
        internal Microsoft.Office.Tools.Ribbon.RibbonGroup groupResultView;
        internal Microsoft.Office.Tools.Ribbon.RibbonGroup groupMove;
        internal Microsoft.Office.Tools.Ribbon.RibbonSeparator separator1;
        internal Microsoft.Office.Tools.Ribbon.RibbonGroup groupExcelDiff;
        internal Microsoft.Office.Tools.Ribbon.RibbonGroup groupPanelView;
        internal Microsoft.Office.Tools.Ribbon.RibbonGroup groupAbout;
        internal Microsoft.Office.Tools.Ribbon.RibbonGroup groupMerge;
        internal Microsoft.Office.Tools.Ribbon.RibbonGroup groupExcelDiffTool;
        internal Microsoft.Office.Tools.Ribbon.RibbonToggleButton btnEnable;
        internal Microsoft.Office.Tools.Ribbon.RibbonToggleButton btnPaneLocation;
        internal Microsoft.Office.Tools.Ribbon.RibbonToggleButton btnPaneDiff;
        internal Microsoft.Office.Tools.Ribbon.RibbonToggleButton btnFile1;
        internal Microsoft.Office.Tools.Ribbon.RibbonToggleButton btnFile2;
        internal Microsoft.Office.Tools.Ribbon.RibbonToggleButton btnFile3;
        internal Microsoft.Office.Tools.Ribbon.RibbonButton btnDiffView;
        internal Microsoft.Office.Tools.Ribbon.RibbonButton btnAllView;
        internal Microsoft.Office.Tools.Ribbon.RibbonButton btnMoveLeft;
        internal Microsoft.Office.Tools.Ribbon.RibbonButton btnMoveRight;
        internal Microsoft.Office.Tools.Ribbon.RibbonButton btnMoveDown;
        internal Microsoft.Office.Tools.Ribbon.RibbonButton btnMoveUp;
        internal Microsoft.Office.Tools.Ribbon.RibbonButton btnMoveBlockDown;
        internal Microsoft.Office.Tools.Ribbon.RibbonButton btnMoveBlockUp;
        internal Microsoft.Office.Tools.Ribbon.RibbonButton btnMoveOrg;
        internal Microsoft.Office.Tools.Ribbon.RibbonButton btnUndo;
        internal Microsoft.Office.Tools.Ribbon.RibbonButton btnRedo;
        internal Microsoft.Office.Tools.Ribbon.RibbonButton btnCopyDown;
        internal Microsoft.Office.Tools.Ribbon.RibbonButton btnCopyUp;
        internal Microsoft.Office.Tools.Ribbon.RibbonButton btnCopyDownBlock;
        internal Microsoft.Office.Tools.Ribbon.RibbonButton btnCopyUpBlock;
        internal Microsoft.Office.Tools.Ribbon.RibbonMenu btnSave;
        internal Microsoft.Office.Tools.Ribbon.RibbonButton btnSaveSheet;
        internal Microsoft.Office.Tools.Ribbon.RibbonButton btnSaveBook;
        internal Microsoft.Office.Tools.Ribbon.RibbonButton btnDiff;
        internal Microsoft.Office.Tools.Ribbon.RibbonButton btnExcelDiff;
        internal Microsoft.Office.Tools.Ribbon.RibbonButton btnUpdateCheck;
        internal Microsoft.Office.Tools.Ribbon.RibbonButton btnAbout;
    }
}
