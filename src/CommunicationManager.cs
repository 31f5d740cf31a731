using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.IO;
using System.Text;
using UnityEngine;

/// <summary>
/// Holds input and output communication settings, built from objects, which are cloned, or from
/// JSON strings.
/// </summary>
public class CommunicationManager : ScriptableObject
{
    /// <summary>
    /// Input settings.
    /// </summary>
    public CommunicationSettings InputSettings;

    /// <summary>
    /// Output settings.
    /// </summary>
    public CommunicationSettings OutputSettings;

    /// <summary>
    /// Debug flag.
    /// </summary>
    public bool DebugMode;

    /// <summary>
    /// Default constructor.
    /// </summary>
    public CommunicationManager()
    {
        Init();
    }

    /// <summary>
    /// Input settings constructor for serialized object.
    /// </summary>
    /// <param name="inputSettings">Input settings as serialized object.</param>
    public CommunicationManager(string inputSettings)
    {
        Init(inputSettings);
    }

    /// <summary>
    /// Input settings constructor.
    /// </summary>
    /// <param name="inputSettings">Input settings.</param>
    public CommunicationManager(CommunicationSettings inputSettings)
    {
        Init(inputSettings);
    }

    /// <summary>
    /// Inputs and output settings constructor for serialized objects.
    /// </summary>
    /// <param name="inputSettings">Input settings as serialized object.</param>
    /// <param name="outputSettings">Output settings as serialized object.</param>
    public CommunicationManager(string inputSettings, string outputSettings)
    {
        Init(inputSettings, outputSettings);
    }

    /// <summary>
    /// Inputs and output settings constructor.
    /// </summary>
    /// <param name="inputSettings">Input settings.</param>
    /// <param name="outputSettings">Output settings.</param>
    public CommunicationManager(string inputSettings, CommunicationSettings outputSettings)
    {
        Init(inputSettings, outputSettings);
    }

    /// <summary>
    /// Inputs and output settings constructor.
    /// </summary>
    /// <param name="inputSettings">Input settings.</param>
    /// <param name="outputSettings">Output settings.</param>
    public CommunicationManager(CommunicationSettings inputSettings, CommunicationSettings outputSettings)
    {
        Init(inputSettings, outputSettings);
    }

    /// <summary>
    /// Inputs and output settings constructor for an object and a string respectively.
    /// </summary>
    /// <param name="inputSettings">Input settings.</param>
    /// <param name="outputSettings">Output settings as serialized object.</param>
    public CommunicationManager(CommunicationSettings inputSettings, string outputSettings)
    {
        Init(inputSettings, outputSettings);
    }

    /// <summary>
    /// Copy constructor.
    /// </summary>
    /// <param name="other">Other.</param>
    public CommunicationManager(CommunicationManager other)
    {
        Init(other);
    }

    /// <summary>
    /// Default initializor.
    /// </summary>
    public void Init()
    {
        this.InputSettings = null;
        this.OutputSettings = null;
        this.DebugMode = false;
    }

    /// <summary>
    /// Input settings initializor for serialized object.
    /// </summary>
    /// <param name="inputSettings">Input settings as serialized object.</param>
    public void Init(string inputSettings)
    {
        // Only JsonException is caught; on bad JSON the settings become null. Here the warning is
        // logged whatever DebugMode is, unlike DeserializeInputSettings.
        try
        {
            this.InputSettings = JsonConvert.DeserializeObject<CommunicationSettings>(inputSettings);
        }
        catch (JsonException ex)
        {
            UnityEngine.Debug.LogWarning($"An error occured while deserializing input settings: {ex.Message}");
            this.InputSettings = null;
        }
        this.OutputSettings = null;
        this.DebugMode = false;
    }

    /// <summary>
    /// Input settings initializor.
    /// </summary>
    /// <param name="inputSettings">Input settings.</param>
    public void Init(CommunicationSettings inputSettings)
    {
        this.InputSettings = inputSettings != null ? inputSettings.Clone() : null;
        this.OutputSettings = null;
        this.DebugMode = false;
    }

