/*
 * Runs a measurement session as a stage machine kept in the static Variables.StageID: 0 is idle,
 * stages 1 to 4 trace the right, left, up and bottom paths, 5 and 6 measure right and left tilt on
 * two dials, and 7 ends the session. Update runs every frame: it refreshes the paths, lets Return
 * advance the stage in manual mode, and records angles. It then redraws the dials, the start and
 * end screens, the stage indicators and the sighting object. Each angle keeps its maximum in
 * Variables.Instance, and a threshold is stored on the first press of Backspace or of the SteamVR
 * action on either hand. Readings are taken only while the viseur's material colour equals its
 * validColor.
 */
using UnityEngine;
using UnityEngine.UI;
using Valve.VR;

public class GameManager : MonoBehaviour
{
    /// <summary>
    /// Source of the live head rotation, compared each frame against
    /// objectManager.CalibratedHeadRotation.
    /// </summary>
    [SerializeField] public Transform cameraTransform;

    /// <summary>
    /// Supplies the calibrated head rotation, the radius used to place panels and effects, the
    /// centre object and clear(), which runs when stage 7 wraps to 0.
    /// </summary>
    [SerializeField] private ObjectManager objectManager;

    /// <summary>
    /// Its MeshRenderer colour gates every reading: angles are taken only when it equals
    /// viseur.validColor.
    /// </summary>
    [SerializeField] private ViseurController viseur;
    [SerializeField] private MeshRenderer Center;

    /// <summary>
    /// One path line per direction, switched on in stage order by showPath.
    /// </summary>
    [Header("Line Renderers")]
    [SerializeField] private GameObject LineRenderer_L;
    [SerializeField] private GameObject LineRenderer_R;
    [SerializeField] private GameObject LineRenderer_Up;
    [SerializeField] private GameObject LineRenderer_Bottom;

    /// <summary>
    /// Materials for the current path and for a finished path.
    /// </summary>
    [SerializeField] private Material m_line_defaultColor;
    [SerializeField] private Material m_line_freezeColor;

    [Header("Inclinaison components")]
    [SerializeField] private GameObject inclinaisonBackground;
    [SerializeField] private GameObject inclinaisonPanel_D;
    [SerializeField] private GameObject inclinaisonPanel_G;
    [SerializeField] private Image inclinaisonD;
    [SerializeField] private Image inclinaisonG;
    /// <summary>
    /// Threshold markers on the right and left dials, hidden in Start and turned to the recorded
    /// angle on the first press.
    /// </summary>
    [SerializeField] private GameObject painThreshold_ID;
    [SerializeField] private GameObject painThreshold_IG;

    /// <summary>
    /// The children of each pool carry an ObjectPropController, and changeStage invokes each
    /// child's SequenceModifier when its direction ends.
    /// </summary>
    [Header("Object pools")]
    [SerializeField] private GameObject objectPool_L;
    [SerializeField] private GameObject objectPool_R;
    [SerializeField] private GameObject objectPool_Up;
    [SerializeField] private GameObject objectPool_Bottom;

    [Header("Input references")]
    [SerializeField] private SteamVR_Input_Sources inputSource_G;
    [SerializeField] private SteamVR_Input_Sources inputSource_D;
    [SerializeField] private SteamVR_Action_Boolean Action_SetPainThreshold;

    [Header("Visual effects")]
    [SerializeField] private GameObject debutText;
    [SerializeField] private GameObject finEffect;
    /// <summary>
    /// Latch so the end effect is created once per entry into stage 7; displayFinSession re-arms it
    /// whenever the stage is not 7.
    /// </summary>
    private bool finEffectDisplayed = false;
    [SerializeField] private GameObject finText;
    [SerializeField] private GameObject actionText;
    [SerializeField] private GameObject indicator_R;
    [SerializeField] private GameObject indicator_L;
    [SerializeField] private GameObject indicator_Up;
    [SerializeField] private GameObject indicator_Bottom;
    [SerializeField] private GameObject indicator_IR;
    [SerializeField] private GameObject indicator_IL;

