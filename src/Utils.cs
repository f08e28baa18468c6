/*
 * Static helpers that check whether the current Windows identity is an administrator, convert a
 * COM FILETIME to a UTC DateTime, and decide whether the environment is Chinese.
 * IsChineseEnvironment gathers three signals: the game locale from a current-user registry key,
 * the Localization value from an XML config in the roaming application data folder, and the local
 * time zone id. It logs all three and needs every one to match. Both readers log any exception and
 * return an empty string instead of throwing.
 */
using System;
using System.Runtime.InteropServices.ComTypes;
using System.Security.Principal;
using System.Xml.Linq;
using Microsoft.Win32;

namespace HDTTools;

abstract class Utils
{
    public static bool IsElevated() {
        using (var identity = WindowsIdentity.GetCurrent())
        {
            var principal = new WindowsPrincipal(identity);
            return principal.IsInRole(WindowsBuiltInRole.Administrator);
        }
    }

    public static DateTime ToDateTime(FILETIME time)
    {
        var high = (long) time.dwHighDateTime;
        // Casting the low half to uint keeps a negative int from sign-extending; for high 1 and
        // low -1 the sum is (1 << 32) + 4294967295, not (1 << 32) - 1.
        var low = (uint) time.dwLowDateTime;
        var fileTime = (high << 32) + low;
        try
        {
            return DateTime.FromFileTimeUtc(fileTime);
        }
        catch
        {
            // Values outside DateTime's range fall back to uint.MaxValue ticks of 100 ns, an
            // instant about 429 seconds after the FILETIME epoch.
            return DateTime.FromFileTimeUtc(uint.MaxValue);
        }
    }

    private static string GetHearthstoneLanguageFromRegistry()
    {
        try
        {
            string keyPath = @"SOFTWARE\Blizzard Entertainment\Battle.net\Launch Options\WTCG";
            using (var key = Registry.CurrentUser.OpenSubKey(keyPath))
            {
                if (key?.GetValue("LOCALE") is string locale)
                {
                    // Dropping hyphens turns a value like "zh-CN" into "zhCN", the form compared
                    // in IsChineseEnvironment.
                    return locale.Replace("-", string.Empty);
                }
            }
        }
        catch (Exception ex)
        {
            Logger.Error("An error occurred while accessing registry: " + ex.Message);
        }
        return string.Empty;
    }

    private static string GetLocalizationFromConfig()
    {
        try
        {
            string configPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + @"\HearthstoneDeckTracker\config.xml";
            var doc = XDocument.Load(configPath);
            var root = doc.Root;

            // First, try to find Localization as an element
            var localizationElement = root?.Element("Localization");
            // An element wins over an attribute of the same name.
            if (localizationElement != null) {
                return localizationElement.Value;
            }

            // If not found as element, try as attribute
            var localizationAttr = root?.Attribute("Localization");
            if (localizationAttr != null) {
                return localizationAttr.Value;
            }
        }
        catch (Exception ex)
        {
            Logger.Error("Error reading config: " + ex.Message);
        }
        return string.Empty;
    }

    public static bool IsChineseEnvironment() {
        string gameLang = GetHearthstoneLanguageFromRegistry();
        string hdtLang = GetLocalizationFromConfig();
        string timeZoneId = TimeZoneInfo.Local.Id;

        Logger.Info($"Game Language: {gameLang}, HDT Language: {hdtLang}, Time Zone: {timeZoneId}");

        // The comparisons are exact and case-sensitive, so an empty result from a failed read
        // makes the result false.
        if (gameLang == "zhCN" && hdtLang == "zhCN" && timeZoneId == "China Standard Time") {
            return true;
        }
        return false;
    }
}
