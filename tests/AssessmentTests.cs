/*
 * Runs the neck assessment end to end by typing commands into a Session and asserting on the text
 * report each command returns, along with scene state read through Scene. xUnit makes a new
 * instance of the class for each test, so every test starts its own session, fixes the culture and
 * clears the language on Dispose. Run feeds commands in order and returns only the last report,
 * and Value and Headset pull single figures or lines out of that report for comparison.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using I2.Loc;
using UnityEngine;
using Xunit;

// A1 to A12: the assessment, in the scene example/ builds, driven by the commands a user types.
public class AssessmentTests : IDisposable
{
    /// <summary>
    /// One session per test instance, started in the field initializer, which runs before the
    /// constructor body sets the culture.
    /// </summary>
    readonly Session session = Session.Start();
    Scene Scene => session.Scene;

    /// <summary>
    /// The invariant culture makes the report write decimals with a dot, which the Value pattern
    /// [-\d.]+ needs; under a comma culture 12,3 would be captured as just 12.
    /// </summary>
    public AssessmentTests() => CultureInfo.CurrentCulture = CultureInfo.CurrentUICulture = CultureInfo.InvariantCulture;

    /// <summary>
    /// Dispose runs after each test; A11 switches to French, and clearing the language keeps a
    /// later test's report out of French.
    /// </summary>
    public void Dispose() => LocalizationManager.CurrentLanguage = null;

    /// <summary>
    /// Reads the current report first so that Run() with no commands still returns one (A2);
    /// otherwise each command's report replaces the last and only the final one comes back.
    /// </summary>
    string Run(params string[] commands)
    {
        string report = session.Report();
        foreach (string command in commands) report = session.Do(command);
        return report;
    }

    /// <summary>
    /// Finds the row label, then lazily the first movement name after it on the same line (. does
    /// not cross newlines here), and captures the number that follows: "Maximum amplitude:  ...
    /// Rotation D 30.0" gives "30.0". No match yields an empty string, so a missing row fails as a
    /// plain inequality.
    /// </summary>
    static string Value(string report, string row, string movement) =>
        Regex.Match(report, row + @":\s+.*?" + movement + @" ([-\d.]+)").Groups[1].Value;

    /// <summary>
    /// Single throws unless exactly one report line holds Headset:, so a report with none or two
    /// fails here.
    /// </summary>
    static string Headset(string report) => report.Split('\n').Single(l => l.Contains("Headset:"));

    [Fact]
    public void A1_CalibrationAtStartAndOnEachCommand()
    {
        // The four pools are filled before any command, three with 180 children and one with 181;
        // the loop then checks that calibrating leaves these counts alone.
        Assert.Equal(new[] { 180, 180, 180, 181 }, Scene.Pools.Select(p => p.transform.childCount));
        Assert.True(new Vector3(0f, 1.8f, 1f) == Scene.Center.transform.position);
        Assert.True(new Vector3(0f, 1.8f, 1.5f) == GameObject.Find("CenterCanvas").transform.position);

        // Each way to calibrate is tried in the same session: after calibrating the step is back
        // at Calibration, so the next pass's Commencer starts the rotation again.
        foreach (string calibrate in new[] { "click Calibrer", "key C", "key joystick button 7" })
        {
            string report = Run("click Commencer", "head 0 30 0", "head 0 5 0", calibrate);
            Assert.StartsWith("Step: Calibration", report);
            // Calibrating clears the 30 degrees measured just before, and the new zero is the last
            // head pose, yaw 5, compared to three decimals.
            Assert.Equal("0.0", Value(report, "Maximum amplitude", "Rotation D"));
            Assert.Equal(0f, Quaternion.Angle(Quaternion.Euler(0f, 5f, 0f), Scene.ObjectManager.CalibratedHeadRotation), 3);
            Assert.Matches("popup hidden.*, feedback shown, Arreter hidden", report);
            Assert.Equal(new[] { 180, 180, 180, 181 }, Scene.Pools.Select(p => p.transform.childCount));
            // Feedback is still up 2.7 seconds after calibrating and gone by 3.1 (2.7 plus 0.4),
            // so it hides somewhere in that interval.
            Assert.Contains("feedback shown", Run("wait 2.7"));
            Assert.Contains("feedback hidden", Run("wait 0.4"));
        }
    }

    [Fact]
    public void A2_PopupButtonHidesThenShows()
    {
        Assert.Contains("popup shown (button tinted)", Run());
        Assert.Contains("popup hidden,", Run("click PopUp"));
        Assert.Contains("popup shown (button tinted)", Run("click PopUp"));
    }

    [Fact]
    public void A3_CommencerStartsTheRightRotation()
    {
        string report = Run("click Commencer");
        Assert.StartsWith("Step: Rotation D", report);
        Assert.Contains("path right: 180 targets", report);
        Assert.Contains("indicator R", report);
        Assert.DoesNotContain("start text", report);
    }

    [Fact]
    public void A4_MeasuresOnlyWhileTheSightIsOnThePath()
    {
        // Yaw 30 on the path sets 30.0; the pose 8 50 0 takes the sight off the path, so 50 is not
        // measured and the maximum stays 30.0.
        string report = Run("click Commencer", "head 0 30 0");
        Assert.Equal("30.0", Value(report, "Maximum amplitude", "Rotation D"));
        report = Run("head 8 50 0");
        Assert.Contains("sight invalid | invalid-zone text", report);
        Assert.Equal("30.0", Value(report, "Maximum amplitude", "Rotation D"));

        // Tilt stages count the centre only, and each only its own side.
        report = Run("click Automatique", "head 0 0 0", "key Return", "key Return", "key Return", "key Return", "head 0 0 20", "head 0 0 -25");
        Assert.Equal("25.0", Value(report, "Maximum amplitude", "Inclinaison D"));
    }

    [Fact]
    public void A5_TargetsTurnValidAndFreezeWhenTheStageIsLeft()
    {
        // Manual mode keeps the session on Rotation D while the head moves back and forth;
        // Pools[1] holds the right path's targets.
        Run("click Automatique", "click Commencer", "head 0 30 0");
        ObjectPropController[] targets = Scene.Pools[1].Targets();
        Predicate<ObjectPropController> playing = t => t.transform.GetChild(0).gameObject.activeSelf;
        // The target at x 0.5 has just been reached, and its colour is still easing: neither the
        // valid nor the default colour.
        ObjectPropController entered = targets.First(t => t.isAchieved && Math.Abs(t.transform.position.x - 0.5f) < 0.01f);
        Color easing = entered.GetComponent<MeshRenderer>().material.color;
        Assert.True(easing != entered.validColor && easing != entered.defaultColor);
        // Between 30 and 34 targets are reached at yaw 30, and every target whose first child is
        // active (playing) must be one of them.
        Assert.InRange(targets.Count(t => t.isAchieved), 30, 34);
        Assert.Contains(targets, playing);
        Assert.All(targets.Where(t => playing(t)), t => Assert.True(t.isAchieved));

        // Three seconds later the easing has ended at validColor and no child is playing any more,
        // even after moving away and back.
        Run("wait 3", "head 0 25 0", "head 0 30 0");
        Assert.True(entered.GetComponent<MeshRenderer>().material.color == entered.validColor);
        Assert.DoesNotContain(targets, playing);

        // Return leaves the stage: the right path is reported frozen with only its 32 reached
        // targets, each with a solid collider and the frozen valid colour, and the left path has
        // no reached target on the right side (x > 0).
        string report = Run("key Return");
        Assert.StartsWith("Step: Rotation G", report);
        Assert.Contains("path right (frozen): 32 targets, 32 reached", report);
        Assert.All(Scene.Pools[1].Targets(), t => Assert.True(!t.GetComponent<BoxCollider>().isTrigger && t.CurrentColor == t.FreezedValidColor));
        Assert.DoesNotContain(Scene.Pools[0].Targets(), t => t.isAchieved && t.transform.position.x > 0f);
    }

    [Fact]
    public void A6_PainThresholdOncePerMovement()
    {
        // Backspace at yaw 20 sets the pain threshold; the trigger at 40 is a second press in the
        // same movement and leaves it at 20.0, with one pain mark among 42 reached targets, on a
        // material whose name starts with PainThreshold.
        string report = Run("click Commencer", "head 0 20 0", "key Backspace", "head 0 40 0", "trigger");
        Assert.Equal("20.0", Value(report, "Pain threshold", "Rotation D"));
        Assert.Contains("path right: 180 targets, 42 reached, 1 pain", report);
        ObjectPropController marked = Scene.Pools[1].Targets().Single(t => t.isMarked);
        Assert.StartsWith("PainThreshold", marked.GetComponent<MeshRenderer>().material.name);

        // In Rotation G the press comes while the pose 8 -50 0 has the sight off the path, and the
        // threshold stays 0.0.
        report = Run("click Automatique", "key Return", "head 8 -50 0", "key Backspace");
        Assert.Equal("0.0", Value(report, "Pain threshold", "Rotation G"));

        // Three Returns reach Inclinaison D; roll -20 gives a threshold of 20.0 but a signed
        // marker of -20.0, and in Inclinaison G roll 15 gives a marker of 15.0.
        report = Run("key Return", "key Return", "key Return", "head 0 0 -20", "trigger");
        Assert.Equal("20.0", Value(report, "Pain threshold", "Inclinaison D"));
        Assert.Contains("pain marker -20.0", report);
        report = Run("key Return", "head 0 0 15", "key Backspace");
        Assert.Contains("pain marker 15.0", report);

        // At 100 frames a second every other frame has no physics step; the press falls in one.
        Run("key Return", "click Commencer", "head 0 0 0", "click Calibrer");
        Time.captureDeltaTime = 0.01f;
        // Same threshold and a single pain mark as at the default step.
        report = Run("click Commencer", "head 0 20 0", "key Backspace");
        Assert.Equal("20.0", Value(report, "Pain threshold", "Rotation D"));
        Assert.Contains("1 pain", report);
    }

    [Fact]
    public void A7_AutomaticSessionFromCalibrationToTheEnd()
    {
        // Each swing out and back moves on one stage, but for Inclinaison D coming back only to
        // roll -8 is enough. The expected list follows Scene.Movements: Rotation D 30, Rotation G
        // 25, Extension 20, Flexion 25, Inclinaison D 30, Inclinaison G 25.
        Assert.StartsWith("Step: Rotation D", Run("click Commencer", "head 0 9.5 0", "head 0 0 0"));
        string report = Run("head 0 30 0", "head 0 0 0", "head 0 -25 0", "head 0 0 0", "head -20 0 0", "head 0 0 0",
            "head 25 0 0", "head 0 0 0", "head 0 0 -30");
        Assert.StartsWith("Step: Inclinaison D", report);
        Assert.StartsWith("Step: Inclinaison G", Run("head 0 0 -8"));
        report = Run("head 0 0 25", "head 0 0 0");
        Assert.StartsWith("Step: Fin", report);
        string[] expected = { "30.0", "25.0", "20.0", "25.0", "30.0", "25.0" };
        Assert.Equal(expected, Scene.Movements.Select(m => Value(report, "Maximum amplitude", m)));
    }

    [Fact]
    public void A8_ReturnMovesOnWhenManual()
    {
        // In manual mode, swinging out and back stays on Rotation D; only Return moves on, and it
        // freezes the right path with its 22 reached targets. A further Return at Fin stays at
        // Fin.
        string report = Run("click Automatique", "click Commencer", "head 0 20 0", "head 0 0 0");
        Assert.StartsWith("Step: Rotation D", report);
        report = Run("key Return");
        Assert.StartsWith("Step: Rotation G", report);
        Assert.Contains("path right (frozen): 22 targets, 22 reached", report);
        foreach (string step in new[] { "Extension", "Flexion", "Inclinaison D", "Inclinaison G", "Fin", "Fin" })
            Assert.StartsWith("Step: " + step, Run("key Return"));
    }

    [Fact]
    public void A9_TiltDialsFillAndGreyOut()
    {
        // Both figures equal the angle over 360: 45 / 360 = 0.125 and 18 / 360 = 0.050. Leaving a
        // stage greys its dial and keeps the figure.
        string report = Run("click Automatique", "click Commencer", "key Return", "key Return", "key Return", "key Return", "head 0 0 -45");
        Assert.Contains("dial D 0.125 |", report);
        report = Run("key Return", "head 0 0 18");
        Assert.Contains("dial D 0.125 recoloured greyed | dial G 0.050 |", report);
        Assert.Contains("dial G 0.050 recoloured greyed", Run("key Return"));
    }

    [Fact]
    public void A10_EndScreenThenANewSession()
    {
        // Arreter jumps from Rotation D to Fin; the headset line ends with the end text, one end
        // effect and the avatar on RotationD, without sight or centre, and the effect is gone 2.5
        // seconds later.
        string report = Run("click Commencer", "head 0 30 0", "click Arreter");
        Assert.StartsWith("Step: Fin", report);
        Assert.EndsWith("end text | 1 end effect | avatar RotationD", Headset(report).Trim());
        Assert.DoesNotContain("sight", Headset(report));
        Assert.DoesNotContain("centre", Headset(report));
        Assert.DoesNotContain("end effect", Run("wait 2.5"));

        // Commencer at Fin starts over at Calibration, with amplitudes cleared and every pool
        // emptied; calibrating and then Commencer refill the right path, with 2 targets reached at
        // yaw 0.
        report = Run("click Commencer");
        Assert.StartsWith("Step: Calibration", report);
        Assert.Equal("0.0", Value(report, "Maximum amplitude", "Rotation D"));
        Assert.All(Scene.Pools, p => Assert.Equal(0, p.transform.childCount));
        Assert.Contains("path right: 180 targets, 2 reached", Run("head 0 0 0", "click Calibrer", "click Commencer"));

        // Six Returns in manual mode run through every stage to Fin with no movement, so the
        // avatar is reported still.
        report = Run("click Automatique", "key Return", "key Return", "key Return", "key Return", "key Return", "key Return");
        Assert.StartsWith("Step: Fin", report);
        Assert.EndsWith("end text | 1 end effect | avatar still", Headset(report).Trim());

        // The next session's tilt dials and centre are back in the scene's colours.
        Run("click Commencer", "click Commencer");
        // Two Commencers reach Rotation D; the centre's first child is white again, and four
        // Returns show the Inclinaison D dial empty.
        Assert.True(Color.white == Scene.Center.transform.GetChild(0).GetComponent<MeshRenderer>().material.color);
        Assert.Contains("dial D 0.000 |", Run("key Return", "key Return", "key Return", "key Return"));
    }

    [Fact]
    public void A11_PanelLabelsAndToggle()
    {
        // The amplitude is shown to one decimal, so 12.34 prints as 12.3; the device label
        // switches from UDI to IUD once a frame has passed in French.
        string report = Run("click Commencer", "head 0 12.34 0");
        Assert.Equal("12.3", Value(report, "Maximum amplitude", "Rotation D"));
        Assert.Contains("| UDI : NECK-ROM-0001 - v1.0.0", report);
        LocalizationManager.CurrentLanguage = "French";
        Assert.Contains("| IUD : NECK-ROM-0001 - v1.0.0", Run("wait 0.1"));

        // Automatic mode is on at start, in the shared Variables and on the toggle alike, and each
        // click flips it.
        Assert.True(Variables.Instance.isAutomatic && Scene.Automatic.isOn);
        Assert.Contains("Automatique: off", Run("click Automatique"));
        Assert.False(Variables.Instance.isAutomatic);
        Run("click Automatique");
        Assert.True(Variables.Instance.isAutomatic);
    }

    [Fact]
    public void A12_EscapeLoadsTheMenuOrQuits()
    {
        // Without gp.lock in the parent of the data folder, Escape loads menu scene 0 and ends the
        // session.
        Assert.Equal("Menu scene 0 loaded.", Run("key Escape").Trim());
        Assert.True(session.Ended);

        // With that file present Escape quits instead; console output is captured to look for
        // BeforeApplicationQuit, and finally restores the console and removes the file so that
        // later tests take the menu path.
        string gpLock = Application.dataPath + "/../gp.lock";
        File.WriteAllText(gpLock, "");
        StringWriter output = new StringWriter();
        TextWriter console = Console.Out;
        Console.SetOut(output);
        try
        {
            Session quitting = Session.Start();
            Assert.Equal("The program has quit.", quitting.Do("key Escape").Trim());
        }
        finally
        {
            Console.SetOut(console);
            File.Delete(gpLock);
        }
        Assert.Contains("BeforeApplicationQuit", output.ToString());
    }
}

/// <summary>
/// Lists a pool's children in order as their ObjectPropController; a child without one gives null.
/// </summary>
static class PoolExtensions
{
    public static ObjectPropController[] Targets(this GameObject pool) =>
        Enumerable.Range(0, pool.transform.childCount).Select(i => pool.transform.GetChild(i).GetComponent<ObjectPropController>()).ToArray();
}
