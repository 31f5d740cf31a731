/*
 * Exercises the settings library through files in a per-test temporary folder: copying at
 * creation, compact and indented JSON, reading back, failed parses, file times, and the copy and
 * clone rules of parameters, steps and submodules. The assembly-wide attribute turns off parallel
 * runs for all test classes, since they swap Console.Out, the current culture and the engine's
 * static state.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// L1 and L2: the settings and parameters library, through its public calls.
public class LibraryTests : IDisposable
{
    /// <summary>
    /// A fresh folder per test instance, deleted with its contents on Dispose.
    /// </summary>
    readonly string dir = Directory.CreateTempSubdirectory("settings").FullName;

    public void Dispose() => Directory.Delete(dir, true);

    static CommunicationSettings Settings(string name, object content)
    {
        CommunicationSettings settings = new CommunicationSettings();
        // One parameter with a French name, the given content and a degree suffix.
        settings.ParameterManager.AddParameter(name, new AParameter(new Dictionary<string, string> { ["fr"] = "Amplitude" }, content, suffix: "°"));
        return settings;
    }

    [Fact]
    public void L1_SettingsGoThroughFilesAndBack()
    {
        CommunicationSettings input = Settings("angle", "45"), output = Settings("result", "30");
        CommunicationManager manager = CommunicationManager.CreateInstance(input, output);
        // CreateInstance keeps copies: neither the settings nor the parameter are the objects
        // passed in, yet the parameter still compares equal after the file round trip.
        Assert.NotSame(input, manager.InputSettings);
        Assert.NotSame(input.ParameterManager.Parameters["angle"], manager.InputSettings.ParameterManager.Parameters["angle"]);

        string compact = Path.Combine(dir, "in.json"), indented = Path.Combine(dir, "out.json");
        manager.SerializeInputSettings(compact);
        // DebugMode switches output to indented JSON: the compact file has no newline and the
        // indented one does.
        manager.DebugMode = true;
        manager.SerializeOutputSettings(indented);
        Assert.DoesNotContain("\n", File.ReadAllText(compact));
        Assert.Contains("\n", File.ReadAllText(indented));

        CommunicationManager read = new CommunicationManager(CommunicationManager.ReadDataFromFile(compact), CommunicationManager.ReadDataFromFile(indented));
        AParameter angle = read.InputSettings.ParameterManager.Parameters["angle"];
        Assert.Equal(input.ParameterManager.Parameters["angle"], angle);
        Assert.Equal(("45", "°", "Amplitude"), ((string)angle.Content, angle.Suffix, angle.Name["fr"]));
        Assert.Equal("30", read.OutputSettings.ParameterManager.Parameters["result"].Content);

        // Unparsable text gives null rather than throwing, and a JSON array where settings are
        // expected leaves InputSettings null.
        Assert.Null(manager.DeserializeInputSettings("{ not json"));
        Assert.Null(new CommunicationManager("[1, 2]").InputSettings);

        StringWriter log = new StringWriter();
        TextWriter console = Console.Out;
        Console.SetOut(log);
        CommunicationManager copy;
        // Clone prints nothing, carries DebugMode over and gives output settings that are distinct
        // from the original's but hold an equal parameter.
        try { copy = manager.Clone(); }
        finally { Console.SetOut(console); }
        Assert.Equal("", log.ToString());
        Assert.True(copy.DebugMode);
        Assert.NotSame(manager.OutputSettings, copy.OutputSettings);
        Assert.Equal(output.ParameterManager.Parameters["result"], copy.OutputSettings.ParameterManager.Parameters["result"]);
    }

    [Fact]
    public void L1_ExportImportAndLastWriteTime()
    {
        string file = Path.Combine(dir, "class.json");
        CommunicationManager.ExportClass(file, Settings("speed", "2"), beautifyJSON: true);
        CommunicationSettings back = (CommunicationSettings)CommunicationManager.ImportClass(file, typeof(CommunicationSettings));
        Assert.Equal("2", back.ParameterManager.Parameters["speed"].Content);

        DateTime when = new DateTime(2020, 5, 4, 3, 2, 1);
        // Setting the time on a missing file does nothing and does not create it; a broken file
        // imports as null.
        CommunicationManager.SetLastWriteFile(file, when);
        CommunicationManager.SetLastWriteFile(Path.Combine(dir, "missing.json"), when);
        Assert.Equal(when, File.GetLastWriteTime(file));
        Assert.False(File.Exists(Path.Combine(dir, "missing.json")));

        File.WriteAllText(file, "{ broken");
        Assert.Null(CommunicationManager.ImportClass(file, typeof(CommunicationSettings)));
    }

    [Fact]
    public void L2_CopiesAndClonesOfParameters()
    {
        AParameter parameter = new AParameter(new Dictionary<string, string> { ["en"] = "Pain" }, 3);
        AParameter copy = new AParameter(parameter), clone = parameter.Clone();
        // Copy constructors give unequal objects while Clone gives equal ones with the same hash,
        // so a clone is found in a set holding the original; a cloned submodule holds an equal but
        // distinct parameter.
        Assert.NotEqual(parameter, copy);
        Assert.True(clone == parameter);
        Assert.Contains(clone, new HashSet<AParameter> { parameter });

        AStep step = new AStep();
        Assert.Contains(step.Clone(), new HashSet<AStep> { step });
        Assert.NotEqual(step, new AStep(step));

        ASubmodule submodule = new ASubmodule("neck");
        submodule.AddParameter("pain", parameter);
        ASubmodule subClone = submodule.Clone();
        Assert.Contains(subClone, new HashSet<ASubmodule> { submodule });
        AParameter held = subClone.ParameterManager.Parameters["pain"];
        Assert.Equal(parameter, held);
        Assert.NotSame(parameter, held);
        Assert.NotEqual(submodule, new ASubmodule(submodule));
    }
}
