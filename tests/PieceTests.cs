/*
 * Exercises several parts of the diff tool with xUnit. It covers reading back the stored install
 * date in a separate scripting process, change notification, cloning and validation of a small
 * model built on PropertyChangedErrorInfoBase, and the merge-diff blocks a result sheet yields for
 * two sample workbooks. It also covers two extension methods. Only the Host singleton is shared
 * between tests, and the test that opens a result book closes it in a finally block.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Collections.Generic;
using ExcelDiffTool.Extentions;
using ExcelDiffTool.Models;
using ExcelDiffTool.Models.Base;
using Xunit;

namespace ExcelDiffTool.Tests
{
    public class PieceTests
    {
        /// <summary>
        /// One Host instance for all tests; it opens and closes result books and exposes the
        /// ribbon's current ResultBook.
        /// </summary>
        private readonly Host host = Host.Instance;

        public class Model : PropertyChangedErrorInfoBase
        {
            private string name;
            private int count;
            public string Name { get => name; set { name = value; OnPropertyChanged(); } }
            public int Count { get => count; set { count = value; OnPropertyChanged(); } }

            /// <summary>
            /// Keeps at most one error per property, each call setting or clearing it, and formats
            /// the Count message with the current value, so assigning -1 then -2 leaves only "-2
            /// &lt; 0".
            /// </summary>
            public override void Validate()
            {
                if (string.IsNullOrEmpty(name)) SetError(nameof(Name), "Name is empty"); else ClearError(nameof(Name));
                if (count < 0) SetError(nameof(Count), "{0} < 0", count); else ClearError(nameof(Count));
            }
        }

        [Fact]
        public void InstallDateIsReadBackAndNoLicenceKeyIsNoProduct()
        {
            // A fresh process with its own home: Mono keeps the user's registry under $HOME/.mono/registry,
            // and a merge in this process records today's date.
            string script = "print(ExcelDiffTool.RegTool.GetInstallDate().ToString(\"s\")); ExcelDiffTool.RegTool.SetInstallDate(new DateTime(2021, 3, 27)); print(ExcelDiffTool.RegTool.GetInstallDate().ToString(\"s\")); print(ExcelDiffTool.RegTool.IsProduct());";
            string home = Path.Combine(Path.GetTempPath(), "ExcelDiffToolTests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(home);
            // The whole script goes through -e with its inner quotes escaped, and -r with the
            // assembly's location lets the script call RegTool directly.
            var info = new ProcessStartInfo("csharp", "-r:\"" + typeof(RegTool).Assembly.Location + "\" -e \"" + script.Replace("\"", "\\\"") + "\"") { UseShellExecute = false, RedirectStandardOutput = true };
            info.EnvironmentVariables["HOME"] = home;
            using (var p = Process.Start(info)) {
                string output = p.StandardOutput.ReadToEnd();
                // Output is read to the end before waiting, so the child cannot block on a full
                // output pipe while this process waits for it to exit.
                p.WaitForExit();
                Assert.Equal("0001-01-01T00:00:00\n2021-03-27T00:00:00\nFalse\n", output);
            }
        }

        [Fact]
        public void NotificationsStopWhileDisabledAndACloneIsAnEqualCopy()
        {
            var m = new Model();
            var names = new List<string>();
            m.PropertyChanged += (s, e) => names.Add(e.PropertyName);
            m.Name = "a";
            Assert.Equal(new[] { "Name" }, names);
            m.DisablePropertyChangedFlag = true;
            names.Clear();
            m.Name = "b";
            m.DisablePropertyChangedFlag = false;
            m.Name = "c";
            // Clearing the flag raises a notification for the flag itself, while the assignment of
            // "b" made while disabled raised none.
            Assert.Equal(new[] { "DisablePropertyChangedFlag", "Name" }, names);

            m.Count = 3;
            // The copy is equal in values but has no subscribers, which is why setting its Name
            // later records nothing.
            var copy = (Model)((ICloneable)m).Clone();
            Assert.NotSame(m, copy);
            Assert.Equal(("c", 3, false), (copy.Name, copy.Count, copy.HasError));
            names.Clear();
            copy.Name = "d";
            Assert.Empty(names);
        }

        [Fact]
        public void ErrorsFollowValidationOnePerProperty()
        {
            var m = new Model();
            Assert.True(m.HasError);
            Assert.Equal("Name is empty", m["Name"]);
            Assert.Null(m["Count"]);
            m.Count = -1;
            m.Count = -2;
            Assert.Equal("Name is empty" + Environment.NewLine + "-2 < 0" + Environment.NewLine, m.Error);
            m.Name = "a";
            m.Count = 0;
            Assert.False(m.HasError);
            Assert.Equal("", m.Error);
            Assert.Null(m["Name"]);
        }

        [Fact]
        public void MergeDiffDataFileGivesTheChangedAndAddedOrMissingBlocksOfFile1()
        {
            var book = host.OpenResult("Book1.xlsx", "Book2.xlsx");
            try {
                // The sheet is reached through the private resultSheet field of the ribbon's
                // ResultBook.
                var sheet = (ResultSheet)typeof(ResultBook).GetField("resultSheet", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(host.Ribbon.ResultBook);
                // Sorting ordinally makes the expected array independent of block order, and "
                // del" marks blocks whose File1 cell carries DelColor.
                var cells = host.Run(() => sheet.GetMergeDiffDataFile()
                    .Select(m => m.File1.Text + ">" + m.File2.Text + (m.File1.Color == m.DelColor ? " del" : ""))
                    .OrderBy(s => s, StringComparer.Ordinal).ToArray());
                Assert.Equal(new[] { "150>180", ">12 del", ">2 del", ">250 del", ">30 del", ">5 del", ">5 del", ">8 del", ">Elderberry del", ">Stock del" }, cells);
            } finally {
                host.Close(book);
            }
        }

        [Fact]
        public void ToSpaceCountsShiftJisBytesPerLine()
        {
            // One space per Shift-JIS byte: "a" takes one, and the hiragana character takes two,
            // giving three spaces.
            Assert.Equal("   ", "a\u3042".ToSpace());
            // Line breaks are kept, and each line is counted on its own: "ab" gives two spaces,
            // and two hiragana give four.
            Assert.Equal("  \n    ", "ab\n\u3042\u3044".ToSpace());
        }

        [Fact]
        public void WithIndexWalksAnExcelArrayFromOneRowByRow()
        {
            // Lower bounds of 1 mimic the arrays Excel returns; WithIndex reports X as row and Y
            // as column, walking row by row.
            var values = (string[,])Array.CreateInstance(typeof(string), new[] { 2, 2 }, new[] { 1, 1 });
            values[1, 1] = "a"; values[1, 2] = "b"; values[2, 1] = "c"; values[2, 2] = "d";
            Assert.Equal(new[] { "11a", "12b", "21c", "22d" }, values.WithIndex().Select(i => $"{i.X}{i.Y}{i.Element}"));
        }
    }
}
