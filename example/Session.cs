// Runs the scene from typed commands, frame by frame, and reports what the clinician's panel and
// the headset show.
using System;
using System.Globalization;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Valve.VR;

/// <summary>
/// Wraps a built Scene. Each command is turned into a fixed run of engine frames, and the resulting
/// state is read back as text.
/// </summary>
public class Session
{
    /// <summary>Frames each command runs, so that the scripts see it and its triggers and measures follow.</summary>
    public const int FramesPerCommand = 5;

    public readonly Scene Scene;

    /// <summary>
    /// Report treats a null GameManager as the menu scene having been loaded.
    /// </summary>
    public bool Ended => Engine.HasQuit || Scene.GameManager == null;

    Session(Scene scene) { Scene = scene; }

    public static Session Start()
    {
        // The engine is reset before building. StageID is also set back to 0, since a static keeps
        // its value across sessions in one process.
        Engine.Reset();
        Variables.StageID = 0;
        Session session = new Session(Scene.Build());
        // The opening frames let the scripts start before the first report.
        session.Frames(FramesPerCommand);
        return session;
    }

    void Frames(int count)
    {
        // Stops early if the program quits partway through the run.
        for (int i = 0; i < count && !Engine.HasQuit; i++) Engine.Frame();
    }

    /// <summary>Runs one command and returns the report that follows it.</summary>
    public string Do(string command)
    {
        string[] words = command.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0) return "";
        // Rejoins the remaining words with single spaces. For example, "key joystick button 7"
        // gives "joystick button 7".
        string rest = string.Join(' ', words.Skip(1));
        try
        {
            switch (words[0])
            {
                case "head":
                    // The angles are pitch, yaw and roll, parsed in invariant culture. Fewer than
                    // three raise IndexOutOfRangeException, which ends in Usage; extra angles are
                    // ignored.
                    float[] angles = words.Skip(1).Select(w => float.Parse(w, CultureInfo.InvariantCulture)).ToArray();
                    Scene.Head.rotation = Quaternion.Euler(angles[0], angles[1], angles[2]);
                    break;
                case "key":
                    Engine.Press(rest);
                    break;
                case "trigger":
                    // Press records frameCount + 1, so stateDown is true only during the next
                    // frame, which Frames below runs.
                    Scene.Selection.Press(SteamVR_Input_Sources.RightHand);
                    break;
                case "click":
                    string refused = Click(rest);
                    // A refused click returns its message without running any frames.
                    if (refused != null) return refused + Environment.NewLine;
                    break;
                case "wait":
                    // An empty or malformed count throws FormatException, which leads to Usage.
                    float end = Time.time + float.Parse(rest, CultureInfo.InvariantCulture);
                    while (Time.time < end - 1e-4f && !Engine.HasQuit) Engine.Frame();
                    return Report();
                default:
                    return Usage();
            }
        }
        catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException || e is ArgumentException)
        {
            return Usage();
        }
        Frames(FramesPerCommand);
        return Report();
    }

    static string Usage() =>
        "Commands: head PITCH YAW ROLL | key Return|Backspace|C|Escape|joystick button 7 | trigger | click Calibrer|PopUp|Commencer|Arreter|Automatique | wait SECONDS" + Environment.NewLine;

    /// <summary>
    /// Returns null when the click is done, or a message explaining why it was refused. Automatique
    /// only flips isOn; it has no listeners.
    /// </summary>
    string Click(string name)
    {
        if (name == Scene.Automatic.name)
        {
            Scene.Automatic.isOn = !Scene.Automatic.isOn;
            return null;
        }
        Button button = Scene.Buttons.FirstOrDefault(b => b.name == name);
        if (button == null) return "No button " + name + " on the clinician's screen.";
        // A button hidden by its own object or by a parent cannot be clicked, just as it could not
        // be on screen.
        if (!button.gameObject.activeInHierarchy) return "The " + name + " button is hidden.";
        button.onClick.Invoke();
        return null;
    }

    /// <summary>The clinician's panel as UIManager shows it, then one line of what the headset shows.</summary>
    public string Report()
    {
        StringBuilder s = new StringBuilder();
        // Quitting is checked first, because a quit run also leaves nothing to read.
        if (Engine.HasQuit) return "The program has quit." + Environment.NewLine;
        if (Scene.GameManager == null) return "Menu scene " + SceneManager.GetActiveScene().buildIndex + " loaded." + Environment.NewLine;
        Scene sc = Scene;
        s.AppendLine("Step: " + sc.Step.text + " | Automatique: " + (sc.Automatic.isOn ? "on" : "off") + " | " + sc.Udi.text);
        s.AppendLine("  Maximum amplitude: " + string.Join(", ", Scene.Movements.Select((m, i) => m + " " + sc.Amplitudes[i].text)));
        s.AppendLine("  Pain threshold:    " + string.Join(", ", Scene.Movements.Select((m, i) => m + " " + sc.Thresholds[i].text)));
        // "tinted" means the PopUp button's image is no longer plain white.
        s.AppendLine("  Screen: popup " + Shown(sc.Popup) + (sc.Buttons[1].GetComponent<Image>().color == Color.white ? "" : " (button tinted)")
            + ", feedback " + Shown(sc.Feedback) + ", Arreter " + Shown(sc.Buttons[3].gameObject));
        s.AppendLine("  Headset: " + Headset());
        return s.ToString();
    }

    static string Shown(GameObject go) => go.activeInHierarchy ? "shown" : "hidden";

    string Headset()
    {
        Scene sc = Scene;
        var parts = new System.Collections.Generic.List<string>();
        if (sc.DebutText.activeInHierarchy) parts.Add("start text");
        if (sc.Sight.gameObject.activeInHierarchy)
            parts.Add("sight " + (sc.Sight.GetComponent<MeshRenderer>().material.color == sc.Sight.validColor ? "valid" : "invalid"));
        if (sc.InvalidZoneText.activeInHierarchy) parts.Add("invalid-zone text");
        if (sc.Center.activeInHierarchy) parts.Add("centre");
        string[] paths = { "left", "right", "up", "down" };
        for (int i = 0; i < 4; i++)
        {
            if (!sc.Lines[i].activeInHierarchy) continue;
            // An inactive pool counts as holding zero targets.
            ObjectPropController[] targets = sc.Pools[i].activeInHierarchy
                ? Enumerable.Range(0, sc.Pools[i].transform.childCount).Select(c => sc.Pools[i].transform.GetChild(c).GetComponent<ObjectPropController>()).ToArray()
                : new ObjectPropController[0];
            bool frozen = sc.Lines[i].GetComponent<LineRenderer>().sharedMaterial == sc.FrozenLine;
            parts.Add("path " + paths[i] + (frozen ? " (frozen)" : "") + ": " + targets.Length + " targets, "
                + targets.Count(t => t.isAchieved) + " reached, " + targets.Count(t => t.isMarked) + " pain");
        }
        for (int i = 0; i < 2; i++)
        {
            if (!sc.Panels[i].gameObject.activeInHierarchy) continue;
            string dial = "dial " + (i == 0 ? "D" : "G") + " " + sc.Dials[i].fillAmount.ToString("0.000", CultureInfo.InvariantCulture);
            // These compare against the dial background colour #165A78 and a grey #ADADAD.
            if (sc.Dials[i].color == new Color(0x16 / 255f, 0x5A / 255f, 0x78 / 255f)) dial += " recoloured";
            if (sc.Panels[i].color == new Color(0xAD / 255f, 0xAD / 255f, 0xAD / 255f)) dial += " greyed";
            if (sc.PainMarkers[i].activeInHierarchy)
                dial += " pain marker " + Signed(sc.PainMarkers[i].transform.eulerAngles.z).ToString("0.0", CultureInfo.InvariantCulture);
            parts.Add(dial);
        }
        foreach (GameObject indicator in sc.Indicators.Where(i => i.activeInHierarchy)) parts.Add(indicator.name.Replace('_', ' '));
        if (sc.FinText.activeInHierarchy) parts.Add("end text");
        int effects = UnityEngine.Object.FindObjectsOfType<CFX_AutoDestructShuriken>().Count(e => e.name == "FinEffect(Clone)");
        if (effects > 0) parts.Add(effects + " end effect" + (effects > 1 ? "s" : ""));
        // Takes the first movement, in this order, whose Animator bool is true; if none is, the
        // avatar is "still".
        string moving = new[] { "RotationD", "RotationG", "Extension", "Flexion", "InclinaisonD", "InclinaisonG" }.FirstOrDefault(sc.Avatar.GetBool);
        parts.Add("avatar " + (moving ?? "still"));
        return string.Join(" | ", parts);
    }

    /// <summary>
    /// Values above 180 wrap negative: 181 gives -179, while 180 stays 180.
    /// </summary>
    static float Signed(float degrees) => degrees > 180f ? degrees - 360f : degrees;
}
