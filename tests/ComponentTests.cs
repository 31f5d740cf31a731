/*
 * Builds objects by hand and steps Engine.Frame at a fixed captureDeltaTime to check single
 * scripts. The constructor resets the engine, the step and the static StageID before each test,
 * since this shared static state may have been changed by another test.
 */
using System;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// C1 to C5: the scripts a scene holds, run frame by frame by the stand-in engine.
public class ComponentTests
{
    public ComponentTests()
    {
        Engine.Reset();
        Time.captureDeltaTime = 0.02f;
        Variables.StageID = 0;
    }

    /// <summary>
    /// Steps frames until Time.time reaches the end time; the 1e-4 slack stops float rounding from
    /// adding a frame, so 0.9 seconds at 0.02 is 45 frames.
    /// </summary>
    static void RunFor(float seconds)
    {
        float end = Time.time + seconds;
        while (Time.time < end - 1e-4f) Engine.Frame();
    }

    [Fact]
    public void C1_EffectRemovesItselfOnceItsParticlesEnd()
    {
        GameObject effect = new GameObject("Effect");
        effect.AddComponent<CFX_AutoDestructShuriken>();
        effect.GetComponent<ParticleSystem>().duration = 1f;
        GameObject kept = new GameObject("Kept");
        kept.AddComponent<CFX_AutoDestructShuriken>().OnlyDeactivate = true;

        // With a 1 second duration the effect is still there at 0.9 s and destroyed by 1.6 s; the
        // kept one is only deactivated, and reactivating it runs the same timer again.
        RunFor(0.9f);
        Assert.True(effect != null && kept.activeSelf);
        RunFor(0.7f);
        Assert.True(effect == null);
        Assert.True(kept != null && !kept.activeSelf);

        kept.SetActive(true);
        RunFor(0.9f);
        Assert.True(kept.activeSelf);
        RunFor(0.7f);
        Assert.False(kept.activeSelf);
    }

    [Theory]
    [InlineData(0.02f, 50)]
    [InlineData(0.1f, 10)]
    public void C2_TurnsByDegreesPerSecond(float step, int frames)
    {
        // Both cases run one second (50 x 0.02 and 10 x 0.1), so 90 degrees per second ends at 90
        // whatever the step.
        Time.captureDeltaTime = step;
        GameObject halo = new GameObject("Halo");
        halo.AddComponent<CFX_AutoRotate>().rotation = new Vector3(0f, 90f, 0f);
        for (int i = 0; i < frames; i++) Engine.Frame();
        Assert.Equal(90f, halo.transform.eulerAngles.y, 2);
    }

    [Fact]
    public void C3_PoolsFillSpawnCycleAndWarn()
    {
        GameObject prefab = Engine.Asset("Spark");
        ObjectPoolManager manager = new GameObject("Pools").AddComponent<ObjectPoolManager>();
        manager.Pools.Add(new ObjectPoolManager.Pool { tag = "spark", prefab = prefab, size = 2 });
        // The first frame fills the pool with two inactive copies.
        Engine.Frame();
        Assert.All(manager.poolDictionary["spark"], o => Assert.False(o.activeSelf));

        GameObject first = ObjectPoolManager.Instance.SpawnFromPool("spark", new Vector3(1f, 2f, 3f), Quaternion.Euler(0f, 45f, 0f));
        GameObject second = manager.SpawnFromPool("spark", Vector3.zero, Quaternion.identity);
        // With two in the pool, the third spawn reuses the first, moved to the new position.
        GameObject third = manager.SpawnFromPool("spark", new Vector3(0f, 5f, 0f), Quaternion.identity);
        Assert.True(first.activeSelf && second.activeSelf && first != second);
        Assert.Same(first, third);
        Assert.Equal(new Vector3(0f, 5f, 0f), third.transform.position);

        StringWriter log = new StringWriter();
        TextWriter console = Console.Out;
        Console.SetOut(log);
        // An unknown tag returns null and writes one line, captured from the console.
        try { Assert.Null(manager.SpawnFromPool("smoke", Vector3.zero, Quaternion.identity)); }
        finally { Console.SetOut(console); }
        Assert.Equal("Pool with tag smoke doesn't exist.", log.ToString().Trim());
    }

    [Fact]
    public void C4_AnimatorBoolsFollowTheStage()
    {
        string[] bools = { "RotationD", "RotationG", "Extension", "Flexion", "InclinaisonD", "InclinaisonG" };
        GameObject avatar = new GameObject("Avatar");
        Animator animator = avatar.AddComponent<Animator>();
        avatar.AddComponent<ModelController>();
        // Stages 1 to 6 each set only their own bool, and 7 and 0 set none.
        foreach (int stage in new[] { 1, 2, 3, 4, 5, 6, 7, 0 })
        {
            Variables.StageID = stage;
            Engine.Frame();
            for (int i = 0; i < bools.Length; i++)
                Assert.Equal(i + 1 == stage, animator.GetBool(bools[i]));
        }
    }

    [Fact]
    public void C5_OneSharedStateKeptAcrossSceneLoads()
    {
        // With none in the scene, Instance makes one named Variables. After a reset the first one
        // added becomes Instance, and loading scene 2 destroys the duplicate and any other object
        // while the instance survives.
        Variables made = Variables.Instance;
        Assert.Equal("Variables", made.name);
        Engine.Reset();

        Variables scene = new GameObject("State").AddComponent<Variables>();
        Assert.Same(scene, Variables.Instance);
        Variables second = new GameObject("Duplicate").AddComponent<Variables>();
        GameObject other = new GameObject("Other");
        SceneManager.LoadScene(2);
        Engine.Frame();
        Assert.True(second == null && other == null);
        Assert.True(scene != null);
        Assert.Same(scene, Variables.Instance);
        Assert.Equal(2, SceneManager.GetActiveScene().buildIndex);
    }
}
