using System;
using System.IO;
using System.Security.Cryptography;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;

public static partial class Utils
{
    /// <summary>
    /// Calculates the MD5 hash of a file.
    /// </summary>
    /// <param name="filePath">Path to file.</param>
    /// <returns>byte array containing MD5 hash.</returns>
    public static byte[] CalculateFileHash(string filePath)
    {
        // Streams the file into the hash instead of reading it into memory, and closes it even if
        // hashing throws.
        using (FileStream fs = File.OpenRead(filePath))
        {
            using (MD5 md5 = MD5.Create())
            {
                return md5.ComputeHash(fs);
            }
        }
    }

    /// <summary>
    /// Calculates the MD5 hash of a string as a hex string.
    /// </summary>
    /// <param name="text">Text.</param>
    internal static string CalculateStringMD5Hash(string text)
    {
        // Null and empty input both give an empty string rather than the hash of empty data.
        if (string.IsNullOrEmpty(text))
        {
            return string.Empty;
        }

        using (MD5 md5 = MD5.Create())
        {
            byte[] inputBytes = System.Text.Encoding.UTF8.GetBytes(text);
            byte[] hashBytes = md5.ComputeHash(inputBytes);
            // Uppercase hex with separators removed, 32 characters for MD5.
            return BitConverter.ToString(hashBytes).Replace("-", string.Empty);
        }
    }

    /// <summary>
    /// Loads a resource for the current language, falling back to the default resource.
    /// </summary>
    /// <returns>The localized resources.</returns>
    /// <param name="path">Path.</param>
    /// <typeparam name="T">The 1st type parameter.</typeparam>
    public static T LoadLocalizedResources<T>(string path) where T : UnityEngine.Object
    {
        var lang = TranslationManager.Instance.GetCurrentLanguage().ToLower();
        // E.g. path "Intro" with language "EN" tries "Intro_en" first, then plain "Intro".
        string wholePath = string.Format("{0}_{1}", path, lang);
        var temp = Resources.Load<T>(wholePath);
        if (temp == null)
        {
            temp = Resources.Load<T>(path);
        }
        return temp;
    }

    /// <summary>
    /// Determines whether this instance has day changed the specified otherDate.
    /// </summary>
    /// <returns><c>true</c> if this instance has day changed the specified otherDate; otherwise, <c>false</c>.</returns>
    /// <param name="date">Date.</param>
    /// <param name="otherDate">Other date.</param>
    public static bool HasDayChanged(this DateTime date, DateTime otherDate)
    {
        // Compares calendar fields only, so two times on the same day give false whatever the gap
        // in hours; both values should share the same kind (local or UTC).
        return (date.Day != otherDate.Day || date.Month != otherDate.Month || date.Year != otherDate.Year);
    }

    public static string CapitalizeFirstLetter(this string text)
    {
        if(string.IsNullOrEmpty(text))
        {
            return text;
        }
        return string.Format("{0}{1}", char.ToUpper(text[0]), text.Substring(1));
    }

    public static string SanitiazeLeaderboardID(string leaderBoardID)
    {
        if (string.IsNullOrEmpty(leaderBoardID))
        {
            return leaderBoardID;
        }
        // Every character other than dot, underscore, ASCII letter or digit becomes an underscore,
        // so the length is preserved.
        return Regex.Replace(leaderBoardID, "[^\\._A-Za-z0-9]", "_");
    }

    public static void SetTextSafe(this Text component, string text)
    {
        // When a CustomBestFit sits on the same object it receives the text instead of the Text
        // being set directly.
        var customBestFit = component.GetComponent<CustomBestFit>();
        if (customBestFit != null)
        {
            customBestFit.SetText(text);
        }
        else
        {
            component.text = text;
        }
    }
}
