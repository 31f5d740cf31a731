// The assessment scene, built as Unity would load it: the objects, their components and the
// serialized fields a scene file would fill (private ones through reflection). Prefabs are kept out
// of the running scene as assets.
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Valve.VR;

/// <summary>
/// Holds the objects that the example drives and reads after the build. Create fills these fields,
/// and Session reaches the scene only through them.
/// </summary>
public class Scene
{
    public Transform Head;
    public GameManager GameManager;
    public ObjectManager ObjectManager;
    public UIManager UIManager;
    public ViseurController Sight;
    public Animator Avatar;
    /// <summary>
    /// One action object is shared three ways: the target's actionsSelection, GameManager's
    /// Action_SetPainThreshold, and Session's trigger command. A single right-hand press is
    /// therefore seen by both scripts in the same frame.
    /// </summary>
    public SteamVR_Action_Boolean Selection = new SteamVR_Action_Boolean();
    public GameObject Popup, Feedback, DebutText, FinText, InvalidZoneText, Center;
    public GameObject[] Pools, Lines, Indicators;
    public Image[] Panels, Dials;
    public GameObject[] PainMarkers;
    public Text[] Amplitudes, Thresholds;
    public Text Step, Udi;
    public Toggle Automatic;
    public Button[] Buttons;
    public Material FrozenLine;
    /// <summary>
    /// The sight and the target prefab share these two colours. Session decides "valid" by
    /// comparing the sight's material colour with Sight.validColor.
    /// </summary>
    static readonly Color Valid = new Color(0.2f, 0.8f, 0.2f), Invalid = new Color(0.8f, 0.2f, 0.2f);

    /// <summary>
    /// These are report labels. They are matched by index with VariableNames, Amplitudes and
    /// Thresholds, which all have six entries in the same order.
    /// </summary>
    public static readonly string[] Movements = { "Rotation D", "Rotation G", "Extension", "Flexion", "Inclinaison D", "Inclinaison G" };
    /// <summary>
    /// Each name builds a child name and a UIManager field name, such as MA_RotationD or
    /// PT_RotationD. The order must match Movements, because Report pairs the arrays by index.
    /// </summary>
    static readonly string[] VariableNames = { "RotationD", "RotationG", "Extension", "Flexion", "InclinaisonD", "InclinaisonG" };

    public static Scene Build()
    {
        Scene scene = new Scene();
        // Create is passed to Engine.Load instead of being called here. The fields of the returned
        // scene are the ones Create sets.
        Engine.Load(scene.Create);
        return scene;
    }

    /// <summary>
    /// Looks up an instance field by name, whether public or private. A misspelt name gives a null
    /// FieldInfo, so SetValue throws. A value of the wrong type makes SetValue throw
    /// ArgumentException.
    /// </summary>
    static void Set(object target, string field, object value) =>
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(target, value);

    static GameObject Child(string name, Transform parent, bool active = true)
    {
        GameObject go = new GameObject(name);
        // Passing false keeps the local position, rotation and scale as set afterwards rather than
        // preserving world ones. A null parent leaves the object at the root.
        if (parent != null) go.transform.SetParent(parent, false);
        // The active flag is applied after parenting. Objects made with active false therefore
        // start hidden even under an active parent.
        go.SetActive(active);
        return go;
    }

    static Material Material(string name, Color color) => new Material { name = name, color = color };

    static Color Html(string html)
    {
        // Every code passed here is six-digit #RRGGBB; for example, #FFD200 gives (1, 0.82, 0).
        ColorUtility.TryParseHtmlString(html, out Color color);
        return color;
    }