    /// <summary>
    /// Inputs and output settings initializor for serialized objects.
    /// </summary>
    /// <param name="inputSettings">Input settings as serialized object.</param>
    /// <param name="outputSettings">Output settings as serialized object.</param>
    public void Init(string inputSettings, string outputSettings)
    {
        // DebugMode is still false at this point, so deserialization errors here are never logged.
        DeserializeInputSettings(inputSettings);
        DeserializeOutputSettings(outputSettings);
        this.DebugMode = false;
    }

    /// <summary>
    /// Inputs and output settings initializor.
    /// </summary>
    /// <param name="inputSettings">Input settings.</param>
    /// <param name="outputSettings">Output settings.</param>
    public void Init(string inputSettings, CommunicationSettings outputSettings)
    {
        DeserializeInputSettings(inputSettings);
        this.OutputSettings = outputSettings != null ? outputSettings.Clone() : null;
        this.DebugMode = false;
    }

    /// <summary>
    /// Inputs and output settings initializor.
    /// </summary>
    /// <param name="inputSettings">Input settings.</param>
    /// <param name="outputSettings">Output settings.</param>
    public void Init(CommunicationSettings inputSettings, CommunicationSettings outputSettings)
    {
        this.InputSettings = inputSettings != null ? inputSettings.Clone() : null;
        this.OutputSettings = outputSettings != null ? outputSettings.Clone() : null;
        this.DebugMode = false;
    }

    /// <summary>
    /// Inputs and output settings initializor for an object and a string respectively.
    /// </summary>
    /// <param name="inputSettings">Input settings.</param>
    /// <param name="outputSettings">Output settings as serialized object.</param>
    public void Init(CommunicationSettings inputSettings, string outputSettings)
    {
        this.InputSettings = inputSettings != null ? inputSettings.Clone() : null;
        DeserializeOutputSettings(outputSettings);
        this.DebugMode = false;
    }

    /// <summary>
    /// Copy initializor.
    /// </summary>
    /// <param name="other">Other.</param>
    public void Init(CommunicationManager other)
    {
        this.InputSettings = other.InputSettings != null ? other.InputSettings.Clone() : null;
        this.OutputSettings = other.OutputSettings != null ? other.OutputSettings.Clone() : null;
        this.DebugMode = other.DebugMode;
    }

    /// <summary>
    /// Creates an instance with the default constructor.
    /// </summary>
    /// <returns>Instance.</returns>
    public static CommunicationManager CreateInstance()
    {
        // Init runs again here because CreateInstance does not call the parameterized
        // constructors.
        CommunicationManager instance = ScriptableObject.CreateInstance<CommunicationManager>();
        instance.Init();
        return instance;
    }

    /// <summary>
    /// Creates an instance with the input settings constructor for serialized object.
    /// </summary>
    /// <param name="inputSettings">Input settings as serialized object.</param>
    /// <returns>Instance.</returns>
    public static CommunicationManager CreateInstance(string inputSettings)
    {
        CommunicationManager instance = ScriptableObject.CreateInstance<CommunicationManager>();
        instance.Init(inputSettings);
        return instance;
    }

    /// <summary>
    /// Creates an instance with the input settings constructor.
    /// </summary>
    /// <param name="inputSettings">Input settings.</param>
    /// <returns>Instance.</returns>
    public static CommunicationManager CreateInstance(CommunicationSettings inputSettings)
    {
        CommunicationManager instance = ScriptableObject.CreateInstance<CommunicationManager>();
        instance.Init(inputSettings);
        return instance;
    }

    /// <summary>
    /// Creates an instance with the inputs and output settings constructor for serialized objects.
    /// </summary>
    /// <param name="inputSettings">Input settings as serialized object.</param>
    /// <param name="outputSettings">Output settings as serialized object.</param>
    /// <returns>Instance.</returns>
    public static CommunicationManager CreateInstance(string inputSettings, string outputSettings)
    {
        CommunicationManager instance = ScriptableObject.CreateInstance<CommunicationManager>();
        instance.Init(inputSettings, outputSettings);
        return instance;
    }