    [Header("Colors")]
    [SerializeField] private Color inclinaisonPanelColor;
    [SerializeField] private Color inclinaisonCircleBackgroundColor;
    [SerializeField] private Color inclinaisonCircleBorderColor;
    [SerializeField] private Color inclinaisonIndicatorColor;
    // ADADADFF : panel
    // 165A78 : background
    // FFFFFF : border
    // The scene's colours of the dial fills and the centre, which startSession restores.
    private Color inclinaisonColor_D, inclinaisonColor_G, centerColor;

    /// <summary>
    /// The colours must be cached before anything changes them, so that startSession can restore
    /// the scene's values later.
    /// </summary>
    void Start()
    {
        inclinaisonColor_D = inclinaisonD.color;
        inclinaisonColor_G = inclinaisonG.color;
        centerColor = Center.material.color;
        // clearDisplay moves the dial panels, and it is called only here, so the offset is applied
        // once per scene load.
        clearDisplay();
        painThreshold_ID.SetActive(false);
        painThreshold_IG.SetActive(false);
    }

    /// <summary>
    /// The order matters: calculateAngles runs before displayInclinaisonFillAmount, so each dial
    /// shows the maximum from this frame. A stage changed by Return gets its paths from showPath on
    /// the next frame.
    /// </summary>
    void Update()
    {
        showPath();

        // Return is ignored in automatic mode and at stage 7, so the keyboard cannot wrap the
        // session back to 0. Only startSession or a changeStage call from elsewhere can do that.
        if(!Variables.Instance.isAutomatic && Variables.StageID < 7)
        {
            if (Input.GetKeyDown(KeyCode.Return))
                changeStage();
        }

        calculateAngles();
        displayInclinaisonFillAmount();
        displayDebutSession();
        displayFinSession();
        displayIndicator();

        displayViseur();
    }

    /// <summary>
    /// From stage 0 this enters stage 1. From stage 7 it goes to 0 through changeStage, which
    /// clears the objects. In any other stage the stage stays as it is and only the visuals are
    /// reset.
    /// </summary>
    public void startSession()
    {
        if (Variables.StageID == 0 || Variables.StageID == 7)
            changeStage();

        // indicator_R is not touched here, because displayIndicator turns it on in stage 1 and off
        // in stages 0 and 2.
        indicator_L.SetActive(false);
        indicator_Up.SetActive(false);
        indicator_Bottom.SetActive(false);
        indicator_IR.SetActive(false);
        indicator_IL.SetActive(false);

        LineRenderer_R.GetComponent<LineRenderer>().material = m_line_defaultColor;
        LineRenderer_L.GetComponent<LineRenderer>().material = m_line_defaultColor;
        LineRenderer_Up.GetComponent<LineRenderer>().material = m_line_defaultColor;
        LineRenderer_Bottom.GetComponent<LineRenderer>().material = m_line_defaultColor;

        inclinaisonPanel_D.GetComponent<Image>().color = inclinaisonPanelColor;
        inclinaisonPanel_G.GetComponent<Image>().color = inclinaisonPanelColor;

        indicator_IR.GetComponent<Image>().color = inclinaisonIndicatorColor;
        indicator_IL.GetComponent<Image>().color = inclinaisonIndicatorColor;

        // Undoes the finished colour of the dials and the tilt colour of the centre.
        inclinaisonD.color = inclinaisonColor_D;
        inclinaisonG.color = inclinaisonColor_G;
        Center.material.color = centerColor;
    }


    /// <summary>
    /// Jumps straight to stage 7 from any stage, without the pool handling of changeStage. The end
    /// screen then appears on the next Update.
    /// </summary>
    public void stopSession()
    {
        Variables.StageID = 7;
    }

