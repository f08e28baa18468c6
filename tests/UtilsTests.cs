/*
 * Xunit tests for Utils on a Unix-like system, covering elevation as the root user, FILETIME
 * conversion against DateTime.FromFileTimeUtc, and the Chinese-environment check.
 */
using System;
using System.IO;
using System.Runtime.InteropServices.ComTypes;
using Microsoft.Win32;
using Xunit;

namespace HDTTools.Tests;

public class UtilsTests
{
    [Fact]
    public void IsElevatedExactlyAsRoot()
    {
        Assert.Equal(Environment.UserName == "root", Utils.IsElevated());
    }

    [Fact]
    public void ToDateTimeAddsLowHalfAndFixesOutOfRange()
    {
        // The low word int.MinValue is read as unsigned 0x80000000, so high word 1 gives
        // 0x100000000 + 0x80000000 = 0x180000000.
        Assert.Equal(DateTime.FromFileTimeUtc(0x180000000), Utils.ToDateTime(new FILETIME { dwHighDateTime = 1, dwLowDateTime = int.MinValue }));
        // With the high word all ones and the low word 0, the expected result is 4294967295 ticks.
        Assert.Equal(DateTime.FromFileTimeUtc(4294967295), Utils.ToDateTime(new FILETIME { dwHighDateTime = -1 }));
    }
}

// Every test here changes the process's environment, so they stay in one class, whose tests xunit runs one at a time.
public class ChineseEnvironmentTests : IDisposable
{
    const string KeyPath = @"SOFTWARE\Blizzard Entertainment\Battle.net\Launch Options\WTCG";
    const string Element = "<Config><Localization>zhCN</Localization></Config>";
    /// <summary>
    /// Each test instance gets a fresh random temporary directory, used as both config home and
    /// zone directory.
    /// </summary>
    readonly string home = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;

    public ChineseEnvironmentTests()
    {
        Directory.CreateDirectory(Path.Combine(home, "HearthstoneDeckTracker"));
        // The Shanghai zone file is saved under the name the tests put in TZ, and TZDIR points
        // zone lookups here.
        File.Copy("/usr/share/zoneinfo/Asia/Shanghai", Path.Combine(home, "China Standard Time"));
        Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", home);
        Environment.SetEnvironmentVariable("TZDIR", home);
    }

    public void Dispose()
    {
        // Passing false keeps cleanup from throwing in tests that never wrote the key.
        Registry.CurrentUser.DeleteSubKeyTree(KeyPath, false);
        Directory.Delete(home, true);
    }

    bool IsChinese(string locale, string config, string zone = "China Standard Time")
    {
        if (locale != null)
        {
            using (var key = Registry.CurrentUser.CreateSubKey(KeyPath))
            {
                key.SetValue("LOCALE", locale);
            }
        }
        if (config != null)
        {
            File.WriteAllText(Path.Combine(home, "HearthstoneDeckTracker", "config.xml"), config);
        }
        Environment.SetEnvironmentVariable("TZ", zone);
        // Clearing cached data makes TimeZoneInfo.Local reread TZ on each call.
        TimeZoneInfo.ClearCachedData();
        return Utils.IsChineseEnvironment();
    }

    [Fact]
    public void TrueWhenGameConfigAndTimeZoneAreChinese()
    {
        Assert.True(IsChinese("zh-CN", Element));
    }

    [Fact]
    public void ConfigElementWinsOverAttribute()
    {
        Assert.False(IsChinese("zh-CN", "<Config Localization=\"zhCN\"><Localization>enUS</Localization></Config>"));
        Assert.True(IsChinese("zh-CN", "<Config Localization=\"zhCN\" />"));
    }

    [Fact]
    public void FalseWithoutRegistryKeyOrInOtherTimeZone()
    {
        Assert.False(IsChinese(null, Element));
        // Asia/Shanghai is not among the files under TZDIR here.
        Assert.False(IsChinese("zh-CN", Element, "Asia/Shanghai"));
    }

    [Fact]
    public void FalseAndLoggedWithoutConfig()
    {
        var error = new StringWriter();
        // Standard error is redirected so Logger.Error output can be checked.
        Console.SetError(error);
        Assert.False(IsChinese("zh-CN", null));
        Assert.Contains("config", error.ToString());
    }
}
