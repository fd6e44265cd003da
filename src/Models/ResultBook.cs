/*
 * Wraps an Excel workbook of comparison results and exposes its state as bindable properties that
 * raise PropertyChanged. The constructor builds one ResultSheet per visible result sheet, and
 * every one of them shares the same undo/redo controller and the same two task panes. SetSheet
 * chooses the active ResultSheet and copies its state into this object's properties. The command
 * methods pass the call on to that active sheet, so they expect SetSheet to have selected a result
 * sheet first. ReDiff reruns the comparison and swaps in the new sheets, and Dispose writes the
 * pane and enable flags back to user settings.
 */
using ExcelDiff.Models;
using ExcelDiff.Views;
using ExcelDiffCmn;
using ExcelDiffCmn.Enums;
using ExcelDiffTool.Extentions;
using ExcelDiffTool.Properties;
using ExcelDiffTool.View;
using ExcelDiffTool.Views;
using Microsoft.Office.Interop.Excel;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace ExcelDiffTool.Models
{
	public class ResultBook : INotifyPropertyChanged, IDisposable
	{
		private Microsoft.Office.Interop.Excel.Application excel;
		public Workbook Book;

		/// <summary>
		/// Keyed by sheet name and kept in tab order, so ReDiff can put a rebuilt sheet back at its
		/// old position.
		/// </summary>
		private OrderedDictionary<string, ResultSheet> resultSheets = new OrderedDictionary<string, ResultSheet>();
		/// <summary>
		/// These three flags start from the saved user settings and are written back in Dispose.
		/// </summary>
		private bool flagEnable = Settings.Default.ExcelDiffEnable;
		private bool flagViewPaneDiff = Settings.Default.panelDiff;
		private bool flagViewPaneLocation = Settings.Default.panelLocation;
		/// <summary>
		/// Mirrors of the active sheet's view flags, refreshed by ResultSheet_PropertyChanged.
		/// </summary>
		private bool flagViewFile1 = true;
		private bool flagViewFile2 = true;
		private bool flagViewFile3 = true;
		private bool canMoveOrg;
		private bool canCopyUp;
		private bool canCopyDown;
		private string canMoveOrgReason;
		private string canCopyUpReason;
		private string canCopyDownReason;

		private bool canSaveSheet;
		private bool canSaveBook;
		private bool canExcelDiff;

		private bool threeWay;

		private bool canUndo;
		private bool canRedo;

		private bool canMerge = true;

		/// <summary>
		/// One controller is shared by all sheets. ReDiff replaces it and hands the new one to each
		/// sheet.
		/// </summary>
		private UndoRedoControler undoRedo;
		private CustomTaskPaneDiff diffPanel;
		private CustomTaskPaneLocation locationPanel;
		/// <summary>
		/// The currently active result sheet. It is null until SetSheet receives a result sheet,
		/// and again after it receives any other sheet.
		/// </summary>
		private ResultSheet resultSheet;

		/// <summary>
		/// Handed to the active sheet's MoveOrg.
		/// </summary>
		private OriginalBookManager bookManager = new OriginalBookManager();

		public ResultBook(Workbook book)
		{
			excel = book.Application;
			Book = book;
			undoRedo = new UndoRedoControler();
			// These handlers keep CanUndo and CanRedo in step with the controller.
			undoRedo.CanUndoChange += UndoRedo_CanUndoChange;
			undoRedo.CanRedoChange += UndoRedo_CanRedoChange;


			locationPanel = new CustomTaskPaneLocation();
			// A pane starts visible only when its own flag and FlagEnable are both true.
			locationPanel.Visible = this.FlagViewPaneLocation & this.FlagEnable;
			diffPanel = new CustomTaskPaneDiff();
			diffPanel.Visible = this.FlagViewPaneDiff & this.FlagEnable;

			// Only visible sheets that IsResult accepts are registered, so SetSheet can look up
			// only these names.
			foreach (_Worksheet sheet in book.Worksheets.Cast<_Worksheet>())
			{
				if (sheet.Visible == XlSheetVisibility.xlSheetVisible && sheet.IsResult())
				{
					resultSheets.Add(sheet.Name, new ResultSheet(sheet, this.undoRedo, this.locationPanel, this.diffPanel));
				}
			}
			string path = Path.Combine(Reg.GetPath(), "ExcelDiff.exe");
			// Detailed comparison is offered only when ExcelDiff.exe exists in the directory that
			// Reg.GetPath returns.
			this.CanExcelDiff = File.Exists(path);
		}

		/// <summary>
		/// 表示状態を変更した場合に発生。
		/// </summary>
		public event PropertyChangedEventHandler PropertyChanged;




		#region プロパティ
		/// <summary>
		/// ExcelDiffToolを使用可能であるか
		/// </summary>
		public bool FlagEnable
		{
			get
			{
				return flagEnable;
			}
			set
			{
				// Like every setter here, it returns early when the value is unchanged, so
				// PropertyChanged fires only on a real change.
				if (this.flagEnable == value)
					return;
				this.flagEnable = value;
				OnPropertyChanged("FlagEnable");
				// Enabling shows each pane according to its saved flag. Disabling hides both panes
				// but leaves the flags alone, so enabling again brings back the previous layout.
				if (value)
				{
					this.SetVisibleLocationPane(this.FlagViewPaneLocation);
					this.SetVisibleDiffPane(this.FlagViewPaneDiff);
				}
				else
				{
					this.SetVisibleLocationPane(false);
					this.SetVisibleDiffPane(false);
				}
			}
		}


		/// <summary>
		/// 詳細パネルを表示するか
		/// </summary>
		public bool FlagViewPaneDiff
		{
			get
			{
				return flagViewPaneDiff;
			}
			set
			{
				if (this.flagViewPaneDiff == value)
					return;
				// Only the flag is stored here. Pane visibility changes through SetVisibleDiffPane
				// or FlagEnable.
				this.flagViewPaneDiff = value;
				OnPropertyChanged("FlagViewPaneDiff");
			}
		}


		/// <summary>
		/// ロケーションパネルを表示するか
		/// </summary>
		public bool FlagViewPaneLocation
		{
			get
			{
				return flagViewPaneLocation;
			}
			set
			{
				if (this.flagViewPaneLocation == value)
					return;
				this.flagViewPaneLocation = value;
				OnPropertyChanged("FlagViewPaneLocation");
			}
		}
		public bool FlagViewFile1
		{
			get
			{
				return flagViewFile1;
			}
			set
			{
				if (this.flagViewFile1 == value)
					return;
				this.flagViewFile1 = value;
				OnPropertyChanged("FlagViewFile1");
			}
		}
		public bool FlagViewFile2
		{
			get
			{
				return flagViewFile2;
			}
			set
			{
				if (this.flagViewFile2 == value)
					return;
				this.flagViewFile2 = value;
				OnPropertyChanged("FlagViewFile2");
			}
		}
		public bool FlagViewFile3
		{
			get
			{
				return flagViewFile3;
			}
			set
			{
				if (this.flagViewFile3 == value)
					return;
				this.flagViewFile3 = value;
				OnPropertyChanged("FlagViewFile3");
			}
		}


		/// <summary>
		/// 元に戻す可能か
		/// </summary>
		public bool CanMoveOrg
		{
			get
			{
				return canMoveOrg;
			}
			set
			{
				if (this.canMoveOrg == value)
					return;
				this.canMoveOrg = value;
				OnPropertyChanged("CanMoveOrg");
			}
		}
		/// <summary>
		/// 上に貼付可能か
		/// </summary>
		public bool CanCopyUp
		{
			get
			{
				return canCopyUp;
			}
			set
			{
				if (this.canCopyUp == value)
					return;
				this.canCopyUp = value;
				OnPropertyChanged("CanCopyUp");
			}
		}
		/// <summary>
		/// 下に貼付可能か
		/// </summary>
		public bool CanCopyDown
		{
			get
			{
				return canCopyDown;
			}
			set
			{
				if (this.canCopyDown == value)
					return;
				this.canCopyDown = value;
				OnPropertyChanged("CanCopyDown");
			}
		}

		/// <summary>
		/// 元に戻せない理由
		/// </summary>
		public string CanMoveOrgReason
		{
			get
			{
				return canMoveOrgReason;
			}
			set
			{
				if (this.canMoveOrgReason == value)
					return;
				this.canMoveOrgReason = value;
				OnPropertyChanged("CanMoveOrgReason");
			}
		}
		/// <summary>
		/// 上に貼付できない理由
		/// </summary>
		public string CanCopyUpReason
		{
			get
			{
				return canCopyUpReason;
			}
			set
			{
				if (this.canCopyUpReason == value)
					return;
				this.canCopyUpReason = value;
				OnPropertyChanged("CanCopyUpReason");
			}
		}
		/// <summary>
		/// 下に貼付できない理由
		/// </summary>
		public string CanCopyDownReason
		{
			get
			{
				return canCopyDownReason;
			}
			set
			{
				if (this.canCopyDownReason == value)
					return;
				this.canCopyDownReason = value;
				OnPropertyChanged("CanCopyDownReason");
			}
		}



		/// <summary>
		/// シートをマージ可能かどうか
		/// </summary>
		public bool CanSaveSheet
		{
			get
			{
				return canSaveSheet;
			}
			// This is set only when the active sheet's state is mirrored.
			private set
			{
				if (this.canSaveSheet == value)
					return;
				this.canSaveSheet = value;
				OnPropertyChanged("CanSaveSheet");
			}
		}
		/// <summary>
		/// ブックをマージ可能かどうか
		/// </summary>
		public bool CanSaveBook
		{
			get
			{
				return canSaveBook;
			}
			private set
			{
				if (this.canSaveBook == value)
					return;
				this.canSaveBook = value;
				OnPropertyChanged("CanSaveBook");
			}
		}
		/// <summary>
		/// 詳細比較が可能かどうか
		/// </summary>
		public bool CanExcelDiff
		{
			get
			{
				return canExcelDiff;
			}
			set
			{
				if (this.canExcelDiff == value)
					return;
				this.canExcelDiff = value;
				OnPropertyChanged("CanExcelDiff");
			}
		}



		/// <summary>
		/// スリーウェイマージか
		/// </summary>
		public bool ThreeWay
		{
			get
			{
				return threeWay;
			}
			set
			{
				if (this.threeWay == value)
					return;
				this.threeWay = value;
				OnPropertyChanged("ThreeWay");
			}
		}





		/// <summary>
		/// 元に戻す可能かどうか
		/// </summary>
		public bool CanUndo
		{
			get
			{
				return canUndo;
			}
			set
			{
				if (this.canUndo == value)
					return;
				this.canUndo = value;
				OnPropertyChanged("CanUndo");
			}
		}
		/// <summary>
		/// やり直し可能かどうか
		/// </summary>
		public bool CanRedo
		{
			get
			{
				return canRedo;
			}
			set
			{
				if (this.canRedo == value)
					return;
				this.canRedo = value;
				OnPropertyChanged("CanRedo");
			}
		}
		public bool CanMerge
		{
			get
			{
				return canMerge;
			}
			set
			{
				if (this.canMerge == value)
					return;
				this.canMerge = value;
				OnPropertyChanged("CanMerge");
			}
		}
		#endregion


		/// <summary>
		/// 終了処理
		/// </summary>
		public void Dispose()
		{
			// The enable and pane flags are saved so the next session starts with the same layout.
			Settings.Default.ExcelDiffEnable = this.FlagEnable;
			Settings.Default.panelDiff = this.FlagViewPaneDiff;
			Settings.Default.panelLocation = this.FlagViewPaneLocation;

			Settings.Default.Save();

			// Handlers are detached before the controller reference is dropped.
			this.undoRedo.CanRedoChange -= UndoRedo_CanRedoChange;
			this.undoRedo.CanUndoChange -= UndoRedo_CanUndoChange;
			this.undoRedo = null;


			// Each sheet is disposed before the panes it was given.
			foreach (var v in this.resultSheets)
			{
				v.Value.Dispose();
			}
			this.resultSheets.Clear();

			this.locationPanel.Dispose();
			this.diffPanel.Dispose();

		}

		/// <summary>
		/// シートを追加
		/// </summary>
		/// <param name="sheet"></param>
		public void SetSheet(_Worksheet sheet)
		{
			// The previous sheet is deactivated and unsubscribed, so its later changes no longer
			// reach this object's properties.
			if (this.resultSheet != null)
			{
				this.resultSheet.Deactivate();
				this.resultSheet.PropertyChanged -= ResultSheet_PropertyChanged;
				this.resultSheet = null;
			}
			// For a null or non-result sheet, resultSheet stays null and the mirrored properties
			// keep their last values.
			if (sheet != null && sheet.IsResult() == true)
			{
				this.resultSheet = this.resultSheets[sheet.Name];
				this.resultSheet.Activate();
				this.resultSheet.PropertyChanged += ResultSheet_PropertyChanged;
				// The handler is called directly so the properties match the new sheet at once,
				// without waiting for its first change.
				ResultSheet_PropertyChanged(null, null);
			}
		}

		private void ResultSheet_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			this.FlagViewFile1 = this.resultSheet.FlagViewFile1;
			this.FlagViewFile2 = this.resultSheet.FlagViewFile2;
			this.FlagViewFile3 = this.resultSheet.FlagViewFile3;

			this.CanMoveOrg = this.resultSheet.CanMoveOrg;
			this.CanMoveOrgReason = this.resultSheet.CanMoveOrgReason;
			this.CanCopyUp = this.resultSheet.CanCopyUp;
			this.CanCopyUpReason = this.resultSheet.CanCopyUpReason;
			this.CanCopyDown = this.resultSheet.CanCopyDown;
			this.CanCopyDownReason = this.resultSheet.CanCopyDownReason;

			this.ThreeWay = this.resultSheet.ThreeWay;

			this.CanSaveSheet = this.resultSheet.CanSaveSheet;
			// This covers every registered sheet. For example, with three sheets where only the
			// second can save, CanSaveBook is true. It is recomputed only when the active sheet
			// raises a change.
			this.CanSaveBook = this.resultSheets.Any(a => a.Value.CanSaveSheet);
		}

		/// <summary>
		/// Sets the pane's visibility directly, whatever FlagViewPaneDiff holds.
		/// </summary>
		internal void SetVisibleDiffPane(bool visible)
		{
			this.diffPanel.Visible = visible;
		}
		internal void SetVisibleLocationPane(bool visible)
		{
			this.locationPanel.Visible = visible;
		}

		/// <summary>
		/// Like the forwarding methods below it, this uses resultSheet and so needs a result sheet
		/// to be active.
		/// </summary>
		internal void SetViewFile(bool file1, bool file2, bool file3)
		{
			this.resultSheet.SetViewFile(file1, file2, file3);

		}

		internal void CopyDownBlock()
		{
			this.resultSheet.CopyDownBlock();
		}



		internal void ClearFilter()
		{
			this.resultSheet.ClearFilter();
		}



		internal void SetChangeOnly()
		{
			this.resultSheet.SetChangeOnly();
		}



		internal void MoveOrg()
		{
			this.resultSheet.MoveOrg(this.bookManager);
		}

		internal void MoveLeft()
		{
			this.resultSheet.MoveLeft();
		}

		internal void MoveRight()
		{
			this.resultSheet.MoveRight();
		}

		internal void MoveUp()
		{
			this.resultSheet.MoveUp();
		}

		internal void MoveDown()
		{
			this.resultSheet.MoveDown();
		}

		internal void MoveBlockUp()
		{
			this.resultSheet.MoveBlockUp();
		}

		internal void MoveBlockDown()
		{
			this.resultSheet.MoveBlockDown();
		}

		internal void CopyUp()
		{
			this.resultSheet.CopyUp();
		}

		internal void CopyUpBlock()
		{
			this.resultSheet.CopyUpBlock();
		}

		internal void CopyDown()
		{
			this.resultSheet.CopyDown();
		}

		internal void Redo()
		{
			// Does nothing when there is nothing to redo.
			if (!this.undoRedo.CanRedo)
			{
				return;
			}
			this.undoRedo.Redo();
		}

		internal void Undo()
		{
			if (!this.undoRedo.CanUndo)
			{
				return;
			}
			this.undoRedo.Undo();
		}

		private void UndoRedo_CanRedoChange(object sender, EventArgs e)
		{
			this.CanRedo = this.undoRedo.CanRedo;
		}

		private void UndoRedo_CanUndoChange(object sender, EventArgs e)
		{
			this.CanUndo = this.undoRedo.CanUndo;
		}

		internal void MergeSheet()
		{
			// Uses the cached CanSaveSheet that was mirrored from the active sheet.
			if (!this.CanSaveSheet)
			{
				return;
			}
			this.resultSheet.SaveSheet();
		}

		internal void MergeBook()
		{
			if (!this.CanSaveBook)
			{
				return;
			}
			MargeBookManager manager = new MargeBookManager();
			// Only sheets whose CanSaveSheet is true are passed to the merge.
			manager.MergeSheets(this.resultSheets.Values.Where(a => a.CanSaveSheet).ToArray());
		}

		/// <summary>
		/// ExcelDiffを起動して再比較する
		/// </summary>
		public void ReDiff()
		{
			// In an unlicensed setup the license dialog is shown, and choosing Cancel aborts the
			// rediff.
			if (!Reg.IsProduct())
			{
				using (LicenseDialog dialog = new LicenseDialog())
				{
					if (dialog.ShowDialog() == DialogResult.Cancel)
					{
						return;
					}
				}
			}
			OptionListModel models = OptionListModel.GetInstance();
			// Selects the option whose name matches the one stored in the sheet. If no option
			// matches, the current option is left unchanged.
			var option = models.List.Where(a => a.Name == resultSheet.GetOptionName()).FirstOrDefault();
			if (option != null)
			{
				models.CurrentItem = option;
			}

			// The project model holds a page for every result sheet, but only the page named after
			// the active sheet stays selected.
			var projectModel = getProjectModel();
			// 呼び出し元のシートだけチェックを付ける
			projectModel.Pages.ToList().ForEach(a => a.Selected = a.PageName == resultSheet.Name);

			// The temporary result file takes a random name plus the book's own extension. For
			// example, a .xlsx book gives something like "k3j2x9ab.q1w" + ".xlsx" in the temp
			// folder.
			projectModel.ResultFileName = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName()) + Path.GetExtension(Book.FullName);
			projectModel.ResultFileOpenOption = false;
			// Remote requests are accepted while the project form runs modally and refused again
			// once it closes.
			excel.IgnoreRemoteRequests = false;
			new ProjectForm() { ExitOnFinishProcess = true, StartPosition = FormStartPosition.CenterScreen, Model = projectModel }.ShowDialog();
			excel.IgnoreRemoteRequests = true;
			// If the form produced no result file, for example because it was cancelled, the book
			// is left unchanged.
			if (File.Exists(projectModel.ResultFileName) == true)
			{
				// Events, screen updates and alerts stay off during the swap, and the finally
				// block turns them back on.
				excel.EnableEvents = false;// 更新しない
				excel.ScreenUpdating = false;// 描写しない
				excel.DisplayAlerts = false;

				Workbook resultBook = null;
				try
				{
					resultBook = excel.Workbooks.Open(
						projectModel.ResultFileName
						, System.Type.Missing
						, System.Type.Missing
						, System.Type.Missing
						, System.Type.Missing
						, System.Type.Missing
						, System.Type.Missing
						, System.Type.Missing
						, System.Type.Missing
						, System.Type.Missing
						, System.Type.Missing
						, System.Type.Missing
						, System.Type.Missing
						, System.Type.Missing
						, System.Type.Missing);

					// Each visible sheet in the new result replaces the sheet with the same name
					// in this book. Sheets with no match are skipped.
					foreach (var resultWs in resultBook.Worksheets.Cast<_Worksheet>())
					{
						// 表示されている時だけ
						if (resultWs.Visible == XlSheetVisibility.xlSheetVisible)
						{
							// ターゲットシートを検索
							var targetSheet = Book.Worksheets.Cast<_Worksheet>().Where(a => a.Name == resultWs.Name).FirstOrDefault();
							if (targetSheet != null)
							{
								// The old sheet is renamed to eight hex characters from a new GUID
								// so the copy can take the original name. The copy is placed
								// before it, and the old sheet is then found by its temporary name
								// and deleted.
								targetSheet.Name = Guid.NewGuid().ToString("N").Substring(0, 8);
								resultWs.Copy(targetSheet, System.Type.Missing);// 結果ブックからコピー
								_Worksheet moveSheet = Book.Worksheets.Cast<_Worksheet>()
									.Where(a => a.Name == targetSheet.Name)
									.FirstOrDefault();
								if (moveSheet != null)
								{
									moveSheet.DeleteRetry();
								}
								// レイアウトが壊れるのでムーブしない

								// タブの場所は維持
								int index = this.resultSheets.IndexOfKey(resultWs.Name);

								// Undo一旦リセット
								this.undoRedo.CanUndoChange -= UndoRedo_CanUndoChange;
								// The old undo history refers to the sheet being replaced, so a
								// fresh controller is created, given to every sheet, and CanUndo
								// and CanRedo are cleared.
								this.undoRedo.CanRedoChange -= UndoRedo_CanRedoChange;
								this.undoRedo = new UndoRedoControler();
								this.undoRedo.CanUndoChange += UndoRedo_CanUndoChange;
								this.undoRedo.CanRedoChange += UndoRedo_CanRedoChange;

								this.resultSheets.ToList().ForEach(a => a.Value.undoRedo = this.undoRedo);
								this.CanUndo = false;
								this.CanRedo = false;

								// Removing and then inserting at the saved index keeps the
								// dictionary in the same order as the tabs.
								this.resultSheets.Remove(resultWs.Name);

								this.resultSheets.Insert(index, resultWs.Name, new ResultSheet((_Worksheet)Book.Worksheets[resultWs.Name], undoRedo, locationPanel, diffPanel));

								// The rebuilt sheet becomes active and its state is mirrored.
								this.SetSheet((_Worksheet)Book.Worksheets[resultWs.Name]);
							}
						}
					}
				}
				finally
				{
					// Display settings and the temp file are restored however the swap ends.
					if (resultBook != null)
					{
						// The temporary book is closed before its file is deleted.
						resultBook.Close();
					}
					excel.DisplayAlerts = true;
					excel.EnableEvents = true;
					excel.ScreenUpdating = true;
					File.Delete(projectModel.ResultFileName);
				}
			}
		}

		/// <summary>
		/// 別のプロセスでプロジェクトを呼び出し
		/// </summary>
		public void OpenProject()
		{
			// Writes the project to a temporary .edf file, then starts it from the wait dialog's
			// Shown event. The launch runs on a worker task and the dialog closes at once, without
			// waiting for it to finish.
			using (WaitDialog dialog = new WaitDialog())
			{
				CommandLineArgs argData = new CommandLineArgs();
				argData.ProcessType = ProcessType.Project;
				argData.ProjectFileName = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName()) + ".edf";
				argData.OptionName = resultSheet.GetOptionName();

				getProjectModel().Write(argData.ProjectFileName);
				// プロジェクト開始
				dialog.Shown += (ss, ee) =>
				{
					Task.Run(() =>
					{
						argData.Exec(false);
					});
					dialog.Close();
				};
				dialog.ShowDialog();
			}
		}

		/// <summary>
		/// Builds a project model with one page per registered sheet, in tab order.
		/// </summary>
		private ProjectModel getProjectModel()
		{
			ProjectModel model = new ProjectModel();
			foreach (var v in this.resultSheets.Select(a => a.Value.GetProjectPageModel()))
			{
				model.AddPageModel(v, 0);
			}
			return model;
		}

		/// <summary>
		/// プロパティ値変化時にイベントを送出。
		/// </summary>
		/// <param name="propertyName">プロパティ名。</param>
		public virtual void OnPropertyChanged(string propertyName)
		{
			// The handler is copied to a local first, so it cannot become null between the check
			// and the call.
			var handler = PropertyChanged;
			if (handler != null)
			{
				handler(this, new PropertyChangedEventArgs(propertyName));
			}
		}

	}
}
