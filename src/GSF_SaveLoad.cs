using System.IO;
using System.Xml.Serialization;
using UnityEngine;

/// <summary>
/// Writes SaveData.Instance to a file in the persistent data path and reads it back.
/// </summary>
public static class GSF_SaveLoad
{
    private static readonly XmlSerializer Serializer = new XmlSerializer(typeof(SaveData));

    private static string SavePath
    {
        get { return Path.Combine(Application.persistentDataPath, "SaveData.xml"); }
    }

    public static void SaveProgress()
    {
        using (FileStream Stream = File.Create(SavePath))
        {
            Serializer.Serialize(Stream, SaveData.Instance);
        }
    }

    /// <summary>
    /// With no save file, SaveData.Instance keeps what it holds.
    /// </summary>
    public static void LoadProgress()
    {
        if (File.Exists(SavePath))
        {
            using (FileStream Stream = File.OpenRead(SavePath))
            {
                SaveData.Instance = (SaveData)Serializer.Deserialize(Stream);
            }
        }
    }
}