    /// <summary>
    /// Each call moves exactly one stage forward, and stage 7 wraps to 0. Stages 1 to 4 close their
    /// direction's pool before moving on.
    /// </summary>
    public void changeStage()
    {

        switch (Variables.StageID)
        {

            case 0 :
            {
                Variables.StageID = 1;
                objectManager.center.SetActive(true);
                break;
            }

            case 1 :
            {
                Variables.StageID = 2;
                // Destroy takes effect at the end of the frame, so removing children inside this
                // foreach does not disturb the iteration. Only children whose isAchieved is false
                // after SequenceModifier runs are removed.
                foreach (Transform obj in objectPool_R.transform)
                {   
                    obj.gameObject.GetComponent<ObjectPropController>().SequenceModifier.Invoke();
                    if(!obj.gameObject.GetComponent<ObjectPropController>().isAchieved)
                        Destroy(obj.gameObject);
                }
                break;
            }

            case 2 :
            {
                Variables.StageID = 3;
                foreach (Transform obj in objectPool_L.transform)
                {
                    obj.gameObject.GetComponent<ObjectPropController>().SequenceModifier.Invoke();
                    if(!obj.gameObject.GetComponent<ObjectPropController>().isAchieved)
                        Destroy(obj.gameObject);
                }
                break;
            }

            case 3 :
            {
                Variables.StageID = 4;
                foreach (Transform obj in objectPool_Up.transform)
                {
                    obj.gameObject.GetComponent<ObjectPropController>().SequenceModifier.Invoke();
                    if(!obj.gameObject.GetComponent<ObjectPropController>().isAchieved)
                        Destroy(obj.gameObject);
                }
                break;
            }

            case 4 :
            {
                Variables.StageID = 5;
                foreach (Transform obj in objectPool_Bottom.transform)
                {
                    obj.gameObject.GetComponent<ObjectPropController>().SequenceModifier.Invoke();
                    if(!obj.gameObject.GetComponent<ObjectPropController>().isAchieved)
                        Destroy(obj.gameObject);
                }
                // The centre takes the tilt colour for stages 5 and 6, and startSession restores
                // centerColor.
                Center.material.color = inclinaisonCircleBackgroundColor;
                break;
            }

            case 5 :
            {           

                Variables.StageID = 6;
                Color myCol;

                // Marks the right dial's fill as done once right tilt ends; stage 6 does the same
                // for the left dial.
                ColorUtility.TryParseHtmlString("#165A78",out myCol);
                inclinaisonD.color = myCol;
                break;
            }

            case 6 :
            {
                Variables.StageID = 7;
                Color myCol;

                ColorUtility.TryParseHtmlString("#165A78",out myCol);
                inclinaisonG.color = myCol;
                break;
            }

            case 7 :
            {
                Variables.StageID = 0;
                // Wrapping to idle empties the scene through the object manager.
                objectManager.clear();
                break;
            }
        }
    }

    /// <summary>
    /// Called every frame. In stages 1 to 4 it enables the current direction's line and pool and
    /// gives the previous line the freeze material. Stage 0 resets only the materials and leaves
    /// lines active. Stages 6 and 7 change nothing.
    /// </summary>
    void showPath()
    {
        switch (Variables.StageID)
        {

            case 0 :
            {
                LineRenderer_R.GetComponent<LineRenderer>().material = m_line_defaultColor;
                LineRenderer_L.GetComponent<LineRenderer>().material = m_line_defaultColor;
                LineRenderer_Up.GetComponent<LineRenderer>().material = m_line_defaultColor;
                LineRenderer_Bottom.GetComponent<LineRenderer>().material = m_line_defaultColor;
                break;
            }

            case 1 :
            {
                LineRenderer_R.SetActive(true);
                objectPool_R.SetActive(true);
                break;
            }

            case 2 :
            {
                LineRenderer_R.GetComponent<LineRenderer>().material = m_line_freezeColor;
                LineRenderer_L.SetActive(true);
                objectPool_L.SetActive(true);
                break;
            }

            case 3 :
            {
                LineRenderer_L.GetComponent<LineRenderer>().material = m_line_freezeColor;
                LineRenderer_Up.SetActive(true);
                objectPool_Up.SetActive(true);
                break;
            }

            case 4 :
            {
                LineRenderer_Up.GetComponent<LineRenderer>().material = m_line_freezeColor;
                LineRenderer_Bottom.SetActive(true);
                objectPool_Bottom.SetActive(true);
                break;
            }

            case 5 :
            {           

                LineRenderer_Bottom.GetComponent<LineRenderer>().material = m_line_freezeColor;
                break;
            }

        }
    }

