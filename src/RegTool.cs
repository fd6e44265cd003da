/*
 * Keeps the install date and the license key in a per-user registry key. Each part of the date is
 * stored as an integer shifted by offsetInstall. The getters swallow exceptions and return
 * fallback values. When the shared library reports a server enterprise license, that license
 * stands in for the local key.
 */
namespace ExcelDiffTool
{
    using ExcelDiffCmn;
    using Microsoft.Win32;
    using System;

    public class RegTool
    {
        private const string keyInstallDate = @"SOFTWARE\EDFM5";
        private const string itemInstallYear = "LJndie75heu";
        private const string itemInstallMonth = "Qeynri8jm";
        private const string itemInstallDay = "Plmcnfhjwu87";
        private const string itemLicenseKey = "ThdjeujfJGTD357";
        /// <summary>
        /// Added on write and subtracted on read; for example, month 5 is stored as 128 and read
        /// back as 5.
        /// </summary>
        private const int offsetInstall = 123;

        public static void SetInstallDate(DateTime date)
        {
            RegistryKey rk = Registry.CurrentUser.CreateSubKey(keyInstallDate);
            rk.SetValue(itemInstallYear, date.Year + offsetInstall);
            rk.SetValue(itemInstallMonth, date.Month + offsetInstall);
            rk.SetValue(itemInstallDay, date.Day + offsetInstall);
        }

        public static DateTime GetInstallDate()
        {
            try
            {
                // CreateSubKey opens the key and creates it if it is absent, so a missing key
                // itself raises no exception.
                RegistryKey rk = Registry.CurrentUser.CreateSubKey(keyInstallDate);
                // A missing value makes the cast fail, and the catch turns that, or an invalid day
                // or month, into DateTime.MinValue.
                int year = (int)rk.GetValue(itemInstallYear) - offsetInstall;
                int month = (int)rk.GetValue(itemInstallMonth) - offsetInstall;
                int day = (int)rk.GetValue(itemInstallDay) - offsetInstall;
                return new DateTime(year, month, day);
            }
            catch (Exception)
            {
                return DateTime.MinValue;
            }
        }

        public static void SetLicenseKey(string value)
        {
            RegistryKey rk = Registry.CurrentUser.CreateSubKey(keyInstallDate);
            rk.SetValue(itemLicenseKey, value);
        }
        public static string GetLicenseKey()
        {
            // An enterprise license takes precedence over the key stored here.
            if (IsProductExcelDiffSiteEnterprise()) { return ExcelDiffCmn.Reg.GetLicenseKey(); }
            try
            {
                RegistryKey rk = Registry.CurrentUser.CreateSubKey(keyInstallDate);
                // Returns null when the value is missing or not a string; only an exception yields
                // the empty string.
                return rk.GetValue(itemLicenseKey) as string;
            }
            catch (Exception)
            {
                return "";
            }
        }
        public static void DeleteLicenseKey()
        {
            try
            {
                RegistryKey rk = Registry.CurrentUser.CreateSubKey(keyInstallDate);
                // DeleteValue throws when the value does not exist, and the catch ignores that.
                rk.DeleteValue(itemLicenseKey);
            }
            catch (Exception)
            { }
        }

        public static bool IsProduct()
        {
            if (IsProductExcelDiffSiteEnterprise()) { return true; }
            // Any non-empty stored key counts as a product license; the key's content is not
            // checked here.
            return !string.IsNullOrEmpty(GetLicenseKey());
        }

        private static bool IsProductExcelDiffSiteEnterprise()
        {
            try
            {
                if (ExcelDiffCmn.Reg.IsProduct())
                {
                    ProductLicense prodLic = new ExcelDiffCmn.ProductLicense(ExcelDiffCmn.Reg.GetLicenseKey());
                    // Only these two license types count; a product license of any other type
                    // falls through to false.
                    if (prodLic.LicType == ExcelDiffCmn.Enums.LicTypes.ExcelDiffServerEnterprise || prodLic.LicType == ExcelDiffCmn.Enums.LicTypes.ExcelDiffServerEnterprise_OnlyServer)
                    { return true; }
                }
            }
            catch (Exception)
            { }
            return false;
        }
    }
}
