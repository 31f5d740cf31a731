/*
 * Holds the mode flag and measurements that the screens share, as one component kept across scene
 * loads. Instance finds the existing component or creates one. StageID is static, so it can be
 * read without an instance.
 */
using UnityEngine;

public class Variables : MonoBehaviour
{
    // Singleton pattern.
    private static Variables instance;

    [Header ("Parameters")]
    public bool isAutomatic = true; // True by default.

    [Header("State indicator variables")]
    public static int StageID = 0; // 0 = Calibration, 1 =Rotation_D, 2 = Rotation_G, 3 = Extension, 4 = Flexion, 5= Inclinaison D, 6 = Inclinaison G

    [Header ("Maximum amplitudes")]
    public float MA_Flexion;
    public float MA_Extension;
    public float MA_RotationG;
    public float MA_RotationD;
    public float MA_InclinaisonG;
    public float MA_InclinaisonD;

    [Header ("Pain Thresholds")]
    public float PT_Flexion;
    public float PT_Extension;
    public float PT_RotationG;
    public float PT_RotationD;
    public float PT_InclinaisonG;
    public float PT_InclinaisonD;


    /// <summary>
    /// Looks up the instance lazily: first in the cache, then in the scene, and otherwise on a new
    /// GameObject.
    /// </summary>
    public static Variables Instance {
        get {
            if (instance == null) {
                instance = FindObjectOfType<Variables>();
                if (instance == null) {
                    GameObject obj = new GameObject("Variables");
                    instance = obj.AddComponent<Variables>();
                }
            }
            return instance;
        }
    }

    void Awake() {
        // The first Variables to wake becomes the instance, and the GameObject of any later
        // duplicate is destroyed.
        if (instance == null || instance == this) {
            instance = this;
        } else {
            Destroy(gameObject);
        }
        DontDestroyOnLoad(gameObject);
    }

    void Start() {
        // Overrides any inspector value, so the automatic mode always starts on.
        this.isAutomatic = true;
    }
}