    /// <summary>
    /// Creates an instance with the inputs and output settings constructor.
    /// </summary>
    /// <param name="inputSettings">Input settings.</param>
    /// <param name="outputSettings">Output settings.</param>
    /// <returns>Instance.</returns>
    public static CommunicationManager CreateInstance(string inputSettings, CommunicationSettings outputSettings)
    {
        CommunicationManager instance = ScriptableObject.CreateInstance<CommunicationManager>();
        instance.Init(inputSettings, outputSettings);
        return instance;
    }

    /// <summary>
    /// Creates an instance with the inputs and output settings constructor.
    /// </summary>
    /// <param name="inputSettings">Input settings.</param>
    /// <param name="outputSettings">Output settings.</param>
    /// <returns>Instance.</returns>
    public static CommunicationManager CreateInstance(CommunicationSettings inputSettings, CommunicationSettings outputSettings)
    {
        CommunicationManager instance = ScriptableObject.CreateInstance<CommunicationManager>();
        instance.Init(inputSettings, outputSettings);
        return instance;
    }

    /// <summary>
    /// Creates an instance with the inputs and output settings constructor for an object and a string respectively.
    /// </summary>
    /// <param name="inputSettings">Input settings.</param>
    /// <param name="outputSettings">Output settings as serialized object.</param>
    /// <returns>Instance.</returns>
    public static CommunicationManager CreateInstance(CommunicationSettings inputSettings, string outputSettings)
    {
        CommunicationManager instance = ScriptableObject.CreateInstance<CommunicationManager>();
        instance.Init(inputSettings, outputSettings);
        return instance;
    }

    /// <summary>
    /// Creates an instance with the copy constructor.
    /// </summary>
    /// <param name="other">Other.</param>
    /// <returns>Instance.</returns>
    public static CommunicationManager CreateInstance(CommunicationManager other)
    {
        CommunicationManager instance = ScriptableObject.CreateInstance<CommunicationManager>();
        instance.Init(other);
        return instance;
    }

    /// <summary>
    /// Updates the last write time of a file if it exists.
    /// </summary>
    /// <param name="path">File path.</param>
    /// <param name="lastWriteTime">Last write time.</param>
    public static void SetLastWriteFile(string path, DateTime lastWriteTime)
    {
        // Does nothing when the file does not exist, instead of throwing.
        if (File.Exists(path))
        {
            File.SetLastWriteTime(path, lastWriteTime);
        }
    }

    /// <summary>
    /// Reads text data from file.
    /// </summary>
    /// <param name="filepath">Path of the file to read (full path with extension).</param>
    public static string ReadDataFromFile(string filepath)
    {
        // Uses Windows-1252 so reads match the encoding used by the writers below; on some
        // runtimes this code page needs an extra provider.
        return File.ReadAllText(filepath, Encoding.GetEncoding(1252));
    }

    /// <summary>
    /// Serializes loaded input settings and write it to file.
    /// </summary>
    /// <param name="filepath">Filepath.</param>
    /// <returns>Serialized object or null if no settings are loaded.</returns>
    public string SerializeInputSettings(string filepath)
    {
        // A null InputSettings serializes to "null", so the method writes and returns "null"
        // rather than returning null.
        string serializedObject = JsonConvert.SerializeObject(this.InputSettings);
        string serializedObjectBeautify = JToken.Parse(serializedObject).ToString(Formatting.Indented);

        // Debug mode writes indented JSON, otherwise compact JSON; an empty or null path skips the
        // file write.
        if (this.DebugMode)
        {
            if (filepath != null && filepath != "")
            {
                File.WriteAllText(filepath, serializedObjectBeautify, Encoding.GetEncoding(1252));
            }
            return serializedObjectBeautify;
        }
        else
        {
            if (filepath != null && filepath != "")
            {
                File.WriteAllText(filepath, serializedObject, Encoding.GetEncoding(1252));
            }
            return serializedObject;
        }
    }

