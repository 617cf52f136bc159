/*
 * Keeps typed values by key in a dictionary that is loaded on first access from a tab-separated
 * text file, one line per entry: the escaped key, a type code and the escaped value text in
 * invariant culture. Get and Set work only in memory; nothing reaches disk until Save runs, either
 * directly or through Set with save true. Reset and Load both point s_loadedFrom at the current
 * path, and Values reloads whenever the path differs from it.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using UnityEngine;

/// <summary>
/// The game's saved data: typed values by key, loaded on first use and written to one file in
/// Application.persistentDataPath. Each value keeps its runtime type across a save and a load.
/// </summary>
public static class SecurePersistentData
{
    const string FILE_NAME = "persistent.dat";

    static Dictionary<string, object> s_values;
    static string s_loadedFrom;

    static string FilePath
    {
        get { return Path.Combine(Application.persistentDataPath, FILE_NAME); }
    }

    static Dictionary<string, object> Values
    {
        get
        {
            // The data folder can change between runs of the engine (each test has its own), so
            // the file is read again when it does.
            if (s_values == null || s_loadedFrom != FilePath)
            {
                // Load builds a fresh dictionary, so any value set but not saved under the
                // previous path is dropped.
                Load();
            }
            return s_values;
        }
    }

    public static object Get(string key, object defaultValue = null)
    {
        object value;
        if (Values.TryGetValue(key, out value))
        {
            return value;
        }
        return defaultValue;
    }

    public static void Set(string key, object value, bool save = false)
    {
        Values[key] = value;
        if (save)
        {
            Save();
        }
    }

    public static void Save()
    {
        StringBuilder text = new StringBuilder();
        foreach (KeyValuePair<string, object> pair in Values)
        {
            // Escaping tabs and newlines in both key and value keeps each entry to one line of
            // exactly three fields. For example, the key "a<tab>b" is written as "a\tb".
            text.Append(Escape(pair.Key)).Append('\t').Append(TypeCode(pair.Value)).Append('\t')
                .Append(Escape(Convert.ToString(pair.Value, CultureInfo.InvariantCulture) ?? "")).Append('\n');
        }
        // The whole file is rewritten on each save, from every value now in memory.
        File.WriteAllText(FilePath, text.ToString());
    }

    /// <summary>
    /// Clears every value, in memory and on disk.
    /// </summary>
    public static void Reset()
    {
        s_values = new Dictionary<string, object>();
        // Marking the current path as loaded stops the next Values access from reading the file
        // again.
        s_loadedFrom = FilePath;
        if (File.Exists(FilePath))
        {
            File.Delete(FilePath);
        }
    }

    static void Load()
    {
        s_values = new Dictionary<string, object>();
        s_loadedFrom = FilePath;
        if (!File.Exists(FilePath))
        {
            return;
        }
        foreach (string line in File.ReadAllLines(FilePath))
        {
            string[] parts = line.Split('\t');
            // Lines that do not split into exactly three fields are skipped.
            if (parts.Length == 3)
            {
                s_values[Unescape(parts[0])] = Parse(parts[1], Unescape(parts[2]));
            }
        }
    }

    static string TypeCode(object value)
    {
        if (value == null) return "null";
        if (value is int) return "int";
        if (value is long) return "long";
        if (value is float) return "float";
        if (value is double) return "double";
        if (value is bool) return "bool";
        // Any other type is written under "string" with its Convert.ToString text, so it loads
        // back as a string.
        return "string";
    }

    static object Parse(string type, string text)
    {
        switch (type)
        {
            case "null": return null;
            // Parsing with the invariant culture matches how Save formatted the text, so a value
            // such as 1.5 reads back the same whatever the device's decimal separator.
            case "int": return int.Parse(text, CultureInfo.InvariantCulture);
            case "long": return long.Parse(text, CultureInfo.InvariantCulture);
            case "float": return float.Parse(text, CultureInfo.InvariantCulture);
            case "double": return double.Parse(text, CultureInfo.InvariantCulture);
            // Convert.ToString writes a bool as "True" or "False", and bool.Parse accepts both.
            case "bool": return bool.Parse(text);
            default: return text;
        }
    }

    static string Escape(string s)
    {
        return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n");
    }

    static string Unescape(string s)
    {
        StringBuilder result = new StringBuilder();
        for (int i = 0; i < s.Length; i++)
        {
            if (s[i] == '\\' && i + 1 < s.Length)
            {
                // A backslash followed by t or n becomes a tab or newline; any other escaped
                // character is taken literally, so a doubled backslash gives one. A backslash at
                // the very end is kept as it is.
                char next = s[++i];
                result.Append(next == 't' ? '\t' : next == 'n' ? '\n' : next);
            }
            else
            {
                result.Append(s[i]);
            }
        }
        return result.ToString();
    }
}
