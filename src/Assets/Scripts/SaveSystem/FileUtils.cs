/*
 * Static helpers that save and load data under a directory. Data can be written as JSON text
 * through Newtonsoft.Json, as raw bytes, or as a BinaryFormatter stream. The save and write
 * helpers create the directory through DirectoryUtils before writing. The text and BinaryFormatter
 * writers log exceptions with Debug.LogError instead of throwing, and LoadStringFromFile returns
 * null when the file is absent.
 */
using Newtonsoft.Json;
using System;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;

public static class FileUtils
{
    /// <summary>
    /// Returns null only for a missing file. Invalid JSON makes JsonConvert throw out of this
    /// method.
    /// </summary>
    public static T LoadStringFromFile<T>(string path, string fileName) where T : class
    {
        string saveFilePath = Path.Combine(path, fileName);
        if (!File.Exists(saveFilePath))
        {
            return null;
        }
        return JSONToObject<T>(File.ReadAllText(saveFilePath));
    }

    /// <summary>
    /// The string goes through BinaryFormatter, so the file holds a serialized string object, not
    /// plain text as WriteDataAsTextToStorage writes.
    /// </summary>
    public static void SaveStringToStorage(string path, string filename, string contents)
    {
        DirectoryUtils.CreateIfNeeded(path);
        FileUtils.WriteDataAsBinaryToStorage(Path.Combine(path, filename), contents);
    }

    public static void SaveByteArrayToStorage(string path, string filename, byte[] contents)
    {
        DirectoryUtils.CreateIfNeeded(path);
        FileUtils.WriteBytesToStorage(Path.Combine(path, filename), contents);
    }

    public static string ObjectToJSON(object saveData, Formatting formatting)
    {
        return JsonConvert.SerializeObject(saveData, formatting);
    }

    /// <summary>
    /// Returns the json as an object of type T
    /// </summary>
    /// <param name="json"> json you want to convert</param>
    public static T JSONToObject<T>(string json) where T : class
    {
        return JsonConvert.DeserializeObject<T>(json);
    }

    public static void WriteJsonAsTextToStorage(string saveFilePath, string filename, object obj)
    {
        // Formatting.None writes compact JSON without indentation.
        string json = ObjectToJSON(obj, Formatting.None);
        WriteDataAsTextToStorage(saveFilePath, filename, json);
    }

    /// <summary>
    /// Overwrites any existing file and logs the file name and folder on success.
    /// </summary>
    public static void WriteDataAsTextToStorage(string saveFilePath, string filename, string text)
    {
        DirectoryUtils.CreateIfNeeded(saveFilePath);
        string text2 = Path.Combine(saveFilePath, filename);
        try
        {
            File.WriteAllText(text2, text);
            UnityEngine.Debug.Log("Saved " + filename + " at " + saveFilePath);
        }
        catch (Exception ex)
        {
            UnityEngine.Debug.LogError(ex.ToString());
        }
    }

    private static void WriteDataAsBinaryToStorage(string saveFilePath, object data)
    {
        try
        {
            BinaryFormatter binaryFormatter = new BinaryFormatter();
            // File.Create truncates an existing file, so a failed Serialize can leave it partly
            // written.
            using (Stream stream = File.Create(saveFilePath))
            {
                binaryFormatter.Serialize(stream, data);
                stream.Close();
            }
        }
        catch (Exception ex)
        {
            UnityEngine.Debug.LogError(ex.ToString());
        }
    }

    /// <summary>
    /// Calls to this method compile only when UNITY_EDITOR is defined. It sets or clears only the
    /// ReadOnly flag and keeps the file's other attributes.
    /// </summary>
    [System.Diagnostics.Conditional("UNITY_EDITOR")]
    private static void ChangeReadonlyAttribute(string outputPath, bool setReadonly)
    {
        if (File.Exists(outputPath))
        {
            var attribute = File.GetAttributes(outputPath);
            attribute = setReadonly ? attribute | FileAttributes.ReadOnly : attribute & ~FileAttributes.ReadOnly;
            File.SetAttributes(outputPath, attribute);
        }
    }

    /// <summary>
    /// No directory creation or exception handling here; SaveByteArrayToStorage creates the folder
    /// first.
    /// </summary>
    private static void WriteBytesToStorage(string saveFilePath, byte[] data)
    {
        File.WriteAllBytes(saveFilePath, data);
    }

    private static byte[] buffer = new byte[4096];
}