    /// <summary>
    /// Hides every path and pool, hides the dials and empties their fills.
    /// </summary>
    void clearDisplay()
    {
        LineRenderer_L.SetActive(false);
        LineRenderer_R.SetActive(false);
        LineRenderer_Up.SetActive(false);
        LineRenderer_Bottom.SetActive(false);
        objectPool_L.SetActive(false);
        objectPool_R.SetActive(false);
        objectPool_Up.SetActive(false);
        objectPool_Bottom.SetActive(false);

        // Moves both panels toward negative z by 0.165 times the radius; with a radius of 2 they
        // move back by 0.33.
        inclinaisonPanel_D.transform.position = new Vector3(inclinaisonPanel_D.transform.position.x, inclinaisonPanel_D.transform.position.y, inclinaisonPanel_D.transform.position.z - (objectManager.radius*0.165f));
        inclinaisonPanel_G.transform.position = new Vector3(inclinaisonPanel_G.transform.position.x, inclinaisonPanel_G.transform.position.y, inclinaisonPanel_G.transform.position.z - (objectManager.radius*0.165f));
        // The background takes the right panel's new position, shifted 0.1 further along z, so it
        // sits behind both dials.
        inclinaisonBackground.transform.position = new Vector3(inclinaisonPanel_D.transform.position.x, inclinaisonPanel_D.transform.position.y, inclinaisonPanel_D.transform.position.z +0.1f);

        inclinaisonBackground.SetActive(false);
        inclinaisonPanel_D.SetActive(false);
        inclinaisonPanel_G.SetActive(false);

        inclinaisonD.fillAmount = 0f;
        inclinaisonG.fillAmount = 0f;
    }

