/*
 * Wraps System.IO calls for the persistent data folder, the streaming assets folder and plain
 * paths, so that any failure is logged through GameUtils and comes back as an empty string or
 * false instead of an exception. Readers return file text and existence checks return booleans.
 * Writers build the full path under Application.persistentDataPath and create folders as needed.
 * The remaining static methods are pure string helpers: they scan a path one character at a time
 * to keep the folder part, the last segment or the name without its extension, or they replace
 * typographic punctuation with plain characters.
 */
using System;
using System.IO;
using System.Text;
using UnityEngine;
using System.Collections.Generic;

public class PersistentFileHelper
{
    /// <summary>
    /// Returns the whole file as text. Any failure, such as a missing file or a null path, is
    /// logged and gives an empty string, which callers cannot tell apart from an empty file.
    /// </summary>
    public static string ReadFileContent(string path)
    {
        try
        {
            return File.ReadAllText(path);
        }
        catch (Exception exc)
        {
            GameUtils.LogException3(exc);
            return "";
        }
    }

    public static bool FileExists(string fileName)
    {
        try
        {
            return File.Exists(fileName);
        }
        catch (Exception exc)
        {
            GameUtils.LogException3(exc);
            return false;
        }
    }

    public static string ReadStreamingAssetFile(string fileName)
    {
        try
        {
            // Joins with a forward slash rather than Path.Combine, so fileName is always resolved
            // under the streaming assets folder.
            return File.ReadAllText(Application.streamingAssetsPath + "/" + fileName);
        }
        catch (Exception exc)
        {
            GameUtils.LogException3(exc);
            return "";
        }
    }

    /// <summary>
    /// Same read as ReadFileContent, but failures are reported through LogExceptionWithPrefix.
    /// </summary>
    public static string ReadFileOrEmpty(string path)
    {
        try
        {
            return File.ReadAllText(path);
        }
        catch (System.Exception e)
        {
            GameUtils.LogExceptionWithPrefix(e);
            return "";
        }
    }

    public static bool DeletePersistentDirShallowFlag(string dirName)
    {
        try
        {
            // Without a persistent data path nothing is attempted and the method returns false.
            if (!string.IsNullOrEmpty(Application.persistentDataPath))
            {
                string path = Path.Combine(Application.persistentDataPath, dirName);
                if (Directory.Exists(path))
                {
                    // This delete is not recursive: a folder that still holds files or subfolders
                    // throws, which is logged and ends in false. A folder that does not exist
                    // counts as success.
                    Directory.Delete(path, false);
                }
                return true;
            }
        }
        catch (Exception exc)
        {
            GameUtils.LogException3(exc);
        }
        return false;
    }

    public static bool PersistentFileExists(string fileName)
    {
        try
        {
            // An empty persistentDataPath means there is no storage location, so the check answers
            // false without touching the disk.
            if (Application.persistentDataPath.Length > 0)
            {
                return File.Exists(Path.Combine(Application.persistentDataPath, fileName));
            }
            return false;
        }
        catch (Exception exc)
        {
            GameUtils.LogException3(exc);
            return false;
        }
    }

    /// <summary>
    /// Appends content as one line with a line terminator and creates the file if needed. Every
    /// error is swallowed without logging, so a failed append is silent.
    /// </summary>
    public static void AppendSlashLogLine(string content, string fileName)
    {
        try
        {
            if (Application.persistentDataPath.Length > 0)
            {
                List<string> list = new List<string>();
                list.Add(content);
                File.AppendAllLines(Application.persistentDataPath + "/" + fileName, list);
            }
        }
        catch (Exception)
        {
        }
    }

    /// <summary>
    /// Replacements run in a fixed sequence, so later lines see the output of earlier ones. Single
    /// quote marks and primes become an apostrophe, double quote marks become a straight double
    /// quote, some dashes become a hyphen and others an em dash, wide spaces become a plain space,
    /// an ellipsis becomes three dots, and zero-width spaces are removed.
    /// </summary>
    public static string ApplyQuoteNormalization(string text)
    {
        text = text.Replace("`", "'");
        text = text.Replace("‘", "'");
        text = text.Replace("’", "'");
        text = text.Replace("′", "'");
        text = text.Replace("́ ́", "'");
        text = text.Replace("́ ̀", "'");
        text = text.Replace("〃", "\"");
        text = text.Replace("″", "\"");
        text = text.Replace("”", "\"");
        text = text.Replace("“", "\"");
        text = text.Replace("„", "\"");
        text = text.Replace("‟", "\"");
        text = text.Replace("‐", "-");
        text = text.Replace("–", "—");
        text = text.Replace("−", "—");
        text = text.Replace("‑", "-");
        text = text.Replace("⁃", "-");
        text = text.Replace(" ", " ");
        text = text.Replace("\u2003", " ");
        text = text.Replace("\u2002", " ");
        text = text.Replace("…", "...");
        text = text.Replace("…", "...");
        text = text.Replace("\u200B", "");
        text = text.Replace("\u00A0\u200B", " ");
        return text;
    }

