// Stand-in for the PreciseLocale plug-in: the device language and region, read from the machine's locale (LC_ALL, LC_MESSAGES, LANG).
using System;

public static class PreciseLocale
{
    // Lower-case language, e.g. "fr" for "fr_FR.UTF-8"; "en" for C/POSIX/unset.
    public static string GetLanguage()
    {
        return Parts()[0];
    }

    // Upper-case region, e.g. "FR" for "fr_FR.UTF-8"; "US" for C/POSIX/unset or a locale without one.
    public static string GetRegion()
    {
        return Parts()[1];
    }

    static string[] Parts()
    {
        string locale = null;
        foreach (var name in new[] { "LC_ALL", "LC_MESSAGES", "LANG" })
        {
            locale = Environment.GetEnvironmentVariable(name);
            if (!string.IsNullOrEmpty(locale))
            {
                break;
            }
        }
        if (string.IsNullOrEmpty(locale) || locale == "C" || locale == "POSIX" || locale.StartsWith("C."))
        {
            return new[] { "en", "US" };
        }
        string tag = locale.Split('.', '@')[0];
        string[] parts = tag.Split('_', '-');
        string region = parts.Length > 1 && parts[1].Length > 0 ? parts[1].ToUpperInvariant() : "US";
        return new[] { parts[0].ToLowerInvariant(), region };
    }
}