    /// <summary>
    /// Each stage builds a copy of the calibrated rotation with one Euler axis taken from the
    /// camera, so Quaternion.Angle measures only that axis. For example, a calibrated yaw of 10 and
    /// a camera yaw of 40, with the other axes equal, give 30. Results lie between 0 and 180
    /// degrees, and each is stored only if it is at least the stored maximum.
    /// </summary>
    void calculateAngles()
    {
        switch (Variables.StageID)
        {
            case 1 :
            {
                if(viseur.GetComponent<MeshRenderer>().material.color == viseur.validColor) 
                {
                    // Stages 1 and 2 use the same yaw-only formula; only the variables that
                    // receive the result differ.
                    Quaternion rotationD = Quaternion.Euler(objectManager.CalibratedHeadRotation.eulerAngles.x, cameraTransform.rotation.eulerAngles.y, objectManager.CalibratedHeadRotation.eulerAngles.z);

                    float angle_tmp = Quaternion.Angle(objectManager.CalibratedHeadRotation, rotationD);

                    if (angle_tmp >= Variables.Instance.MA_RotationD)
                        Variables.Instance.MA_RotationD = angle_tmp;

                    if(Input.GetKeyDown(KeyCode.Backspace) || Action_SetPainThreshold[inputSource_G].stateDown || Action_SetPainThreshold[inputSource_D].stateDown)
                    {
                        // The threshold is set only while it is still 0, so later presses keep the
                        // first value. A press at exactly 0 degrees leaves it open for another
                        // press.
                        if(Variables.Instance.PT_RotationD == 0f)
                            Variables.Instance.PT_RotationD = angle_tmp;
                    }
                }
                
                break;
            }

            case 2 :
            {
                if(viseur.GetComponent<MeshRenderer>().material.color == viseur.validColor) 
                {
                    Quaternion rotationG = Quaternion.Euler(objectManager.CalibratedHeadRotation.eulerAngles.x, cameraTransform.rotation.eulerAngles.y, objectManager.CalibratedHeadRotation.eulerAngles.z);

                    float angle_tmp = Quaternion.Angle(objectManager.CalibratedHeadRotation, rotationG);

                    if (angle_tmp >= Variables.Instance.MA_RotationG)
                        Variables.Instance.MA_RotationG = angle_tmp;

                    if(Input.GetKeyDown(KeyCode.Backspace) || Action_SetPainThreshold[inputSource_G].stateDown || Action_SetPainThreshold[inputSource_D].stateDown)
                    {
                        if(Variables.Instance.PT_RotationG == 0f)
                            Variables.Instance.PT_RotationG = angle_tmp;
                    }
                }
                break;       
            }

            case 3 :
            {
                if(viseur.GetComponent<MeshRenderer>().material.color == viseur.validColor) 
                {
                    // Stages 3 and 4 swap in the camera's pitch. Extension and flexion share this
                    // formula and differ only in their target.
                    Quaternion rotation = Quaternion.Euler(cameraTransform.rotation.eulerAngles.x, objectManager.CalibratedHeadRotation.eulerAngles.y, objectManager.CalibratedHeadRotation.eulerAngles.z);

                    float angle_tmp = Quaternion.Angle(objectManager.CalibratedHeadRotation, rotation);

                    if (angle_tmp >= Variables.Instance.MA_Extension)
                        Variables.Instance.MA_Extension = angle_tmp;

                    if(Input.GetKeyDown(KeyCode.Backspace) || Action_SetPainThreshold[inputSource_G].stateDown || Action_SetPainThreshold[inputSource_D].stateDown)
                    {
                        if(Variables.Instance.PT_Extension == 0f)
                            Variables.Instance.PT_Extension = angle_tmp;
                    }
                }
                break;        
            }

            case 4 :
            {
                if(viseur.GetComponent<MeshRenderer>().material.color == viseur.validColor) 
                {
                    Quaternion rotation = Quaternion.Euler(cameraTransform.rotation.eulerAngles.x, objectManager.CalibratedHeadRotation.eulerAngles.y, objectManager.CalibratedHeadRotation.eulerAngles.z);

                    float angle_tmp = Quaternion.Angle(objectManager.CalibratedHeadRotation, rotation);

                    if (angle_tmp >= Variables.Instance.MA_Flexion)
                        Variables.Instance.MA_Flexion = angle_tmp;

                    if(Input.GetKeyDown(KeyCode.Backspace) || Action_SetPainThreshold[inputSource_G].stateDown || Action_SetPainThreshold[inputSource_D].stateDown)
                    {
                        if(Variables.Instance.PT_Flexion == 0f)
                            Variables.Instance.PT_Flexion = angle_tmp;
                    }
                }
                break;              
            }

            case 5 :
            {
                if(viseur.GetComponent<MeshRenderer>().material.color == viseur.validColor) 
                {   
                    // Unity reports Euler angles from 0 to 360, so a roll above 180 is a roll to
                    // one side: 350 means -10, which gives 10 against a calibrated roll of 0.
                    // Stage 6 takes the other half, below 180. Tilt maxima are rounded to whole
                    // degrees, but tilt thresholds are not.
                    if(cameraTransform.rotation.eulerAngles.z > 180)
                    {
                        Quaternion rotationD = Quaternion.Euler(objectManager.CalibratedHeadRotation.eulerAngles.x, objectManager.CalibratedHeadRotation.eulerAngles.y, cameraTransform.rotation.eulerAngles.z);
                        float angle_tmp = Mathf.Round(Quaternion.Angle(objectManager.CalibratedHeadRotation, rotationD));

                        if (angle_tmp >= Variables.Instance.MA_InclinaisonD)
                            Variables.Instance.MA_InclinaisonD = angle_tmp; 
                    }
                }
                break;         
            }

            case 6 :
            {
                if(viseur.GetComponent<MeshRenderer>().material.color == viseur.validColor) 
                {
                    if(cameraTransform.rotation.eulerAngles.z < 180)
                    {
                        Quaternion rotationG = Quaternion.Euler(objectManager.CalibratedHeadRotation.eulerAngles.x, objectManager.CalibratedHeadRotation.eulerAngles.y, cameraTransform.rotation.eulerAngles.z);
                        float angle_tmp = Mathf.Round(Quaternion.Angle(objectManager.CalibratedHeadRotation, rotationG));

                        if (angle_tmp >= Variables.Instance.MA_InclinaisonG)
                            Variables.Instance.MA_InclinaisonG = angle_tmp;
                    }
                }
                break;               
            }
        }
    }