    /// <summary>
    /// Returns true for any input without a period, including the empty string. A null input
    /// throws.
    /// </summary>
    public static bool LacksDot(string input)
    {
        if (input.Contains("."))
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Removes the space before a closing double quote that is followed by a comma, so a \", b
    /// becomes a\", b.
    /// </summary>
    public static string ApplyQuoteSpacingFix(string text)
    {
        text = text.Replace(" \",", "\",");
        text = text.Replace(" \",", "\",");
        text = text.Replace(" \",", "\",");
        return text;
    }

    public static bool DeletePersistentDirRecursiveFlag(string dirName)
    {
        try
        {
            if (!string.IsNullOrEmpty(Application.persistentDataPath))
            {
                string path = Path.Combine(Application.persistentDataPath, dirName);
                if (Directory.Exists(path))
                {
                    // The recursive delete removes the folder with all its contents. An absent
                    // folder still returns true.
                    Directory.Delete(path, true);
                }
                return true;
            }
        }
        catch (Exception exc)
        {
            GameUtils.LogException3(exc);
        }
        return false;
    }

    public static string ReadFileOrEmptyB(string path)
    {
        try
        {
            return File.ReadAllText(path);
        }
        catch (System.Exception e)
        {
            GameUtils.LogExceptionWithPrefix(e);
            return "";
        }
    }

    /// <summary>
    /// Keeps everything up to and including the last slash. Each segment is buffered in sb and
    /// copied to sb2 only when its slash is reached, so the trailing segment is dropped: a/b/c.txt
    /// gives a/b/, and input without a slash gives an empty string.
    /// </summary>
    public static string SplitAtSlash(string input)
    {
        StringBuilder sb = new StringBuilder();
        StringBuilder sb2 = new StringBuilder();
        for (int i = 0; i < input.Length; i++)
        {
            if (input[i] == '/')
            {
                sb.Append(input[i]);
                sb2.Append(sb.ToString());
                sb.Length = 0;
            }
            else
            {
                sb.Append(input[i]);
            }
        }
        return sb2.ToString();
    }

    public static bool FileExistsOrFalseCheck(string fileName)
    {
        try
        {
            return File.Exists(fileName);
        }
        catch (Exception exc)
        {
            GameUtils.LogException3(exc);
            return false;
        }
    }

    /// <summary>
    /// Unlike ReadFileContent, the name is resolved under the persistent data folder.
    /// </summary>
    public static string ReadPersistentSlashFile(string fileName)
    {
        try
        {
            return File.ReadAllText(Application.persistentDataPath + "/" + fileName);
        }
        catch (Exception exc)
        {
            GameUtils.LogException3(exc);
            return "";
        }
    }

    /// <summary>
    /// First keeps only the text after the last slash, then cuts at the last dot of that segment.
    /// For example, saves/ch1.v2.json gives ch1.v2, a name with no dot is returned whole, and .cfg
    /// gives an empty string.
    /// </summary>
    public static string StripFileExtension(string input)
    {
        StringBuilder sb = new StringBuilder();
        for (int i = 0; i < input.Length; i++)
        {
            if (input[i] == '/')
            {
                sb.Length = 0;
            }
            else
            {
                sb.Append(input[i]);
            }
        }
        string result = sb.ToString();

        int cutIndex = result.LastIndexOf(".");
        if (cutIndex >= 0)
        {
            return result.Substring(0, cutIndex);
        }
        return result;
    }

    /// <summary>
    /// Same check as FileExistsOrFalseCheck, except that errors go through LogExceptionWithPrefix.
    /// </summary>
    public static bool FileExistsOrFalse(string fileName)
    {
        try
        {
            return File.Exists(fileName);
        }
        catch (Exception exc)
        {
            GameUtils.LogExceptionWithPrefix(exc);
            return false;
        }
    }

    public static bool PublishTextToPersistent(string content, string fileName)
    {
        try
        {
            if (Application.persistentDataPath.Length > 0)
            {
                // Path.Combine lets fileName carry subfolders, such as story/save.txt. Their
                // parent folder is created first because WriteAllText does not create directories.
                string p = Path.Combine(Application.persistentDataPath, fileName);
                string directoryName = Path.GetDirectoryName(p);
                if (!Directory.Exists(directoryName))
                {
                    Directory.CreateDirectory(directoryName);
                }
                // Overwrites any existing file completely.
                File.WriteAllText(p, content);
                return true;
            }
        }
        catch (Exception exc)
        {
            GameUtils.LogException3(exc);
        }
        return false;
    }

    /// <summary>
    /// Returns the text after the last period, so a/b.c.txt gives txt. With no period the whole
    /// input comes back, and a trailing period gives an empty string.
    /// </summary>
    public static string ClearAtDot(string input)
    {
        StringBuilder sb = new StringBuilder();
        for (int i = 0; i < input.Length; i++)
        {
            if (input[i] == '.')
            {
                sb.Length = 0;
            }
            else
            {
                sb.Append(input[i]);
            }
        }
        return sb.ToString();
    }

    /// <summary>
    /// Returns the final path segment, so saves/slot1.dat gives slot1.dat. A trailing slash gives
    /// an empty string.
    /// </summary>
    public static string ClearAtSlash(string input)
    {
        StringBuilder sb = new StringBuilder();
        for (int i = 0; i < input.Length; i++)
        {
            if (input[i] == '/')
            {
                sb.Length = 0;
            }
            else
            {
                sb.Append(input[i]);
            }
        }
        return sb.ToString();
    }

    /// <summary>
    /// Returns the text after the last closing parenthesis, so (2) Chapter gives " Chapter" with
    /// its leading space. With no parenthesis the input is returned unchanged.
    /// </summary>
    public static string ClearAtCloseParen(string input)
    {
        StringBuilder sb = new StringBuilder();
        for (int i = 0; i < input.Length; i++)
        {
            if (input[i] == ')')
            {
                sb.Length = 0;
            }
            else
            {
                sb.Append(input[i]);
            }
        }
        return sb.ToString();
    }
}
