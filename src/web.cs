/*
 * Checks for a newer release. CheckUpdate builds a numeric version from this assembly, downloads a
 * key/value reply when a network is available, and pulls the "ExcelDiffTool" entry out with
 * getData. It then offers to open the homepage or reports that the version is current. Any failure
 * is shown as an exception message.
 */
namespace ExcelDiffTool
{
    using System;
    using System.Diagnostics;
    using System.Net;
    using System.Windows;

    internal class web
    {
        private const string baseUrl = "http://updates.example/cgi-bin/";
        public static void CheckUpdate()
        {
            Version v = LibAssembly.AssemblyHelper.Version;
            // Major, Minor and Build are joined with no separators, so version 5.1.3 becomes "513"
            // and compares as the number 513.
            string packageVersion = String.Format("{0}{1}{2}", v.Major, v.Minor, v.Build);
            try
            {
                if (System.Net.NetworkInformation.NetworkInterface.GetIsNetworkAvailable())
                {
                    string url = baseUrl + @"ExcelDiff_V5.cgi";
                    WebClient client = new WebClient();
                    client.Credentials = new NetworkCredential("<user>", "<password>");
                    string recvData = new System.IO.StreamReader(client.OpenRead(url)).ReadToEnd();
                    // If the key is absent, getData returns null and long.Parse throws, which the
                    // catch below reports.
                    long serverVersion = long.Parse(getData(ref recvData, "ExcelDiffTool"));
                    if (serverVersion > Convert.ToInt64(packageVersion))
                    {
                        if (LibMessage.MyMessage.ShowInfoYesNo(
                            String.Format(ExcelDiffTool.Properties.Resources.msg_UpdateCheck, packageVersion, serverVersion)) == MessageBoxResult.Yes)
                        {
                            Process.Start(ExcelDiffTool.Properties.Resources.url_Homepage);
                        }
                    }
                    else
                    {
                        LibMessage.MyMessage.ShowInfo(ExcelDiffTool.Properties.Resources.msg_UpdateCheckLatest);
                    }
                }

            }
            catch (Exception ex)
            {
                LibMessage.MyMessage.ShowException(ex);
            }
        }

        private static string getData(ref string recvData, string key)
        {
            string[] dataPair = null;
            // Entries are split on '&' and on newlines, and then each entry is split on '/' into a
            // key and a value. The first entry whose trimmed key matches wins.
            string[] dataArray = recvData.Split('&');
            foreach (var d in dataArray)
            {
                foreach (var vd in d.Split('\n'))
                {
                    dataPair = vd.Split('/');
                    if (dataPair[0].Trim() == key)
                    {
                        return dataPair[1].Trim();
                    }
                }
            }
            return null;
        }
    }
}