    /// <summary>
    /// The dial fill is the maximum divided by 360, so 45 degrees fills 0.125 of the circle. Tilt
    /// thresholds are handled here rather than in calculateAngles, because they also place a marker
    /// on the dial.
    /// </summary>
    void displayInclinaisonFillAmount()
    {
        if(Variables.StageID == 5)
        {
            inclinaisonBackground.SetActive(true);
            inclinaisonPanel_D.SetActive(true);
            inclinaisonD.fillAmount = Variables.Instance.MA_InclinaisonD/360;
            if(Input.GetKeyDown(KeyCode.Backspace) || Action_SetPainThreshold[inputSource_G].stateDown || Action_SetPainThreshold[inputSource_D].stateDown)
            {
                if(Variables.Instance.PT_InclinaisonD == 0)
                {
                    // If the roll is on the other side, the angle stays 0, so the threshold stays
                    // 0 and a later press can set it again. In that case the else branch finds the
                    // marker already shown.
                    float tmpAngleZ = 0;
                    if(painThreshold_ID.activeSelf == false)
                    {
                        if (cameraTransform.rotation.eulerAngles.z > 180) 
                        { 
                            Quaternion rotationD =  Quaternion.Euler(objectManager.CalibratedHeadRotation.eulerAngles.x, objectManager.CalibratedHeadRotation.eulerAngles.y, cameraTransform.rotation.eulerAngles.z);
                            tmpAngleZ = Quaternion.Angle(objectManager.CalibratedHeadRotation, rotationD);

                        }
                        painThreshold_ID.SetActive(true);
                        // The right marker turns by the negative angle and the left one by the
                        // positive angle, so the two fan out in opposite directions.
                        painThreshold_ID.transform.eulerAngles = new Vector3(0, 0, -tmpAngleZ);
                        Variables.Instance.PT_InclinaisonD = tmpAngleZ;
                    }
                    else
                    {
                        if (cameraTransform.rotation.eulerAngles.z > 180) 
                        { 
                            Quaternion rotationD =  Quaternion.Euler(objectManager.CalibratedHeadRotation.eulerAngles.x, objectManager.CalibratedHeadRotation.eulerAngles.y, cameraTransform.rotation.eulerAngles.z);
                            tmpAngleZ = Quaternion.Angle(objectManager.CalibratedHeadRotation, rotationD);
                        }
                        painThreshold_ID.transform.eulerAngles = new Vector3(0, 0, -tmpAngleZ);
                        if(Variables.Instance.PT_InclinaisonD == 0)
                            Variables.Instance.PT_InclinaisonD = tmpAngleZ;
                    }
                }
            }
        }

        if(Variables.StageID == 6)
        {
            Color myCol;

            // During stage 6 the right panel is recoloured every frame with the parsed colour.
            ColorUtility.TryParseHtmlString("#ADADAD",out myCol);
            inclinaisonPanel_D.GetComponent<Image>().color = myCol;

            inclinaisonBackground.SetActive(true);
            inclinaisonPanel_G.SetActive(true);
            inclinaisonG.fillAmount = Variables.Instance.MA_InclinaisonG/360;

            if(Input.GetKeyDown(KeyCode.Backspace) || Action_SetPainThreshold[inputSource_G].stateDown || Action_SetPainThreshold[inputSource_D].stateDown)
            {
                if(Variables.Instance.PT_InclinaisonG == 0)
                {
                    float tmpAngleZ = 0;
                    if(painThreshold_IG.activeSelf == false)
                    {
                        if (cameraTransform.rotation.eulerAngles.z < 180) 
                        { 
                            Quaternion rotationG =  Quaternion.Euler(objectManager.CalibratedHeadRotation.eulerAngles.x, objectManager.CalibratedHeadRotation.eulerAngles.y, cameraTransform.rotation.eulerAngles.z);
                            tmpAngleZ = Quaternion.Angle(objectManager.CalibratedHeadRotation, rotationG);
                        }
                        painThreshold_IG.SetActive(true);
                        painThreshold_IG.transform.eulerAngles = new Vector3(0, 0, tmpAngleZ);
                        Variables.Instance.PT_InclinaisonG = tmpAngleZ;
                    }
                    else
                    {
                        if (cameraTransform.rotation.eulerAngles.z < 180) 
                        { 
                            Quaternion rotationG =  Quaternion.Euler(objectManager.CalibratedHeadRotation.eulerAngles.x, objectManager.CalibratedHeadRotation.eulerAngles.y, cameraTransform.rotation.eulerAngles.z);
                            tmpAngleZ = Quaternion.Angle(objectManager.CalibratedHeadRotation, rotationG);
                        }
                        painThreshold_IG.transform.eulerAngles = new Vector3(0, 0, tmpAngleZ);
                        if(Variables.Instance.PT_InclinaisonG == 0)
                            Variables.Instance.PT_InclinaisonG = tmpAngleZ;
                    }
                }
            }
        }
    }

