// Stand-in for the comparison program's project window (ExcelDiff.exe).
using System;
using System.Linq;
using System.Windows.Forms;
using ExcelDiff.Models;
using LibMessage;

namespace ExcelDiff.Views
{
	/// <summary>Lists the project's pages; Compare writes the result workbook of the checked pages with the current option.</summary>
	public class ProjectForm : Form
	{
		private readonly CheckedListBox listPages = new CheckedListBox { Dock = DockStyle.Fill, CheckOnClick = true };
		private readonly Label labelStatus = new Label { Dock = DockStyle.Fill, TextAlign = System.Drawing.ContentAlignment.MiddleLeft };

		public ProjectForm()
		{
			var buttonCompare = new Button { Name = "buttonCompare", Text = "Compare", Dock = DockStyle.Right };
			buttonCompare.Click += (s, e) => this.compare();
			var panel = new Panel { Dock = DockStyle.Bottom, Height = 30 };
			panel.Controls.Add(this.labelStatus);
			panel.Controls.Add(buttonCompare);
			this.Controls.Add(this.listPages);
			this.Controls.Add(panel);
			this.Text = "ExcelDiff";
			this.Width = 400;
			this.Height = 300;
		}

		public ProjectModel Model { get; set; }

		/// <summary>Compare as soon as shown, then close.</summary>
		public bool ExitOnFinishProcess { get; set; }

		protected override void OnShown(EventArgs e)
		{
			base.OnShown(e);
			this.Text = "ExcelDiff - " + OptionListModel.GetInstance().CurrentItem.Name;
			foreach (var page in this.Model.Pages)
			{
				this.listPages.Items.Add(page.PageName, page.Selected);
			}
			if (this.ExitOnFinishProcess)
			{
				this.compare();
				this.Close();
			}
		}

		private void compare()
		{
			try
			{
				for (int i = 0; i < this.Model.Pages.Count; i++)
				{
					this.Model.Pages[i].Selected = this.listPages.GetItemChecked(i);
				}
				if (string.IsNullOrEmpty(this.Model.ResultFileName))
				{
					using (var dialog = new SaveFileDialog { Filter = "Excel|*.xlsx", FileName = "Result.xlsx" })
					{
						if (dialog.ShowDialog(this) != DialogResult.OK)
						{
							return;
						}
						this.Model.ResultFileName = dialog.FileName;
					}
				}
				Comparer.Write(this.Model.Pages.Where(a => a.Selected), OptionListModel.GetInstance().CurrentItem, this.Model.ResultFileName);
				this.labelStatus.Text = this.Model.ResultFileName;
			}
			catch (Exception ex)
			{
				MyMessage.ShowException(ex);
			}
		}
	}
}
