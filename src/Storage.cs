using System;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;

/// <summary>
/// Keeps the cells of Cells.cs in PlayerPrefs, each under its group and name, and the game's files
/// under Application.persistentDataPath.
/// </summary>
public static class Storage
{
    static string Root => Application.persistentDataPath;

    static string Key(Enum cell) => cell.GetType().Name + "." + cell;

    public static int Get(IntCell cell) => PlayerPrefs.GetInt(Key(cell));
    public static string Get(StringCell cell) => PlayerPrefs.GetString(Key(cell));
    public static bool Get(BoolCell cell) => PlayerPrefs.GetInt(Key(cell)).ToBool();
    public static byte Get(ByteCell cell) => (byte)PlayerPrefs.GetInt(Key(cell));

    /// <summary>
    /// Gives the fallback when nothing is stored; T is an enum or int.
    /// </summary>
    public static T Get<T>(ByteCell cell, T fallback)
    {
        if (!PlayerPrefs.HasKey(Key(cell)))
            return fallback;

        byte value = Get(cell);
        return typeof(T).IsEnum ? (T)Enum.ToObject(typeof(T), value) : (T)Convert.ChangeType(value, typeof(T));
    }

    /// <summary>
    /// Loads the stored text into data; nothing stored leaves it as it is.
    /// </summary>
    public static void Get(StringCell cell, IConvertibleToText data)
    {
        if (PlayerPrefs.HasKey(Key(cell)))
            data.LoadFromText(new Parser(Get(cell)));
    }

    public static void Set(IntCell cell, int value) => PlayerPrefs.SetInt(Key(cell), value);
    public static void Set(StringCell cell, string value) => PlayerPrefs.SetString(Key(cell), value);
    public static void Set(StringCell cell, IWritableData data) => Set(cell, new DataWriter("\n").GetText(data));
    public static void Set(BoolCell cell, bool value) => PlayerPrefs.SetInt(Key(cell), value.ToInt());
    public static void Set(ByteCell cell, byte value) => PlayerPrefs.SetInt(Key(cell), value);
    public static void Set(ByteCell cell, int value) => Set(cell, (byte)value);
    public static void Set<T>(ByteCell cell, T value) where T : Enum => Set(cell, Convert.ToByte(value));

    public static void Increment(IntCell cell) => Set(cell, Get(cell) + 1);

    public static void CreateStructure() => Directory.CreateDirectory(Root);

    public static void CreatePath(string path) => Directory.CreateDirectory(Path.Combine(Root, path));

    public static void SerializeToFile(string path, object data)
    {
        using var stream = File.Create(Path.Combine(Root, path));
        new BinaryFormatter().Serialize(stream, data);
    }

    /// <summary>
    /// A missing file throws.
    /// </summary>
    public static T DeserializeFile<T>(string path)
    {
        using var stream = File.OpenRead(Path.Combine(Root, path));
        return (T)new BinaryFormatter().Deserialize(stream);
    }
}