    /// <summary>
    /// In stage 7 it greys the left panel and hides the centre. Once per entry it spawns the end
    /// effect and places the end text.
    /// </summary>
    void displayFinSession()
    {
        if(Variables.StageID == 7)
        {
            Color myCol;

            ColorUtility.TryParseHtmlString("#ADADAD",out myCol);
            inclinaisonPanel_G.GetComponent<Image>().color = myCol;

            objectManager.center.SetActive(false);

            if(!finEffectDisplayed)
            {
                // The effect sits 0.3 times the radius toward negative z from the right panel; a
                // radius of 2 gives 0.6.
                Instantiate(finEffect, new Vector3(inclinaisonPanel_D.transform.position.x, inclinaisonPanel_D.transform.position.y, inclinaisonPanel_D.transform.position.z-(0.3f)*objectManager.radius), Quaternion.identity);

                finEffectDisplayed = true;
                finText.SetActive(true);
                // The text is placed 0.75 above and 1 unit toward negative z from the right panel,
                // and tilted -25 degrees about x.
                finText.transform.position = new Vector3(inclinaisonPanel_D.transform.position.x, inclinaisonPanel_D.transform.position.y+0.75f, inclinaisonPanel_D.transform.position.z-(1f));
                finText.transform.eulerAngles = new Vector3(-25f, 0, 0);
            }
        }
        else
        {
            finText.SetActive(false);
            finEffectDisplayed = false;
        }
    }

    /// <summary>
    /// Only the idle stage shows the start text and hides the centre. changeStage turns the centre
    /// on again when it enters stage 1.
    /// </summary>
    void displayDebutSession()
    {
        if(Variables.StageID == 0)
        {
            objectManager.center.SetActive(false);
            debutText.SetActive(true);

        }
        else
        {
            debutText.SetActive(false);
        }
    }

    /// <summary>
    /// The sighting object exists only in stages 1 to 6, which are the stages where calculateAngles
    /// reads its colour.
    /// </summary>
    void displayViseur()
    {
        if(Variables.StageID == 0 || Variables.StageID == 7)
        {
            viseur.gameObject.SetActive(false);
        }
        else
        {
            viseur.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Each stage turns on its own indicator and turns off only the previous one, so the display
    /// stays right when stages are passed in order. Stage 0 turns all of them off.
    /// </summary>
    void displayIndicator()
    {
        switch (Variables.StageID)
        {
            case 0 :
            {
                indicator_R.SetActive(false);
                indicator_L.SetActive(false);
                indicator_Up.SetActive(false);
                indicator_Bottom.SetActive(false);
                indicator_IR.SetActive(false);
                indicator_IL.SetActive(false);
                break;
            }

            case 1 :
            {
                indicator_R.SetActive(true);
                break;
            }

            case 2 :
            {
                indicator_R.SetActive(false);
                indicator_L.SetActive(true);
                break;
            }

            case 3 :
            {
                indicator_L.SetActive(false);
                indicator_Up.SetActive(true);
                break;
            }

            case 4 :
            {
                indicator_Up.SetActive(false);
                indicator_Bottom.SetActive(true);
                break;
            }

            case 5 :
            {
                indicator_Bottom.SetActive(false);
                indicator_IR.SetActive(true);
                break;
            }

            case 6 :
            {
                indicator_IR.SetActive(false);
                indicator_IL.SetActive(true);
                break;
            }

            case 7 :
            {
                indicator_IL.SetActive(false);
                break;
            }
        }
    }
}