    void Create()
    {
        // A root object carrying the Variables component. Session resets the static
        // Variables.StageID before building.
        Child("Variables", null).AddComponent<Variables>();

        // The headset: the camera at standing height; the sight hangs at eye height (camera
        // height plus eyeOffset) and reaches past the arcs, so that it crosses the target or the
        // centre the head points at. ViseurController scales it to (0.1, radius, 0.1) and places
        // it radius + 1 ahead; its box is a thin rod from half the radius to one and a half.
        Head = Child("Camera", null).transform;
        Head.position = new Vector3(0f, 1.6f, 0f);
        Transform eyes = Child("Eyes", Head).transform;
        // Eye height works out to 1.6 + 0.2 = 1.8 m in world space.
        eyes.localPosition = new Vector3(0f, 0.2f, 0f);
        GameObject sight = Child("Viseur", eyes);
        sight.AddComponent<MeshRenderer>().material = Material("Sight", Invalid);
        BoxCollider rod = sight.AddComponent<BoxCollider>();
        rod.center = new Vector3(0f, 0f, -10f);
        rod.size = new Vector3(0.1f, 0.01f, 10f);
        // Collider.attachedRigidbody walks up from the collider's own transform. It therefore
        // finds this body on the sight itself.
        sight.AddComponent<Rigidbody>();
        Sight = sight.AddComponent<ViseurController>();
        // These are only starting values. ViseurController replaces the position and scale from
        // the radius.
        sight.transform.localPosition = new Vector3(0f, 0f, 2f);
        sight.transform.localScale = new Vector3(0.1f, 1f, 0.1f);

        // ObjectManager and its children: the four arcs, then the pools.
        GameObject managerObject = Child("ObjectManager", null);
        ObjectManager = managerObject.AddComponent<ObjectManager>();
        // All four arcs share this one material.
        Material lineDefault = Material("Line", Color.white);
        // The frozen material is kept as a field because Session detects a frozen arc by
        // reference. It checks that a line's sharedMaterial is this very object, which GameManager
        // receives as m_line_freezeColor.
        FrozenLine = Material("LineFrozen", new Color(0.4f, 0.4f, 0.4f));
        // Index order is L, R, Up, Bottom for Lines and Pools alike. Session's labels "left,
        // right, up, down" follow the same order.
        string[] sides = { "L", "R", "Up", "Bottom" };
        Lines = new GameObject[4];
        for (int i = 0; i < 4; i++)
        {
            Lines[i] = Child("LineRenderer_" + sides[i], managerObject.transform);
            Lines[i].AddComponent<LineRenderer>().material = lineDefault;
        }
        Transform pool = Child("ObjectPool", managerObject.transform).transform;
        string[] poolNames = { "HorizontalObjects_L", "HorizontalObjects_R", "VerticalObjects_Up", "VerticalObjects_Bottom" };
        Pools = new GameObject[4];
        // Pools[i] belongs with Lines[i]. Session counts a path's targets only while both are
        // active.
        for (int i = 0; i < 4; i++) Pools[i] = Child(poolNames[i], pool);
        // Center sits under the pool. Its pivot carries the trigger box, the TargetManager and the
        // halo.
        Center = Child("Center", pool);
        GameObject pivot = Child("CenterPivot", Center.transform);
        // A flat plate 0.3 m square and 0.02 m thick.
        pivot.transform.localScale = new Vector3(0.3f, 0.3f, 0.02f);
        MeshRenderer pivotRenderer = pivot.AddComponent<MeshRenderer>();
        pivotRenderer.material = Material("Center", Color.white);
        pivot.AddComponent<BoxCollider>().isTrigger = true;
        TargetManager targetManager = pivot.AddComponent<TargetManager>();
        GameObject halo = Child("Halo", pivot.transform);
        // Turns the halo about its z axis, with the vector (0, 0, 90) handed to CFX_AutoRotate.
        // TargetManager receives the halo as haloEffect.
        halo.AddComponent<CFX_AutoRotate>().rotation = new Vector3(0f, 0f, 90f);

        // The centre canvas: dial background, then the panels D and G, each holding its dial, which
        // holds the pain marker.
        GameObject canvas = Child("CenterCanvas", null);
        GameObject background = Child("InclinaisonBackground", canvas.transform);
        background.AddComponent<Image>();
        Panels = new Image[2];
        Dials = new Image[2];
        PainMarkers = new GameObject[2];
        // Index 0 is D and index 1 is G in Panels, Dials and PainMarkers. GameManager and
        // TargetManager receive [0] as the D field and [1] as the G field.
        for (int i = 0; i < 2; i++)
        {
            string side = i == 0 ? "D" : "G";
            GameObject panel = Child("InclinaisonPanel_" + side, canvas.transform);
            Panels[i] = panel.AddComponent<Image>();
            GameObject dial = Child("Inclinaison" + side, panel.transform);
            Dials[i] = dial.AddComponent<Image>();
            PainMarkers[i] = Child("PainThreshold_I" + side, dial.transform);
            PainMarkers[i].AddComponent<Image>();
        }

        // The target prefab and the end effect prefab.
        GameObject sample = Engine.Asset("Sample");
        // The template that ObjectManager receives as "sample". Its scale of 0.05 is carried by
        // every target made from it.
        sample.transform.localScale = new Vector3(0.05f, 0.05f, 0.05f);
        Material sampleMaterial = Material("Sample", Color.white);
        Material painMaterial = Material("PainThreshold", new Color(0.9f, 0.1f, 0.1f));
        sample.AddComponent<MeshRenderer>().material = sampleMaterial;
        sample.AddComponent<BoxCollider>().isTrigger = true;
        ObjectPropController target = sample.AddComponent<ObjectPropController>();
        target.defaultColor = new Color(0.9f, 0.9f, 0.9f);
        target.validColor = Valid;
        // painColor is taken from painMaterial so that the colour and the material set as
        // m_painThreshold cannot drift apart.
        target.painColor = painMaterial.color;
        target.limitColor = new Color(1f, 0.6f, 0f);
        target.FreezedValidColor = new Color(0.1f, 0.4f, 0.1f);
        // These fields are private on ObjectPropController, so they go through Set. The left and
        // right sources are the same ones given to GameManager.
        Set(target, "inputSource_G", SteamVR_Input_Sources.LeftHand);
        Set(target, "inputSource_D", SteamVR_Input_Sources.RightHand);
        Set(target, "actionsSelection", Selection);
        Set(target, "m_sample", sampleMaterial);
        Set(target, "m_painThreshold", painMaterial);
        foreach (string effect in new[] { "effect_D", "effect_G", "effect_Up", "effect_Down" })
        {
            // Each effect starts inactive. With OnlyDeactivate set, the effect is switched off
            // rather than destroyed, so the template keeps it.
            GameObject fx = Child(effect, sample.transform, active: false);
            fx.AddComponent<CFX_AutoDestructShuriken>().OnlyDeactivate = true;
            // The child's name doubles as the field name, so effect_D, effect_G, effect_Up and
            // effect_Down must exist on ObjectPropController.
            Set(target, effect, fx);
        }
        // UnityEvent.Invoke calls listeners in the order they were added. updateTrigger therefore
        // always runs before updateColor.
        target.SequenceModifier.AddListener(target.updateTrigger);
        target.SequenceModifier.AddListener(target.updateColor);
        GameObject finEffect = Engine.Asset("FinEffect");
        // Session counts live clones named "FinEffect(Clone)" carrying this component to report
        // end effects.
        finEffect.AddComponent<CFX_AutoDestructShuriken>();
        finEffect.GetComponent<ParticleSystem>().duration = 2f;

        // ObjectManager is given the LineRenderer components, whereas GameManager later gets the
        // GameObjects of the same four arcs.
        Set(ObjectManager, "cameraPosition", Head);
        Set(ObjectManager, "LineRenderer_L", Lines[0].GetComponent<LineRenderer>());
        Set(ObjectManager, "LineRenderer_R", Lines[1].GetComponent<LineRenderer>());
        Set(ObjectManager, "LineRenderer_Up", Lines[2].GetComponent<LineRenderer>());
        Set(ObjectManager, "LineRenderer_Bottom", Lines[3].GetComponent<LineRenderer>());
        Set(ObjectManager, "objectPool", pool.gameObject);
        Set(ObjectManager, "sample", sample);
        Set(ObjectManager, "centerCanvas", canvas);
        // center is public, so it is assigned directly rather than through Set.
        ObjectManager.center = Center;

        // Texts and indicators shown in the headset.
        DebutText = Child("DebutText", null);
        FinText = Child("FinText", null, active: false);
        InvalidZoneText = Child("InvalidZoneText", null, active: false);
        GameObject indicators = Child("Indicators", null);
        // Each indicator is created under this name and set into the GameManager field of the same
        // name in the loop below.
        string[] indicatorNames = { "indicator_R", "indicator_L", "indicator_Up", "indicator_Bottom", "indicator_IR", "indicator_IL" };

        Set(Sight, "objectManager", ObjectManager);
        Set(Sight, "invalidZoneText", InvalidZoneText);
        Sight.validColor = Valid;
        Sight.invalidColor = Invalid;

        Set(targetManager, "haloEffect", halo);
        // TargetManager and GameManager hold the same two dial Images, so a change made by either
        // script is what Session reads.
        Set(targetManager, "inclinaisonD", Dials[0]);
        Set(targetManager, "inclinaisonG", Dials[1]);

        GameManager = Child("GameManager", null).AddComponent<GameManager>();
        GameManager.cameraTransform = Head;
        Set(GameManager, "objectManager", ObjectManager);
        Set(GameManager, "viseur", Sight);
        // GameManager's Center is the pivot's MeshRenderer, not the Center object itself.
        Set(GameManager, "Center", pivotRenderer);
        Set(GameManager, "LineRenderer_L", Lines[0]);
        Set(GameManager, "LineRenderer_R", Lines[1]);
        Set(GameManager, "LineRenderer_Up", Lines[2]);
        Set(GameManager, "LineRenderer_Bottom", Lines[3]);
        Set(GameManager, "m_line_defaultColor", lineDefault);
        Set(GameManager, "m_line_freezeColor", FrozenLine);
        Set(GameManager, "inclinaisonBackground", background);
        Set(GameManager, "inclinaisonPanel_D", Panels[0].gameObject);
        Set(GameManager, "inclinaisonPanel_G", Panels[1].gameObject);
        Set(GameManager, "inclinaisonD", Dials[0]);
        Set(GameManager, "inclinaisonG", Dials[1]);
        Set(GameManager, "painThreshold_ID", PainMarkers[0]);
        Set(GameManager, "painThreshold_IG", PainMarkers[1]);
        Set(GameManager, "objectPool_L", Pools[0]);
        Set(GameManager, "objectPool_R", Pools[1]);
        Set(GameManager, "objectPool_Up", Pools[2]);
        Set(GameManager, "objectPool_Bottom", Pools[3]);
        Set(GameManager, "inputSource_G", SteamVR_Input_Sources.LeftHand);
        Set(GameManager, "inputSource_D", SteamVR_Input_Sources.RightHand);
        Set(GameManager, "Action_SetPainThreshold", Selection);
        Set(GameManager, "debutText", DebutText);
        Set(GameManager, "finEffect", finEffect);
        Set(GameManager, "finText", FinText);
        // No field keeps the action text, so Session never reports it.
        Set(GameManager, "actionText", Child("ActionText", null, active: false));
        Indicators = new GameObject[indicatorNames.Length];
        for (int i = 0; i < indicatorNames.Length; i++)
        {
            // Indicators start hidden. Session lists the active ones by name, with the underscore
            // turned into a space.
            Indicators[i] = Child(indicatorNames[i], indicators.transform, active: false);
            Indicators[i].AddComponent<Image>();
            Set(GameManager, indicatorNames[i], Indicators[i]);
        }
        Set(GameManager, "inclinaisonPanelColor", Html("#3C8CB4"));
        // This colour matches the one Session tests for "recoloured": 0x16/255, 0x5A/255,
        // 0x78/255.
        Set(GameManager, "inclinaisonCircleBackgroundColor", Html("#165A78"));
        Set(GameManager, "inclinaisonCircleBorderColor", Color.white);
        Set(GameManager, "inclinaisonIndicatorColor", Html("#FFD200"));

        Avatar = Child("Avatar", null).AddComponent<Animator>();
        // Session reads the avatar's Animator bools to tell which movement it is playing.
        Avatar.gameObject.AddComponent<ModelController>();

        QuitManager quitManager = Child("QuitManager", null).AddComponent<QuitManager>();
        // This is the menu scene index. Once a scene is loaded and GameManager reads null, Report
        // prints that build index.
        quitManager.menuSceneIndex = 0;
        quitManager.BeforeApplicationQuit.AddListener(() => System.Console.WriteLine("BeforeApplicationQuit: the session's results are handed on."));

        // The screen's button listeners bind to the ObjectManager and GameManager instances. Both
        // must therefore exist before this call.
        CreateScreen();
    }

