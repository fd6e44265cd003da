// Stand-in for the maker's shared libraries LibAssembly and LibMessage.
using System;
using System.Reflection;

namespace LibAssembly
{
	public static class AssemblyHelper
	{
		internal static Assembly Assembly;

		public static void Initialize(Assembly assembly)
		{
			Assembly = assembly;
		}

		/// <summary>Version of the initialized assembly.</summary>
		public static Version Version
		{
			get { return Assembly.GetName().Version; }
		}
	}
}

namespace LibMessage
{
	using System.Windows.Forms;

	public static class MyMessage
	{
		private static string caption
		{
			get { return LibAssembly.AssemblyHelper.Assembly?.GetName().Name ?? "ExcelDiff"; }
		}

		public static void ShowException(Exception ex)
		{
			MessageBox.Show(ex.Message, caption, MessageBoxButtons.OK, MessageBoxIcon.Error);
		}

		public static void ShowInfo(string message)
		{
			MessageBox.Show(message, caption, MessageBoxButtons.OK, MessageBoxIcon.Information);
		}

		/// <summary>WPF's message box (as the real library); it does not run under Mono.</summary>
		public static System.Windows.MessageBoxResult ShowInfoYesNo(string message)
		{
			return System.Windows.MessageBox.Show(message, caption, System.Windows.MessageBoxButton.YesNo, System.Windows.MessageBoxImage.Information);
		}
	}
}
