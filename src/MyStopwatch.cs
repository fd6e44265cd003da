/*
 * Runs func once, writes its name and elapsed milliseconds to debug output, then returns its
 * result; if func throws, nothing is written.
 */
using System;
using System.Diagnostics;

namespace ExcelDiffTool
{
    /// <summary>
    /// 処理時間の計測 (デバッグ出力)
    /// </summary>
    public static class MyStopwatch
    {
        public static T Measure<T>(string name, Func<T> func)
        {
            var stopwatch = Stopwatch.StartNew();
            var result = func();
            Debug.WriteLine(string.Format("{0}: {1} ms", name, stopwatch.ElapsedMilliseconds));
            return result;
        }
    }
}