    /// <summary>
    /// Serializes loaded output settings and write it to file.
    /// </summary>
    /// <param name="filepath">Filepath.</param>
    /// <returns>Serialized object or null if no settings are loaded.</returns>
    public string SerializeOutputSettings(string filepath)
    {
        // A null OutputSettings serializes to "null", so the method writes and returns "null"
        // rather than returning null.
        string serializedObject = JsonConvert.SerializeObject(this.OutputSettings);
        string serializedObjectBeautify = JToken.Parse(serializedObject).ToString(Formatting.Indented);

        if (this.DebugMode)
        {
            if (filepath != null && filepath != "")
            {
                File.WriteAllText(filepath, serializedObjectBeautify, Encoding.GetEncoding(1252));
            }
            return serializedObjectBeautify;
        }
        else
        {
            if (filepath != null && filepath != "")
            {
                File.WriteAllText(filepath, serializedObject, Encoding.GetEncoding(1252));
            }
            return serializedObject;
        }
    }

    /// <summary>
    /// Deserializes loaded JSON object to input settings.
    /// </summary>
    /// <param name="json">JSON object to deserialize.</param>
    /// <returns>Input settings or null if no settings are INIT.</returns>
    public CommunicationSettings DeserializeInputSettings(string json)
    {
        try
        {
            // A null json string throws ArgumentNullException, which is not caught here.
            this.InputSettings = JsonConvert.DeserializeObject<CommunicationSettings>(json);
        }
        catch (JsonException ex)
        {
            if (this.DebugMode)
            {
                UnityEngine.Debug.LogWarning($"An error occured while deserializing input settings: {ex.Message}");
            }
            this.InputSettings = null;
        }
        return this.InputSettings;
    }

    /// <summary>
    /// Deserializes loaded JSON object to output settings.
    /// </summary>
    /// <param name="json">JSON object to deserialize.</param>
    /// <returns>Output settings or null if no settings are loaded.</returns>
    public CommunicationSettings DeserializeOutputSettings(string json)
    {
        try
        {
            // Only JsonException is caught; a null json string still throws.
            this.OutputSettings = JsonConvert.DeserializeObject<CommunicationSettings>(json);
        }
        catch (JsonException ex)
        {
            if (this.DebugMode)
            {
                UnityEngine.Debug.LogWarning($"An error occured while deserializing output settings: {ex.Message}");
            }
            this.OutputSettings = null;
        }
        return this.OutputSettings;
    }

    /// <summary>
    /// Serializes an object to JSON and writes it to file.
    /// </summary>
    /// <param name="filepath">Filepath.</param>
    /// <param name="obj">Object to serialize.</param>
    /// <param name="beautifyJSON">Return beautify JSON.</param>
    /// <returns>JSON file.</returns>
    public static string ExportClass(string filepath, object obj, bool beautifyJSON = false)
    {
        // Both forms are always built, even though only one is written.
        string serializedObject = JsonConvert.SerializeObject(obj);
        string serializedObjectBeautify = JToken.Parse(serializedObject).ToString(Formatting.Indented);

        if (!beautifyJSON)
        {
            File.WriteAllText(filepath, serializedObject, Encoding.GetEncoding(1252));
            return serializedObject;
        }
        else
        {
            File.WriteAllText(filepath, serializedObjectBeautify, Encoding.GetEncoding(1252));
            return serializedObjectBeautify;
        }
    }

    /// <summary>
    /// Reads a JSON file and deserializes it to the given type.
    /// </summary>
    /// <param name="filepath">Filepath.</param>
    /// <param name="type">Type to deserialize to.</param>
    /// <param name="debugMode">Flag for debug.</param>
    /// <returns>Deserialized object or Null if an error occurred.</returns>
    public static object ImportClass(string filepath, Type type, bool debugMode = false)
    {
        // A file read error throws here before the try block, so only JSON errors make the method
        // return null.
        string json = ReadDataFromFile(filepath);
        try
        {
            return JsonConvert.DeserializeObject(json, type);
        }
        catch (JsonException ex)
        {
            if (debugMode)
                UnityEngine.Debug.LogWarning($"An error occured while deserializing the JSON contained into '{filepath}': {ex.Message}");
            return null;
        }
    }

    /// <summary>
    /// Clones the communication manager.
    /// </summary>
    /// <returns>Clone.</returns>
    public CommunicationManager Clone()
    {
        // Deep-copies both settings through the copy initializor, on an instance Unity creates.
        return CreateInstance(this);
    }
}