    // The clinician's screen.
    void CreateScreen()
    {
        GameObject screen = Child("ClinicianScreen", null);
        UIManager = screen.AddComponent<UIManager>();
        Automatic = Child("Automatique", screen.transform).AddComponent<Toggle>();
        Popup = Child("CalibrationPopUp", screen.transform);
        Feedback = Child("CalibrationFeedback", screen.transform, active: false);
        // The button order is Calibrer 0, PopUp 1, Commencer 2, Arreter 3. Session tests the PopUp
        // tint through [1] and Arreter's visibility through [3].
        string[] names = { "Calibrer", "PopUp", "Commencer", "Arreter" };
        Buttons = new Button[names.Length];
        for (int i = 0; i < names.Length; i++)
        {
            GameObject button = Child(names[i], screen.transform);
            button.AddComponent<Image>();
            Buttons[i] = button.AddComponent<Button>();
        }
        // Listeners run in the order added, so calibration happens before the feedback is shown.
        Buttons[0].onClick.AddListener(ObjectManager.calibrate);
        Buttons[0].onClick.AddListener(UIManager.activerCalibrationFeedback);
        Buttons[1].onClick.AddListener(UIManager.DisplayCalibrationPopUp);
        Buttons[2].onClick.AddListener(GameManager.startSession);
        // Calibrer hides Arreter; the scene shows it again when a session is started.
        Buttons[2].onClick.AddListener(() => Buttons[3].gameObject.SetActive(true));
        // Arreter calls GameManager.stopSession, the counterpart of Commencer's startSession.
        Buttons[3].onClick.AddListener(GameManager.stopSession);

        Set(UIManager, "automatic", Automatic);
        // UIManager is handed Arreter's GameObject, which is the object the Commencer listener
        // above shows again.
        Set(UIManager, "buttonArreter", Buttons[3].gameObject);
        Set(UIManager, "popup", Popup);
        Set(UIManager, "popupFeedback", Feedback);
        Set(UIManager, "highlightColor", Html("#FFD200"));
        Set(UIManager, "CalibrationPopUpButton", Buttons[1]);
        Set(UIManager, "CalibrerButton", Buttons[0]);
        Amplitudes = new Text[6];
        Thresholds = new Text[6];
        // Six text pairs are created. Each child and its UIManager field share one name, so a
        // mismatch makes Set throw.
        for (int i = 0; i < 6; i++)
        {
            Amplitudes[i] = Child("MA_" + VariableNames[i], screen.transform).AddComponent<Text>();
            Thresholds[i] = Child("PT_" + VariableNames[i], screen.transform).AddComponent<Text>();
            Set(UIManager, "MA_" + VariableNames[i], Amplitudes[i]);
            Set(UIManager, "PT_" + VariableNames[i], Thresholds[i]);
        }
        Step = Child("CurrentStep", screen.transform).AddComponent<Text>();
        Udi = Child("ProductUID", screen.transform).AddComponent<Text>();
        Set(UIManager, "currentStep", Step);
        Set(UIManager, "text_productUID", Udi);
        // These identifiers are set in code on a fresh ScriptableObject instead of being loaded
        // from an asset.
        SoftwareInformations info = ScriptableObject.CreateInstance<SoftwareInformations>();
        info.productID = "NECK-ROM-0001";
        info.softwareVersion = "1.0.0";
        Set(UIManager, "softwareInformations", info);
    }
}
