/*
 * Drives one target on a calibration arc. When a collider enters during its pool's stage, the
 * target turns to the valid color and passes that reached state to siblings farther along. It also
 * takes a single pain mark per pool when the pain input is pressed while a collider stays inside.
 * Update reads the input and eases the mesh color toward CurrentColor; FixedUpdate hands a pending
 * press to the next physics step, where OnTriggerStay consumes it. The stage comes from
 * Variables.StageID, and the assigned pool's name decides which stage applies.
 */
using System;
using UnityEngine;
using Valve.VR;
using UnityEngine.Events;

public class ObjectPropController : MonoBehaviour
{
    public Transform CenterTransform;
    [Header("Object Pools reference")]
    public GameObject BelongedPool;
    [Header("Object Properties")]
    public Color CurrentColor;
    public Color validColor;
    public Color defaultColor;
    public Color painColor;
    public Color limitColor;
    public Color FreezedValidColor;
    public bool isAchieved;
    /// <summary>
    /// In this class isAchieved is only ever set to true. isMarked stops isReached from applying
    /// validColor and makes updateColor choose painColor.
    /// </summary>
    public bool isMarked;

    /// <summary>
    /// Fraction of the remaining color gap closed each frame by Update, so the fade depends on
    /// frame rate. At 0.1, a channel 1.0 away is 0.9 away after one frame and about 0.35 away after
    /// ten.
    /// </summary>
    public float speed = 0.1f;

    [Header("Pain threshold related references")]
    [SerializeField] private SteamVR_Input_Sources inputSource_G;
    [SerializeField] private SteamVR_Input_Sources inputSource_D;
    [SerializeField] private SteamVR_Action_Boolean actionsSelection;
    [SerializeField] private Material m_sample;
    [SerializeField] private Material m_painThreshold;

    [Header("VFX")]
    [SerializeField] GameObject effect_D;
    [SerializeField] GameObject effect_G;
    [SerializeField] GameObject effect_Up;
    [SerializeField] GameObject effect_Down;

    public UnityEvent SequenceModifier = new UnityEvent();
    // A pain press is read in Update, where input is reliable, and handed to the next physics step.
    private bool painPressed, painPressedThisStep;
    // Start is called before the first frame update
    void Start()
    {
        // Reading CurrentColor back from the material means the Update lerp starts with nothing to
        // do.
        this.GetComponent<MeshRenderer>().material.color = this.defaultColor;
        CurrentColor = this.GetComponent<MeshRenderer>().material.color;
    }

    // Update is called once per frame
    void Update()
    {
        // Any of the three inputs sets the flag; only FixedUpdate clears it.
        if (Input.GetKeyDown(KeyCode.Backspace) || actionsSelection[inputSource_G].stateDown || actionsSelection[inputSource_D].stateDown)
            painPressed = true;
        if (this.GetComponent<MeshRenderer>().material.color != CurrentColor)
        {
            this.GetComponent<MeshRenderer>().material.color = Color.Lerp(this.GetComponent<MeshRenderer>().material.color, CurrentColor, speed);
        }
    }

    /// <summary>
    /// Makes the collider a trigger only in the pool the current stage works on: stage 1 the right
    /// horizontal pool, 2 the left, 3 up and 4 bottom. Any other stage, 0 included, leaves every
    /// target solid.
    /// </summary>
    public void updateTrigger()
    {
        GetComponent<BoxCollider>().isTrigger = false;

        switch (Variables.StageID)
        {
            case 1:
                if(BelongedPool.name == "HorizontalObjects_R") { this.GetComponent<BoxCollider>().isTrigger = true; }
                break;
            case 2:
                if(BelongedPool.name == "HorizontalObjects_L") { this.GetComponent<BoxCollider>().isTrigger = true; }
                break;
            case 3:
                if(BelongedPool.name == "VerticalObjects_Up") { this.GetComponent<BoxCollider>().isTrigger = true; }
                break;
            case 4:
                if(BelongedPool.name == "VerticalObjects_Bottom") { this.GetComponent<BoxCollider>().isTrigger = true; }
                break;
        }
    }

    /// <summary>
    /// Reacts only when this target is in the current stage's pool, but SequenceModifier is invoked
    /// on every entry.
    /// </summary>
    void OnTriggerEnter(Collider other)
    {
        switch (Variables.StageID){
            case 1:
                if(BelongedPool.name == "HorizontalObjects_R")
                {
                    // On a first entry CurrentColor is still defaultColor, so the effect turns on
                    // and isReached sets validColor. A later entry skips the effect, unless the
                    // target is marked, because isReached never gives a marked target validColor.
                    if(CurrentColor != validColor)
                    {
                        if(effect_D != null) { effect_D.SetActive(true); }
                    }
                    isReached();
                    recheckReachedObjects();
                }
                break;
            case 2:
                if(BelongedPool.name == "HorizontalObjects_L") 
                { 
                    if(CurrentColor != validColor)
                    {
                        if(effect_G != null) { effect_G.SetActive(true); }
                    }
                    isReached();
                    recheckReachedObjects();
                }
                break;
            case 3:
                if(BelongedPool.name == "VerticalObjects_Up") 
                {
                    if(CurrentColor != validColor)
                    {
                        if(effect_Up != null) { effect_Up.SetActive(true); }
                    }
                    isReached();
                    recheckReachedObjects();
                }
                break;
            case 4:
                if(BelongedPool.name == "VerticalObjects_Bottom")
                { 
                    if(CurrentColor != validColor)
                    {
                        if(effect_Down != null) { effect_Down.SetActive(true); }
                    }
                    isReached();
                    recheckReachedObjects();
                }
                break;
        }

        SequenceModifier.Invoke();
    }

    /// <summary>
    /// Each press is seen by exactly one physics step. With no step in a frame, the press waits;
    /// with two steps, only the first sees it.
    /// </summary>
    void FixedUpdate()
    {
        painPressedThisStep = painPressed;
        painPressed = false;
    }

    void OnTriggerStay(Collider other) // Sent each physics step where another object is within a trigger collider attached to this object.
    {
        // The pain mark can come from Backspace or either controller's selection action while the
        // head is inside this target, pressed since the step before.
        if (painPressedThisStep)
        {
            switch (Variables.StageID)
            {
                case 1:
                    // The following line is for calculating whether there is a saved pain threshold object //
                    if (!recheckPainThresholdObject_FirstPreserved())
                    {
                        isMarked = true;
                        this.GetComponent<MeshRenderer>().material = m_painThreshold;
                    }
                    break;
                case 2:
                    // The following line is for calculating whether there is a saved pain threshold object //
                    if (!recheckPainThresholdObject_FirstPreserved())
                    {
                        isMarked = true;
                        this.GetComponent<MeshRenderer>().material = m_painThreshold;
                    }
                    break;
                case 3:
                    // The following line is for calculating whether there is a saved pain threshold object //
                    if (!recheckPainThresholdObject_FirstPreserved())
                    {
                        isMarked = true;
                        this.GetComponent<MeshRenderer>().material = m_painThreshold;
                    }
                    break;
                case 4:
                    // The following line is for calculating whether there is a saved pain threshold object //
                    if (!recheckPainThresholdObject_FirstPreserved())
                    {
                        isMarked = true;
                        this.GetComponent<MeshRenderer>().material = m_painThreshold;
                    }
                    break;
            }
        }
        // Invoked on every stay step, whether or not a press occurred.
        SequenceModifier.Invoke();
    }

    /// <summary>
    /// Marks siblings as reached. In stage 1 that means every sibling whose yaw is at or below this
    /// target's; entering a target at yaw 270 reaches those from 0 to 270. Stage 2 takes yaw at or
    /// above this target's and at most 179. Stages 1 and 2 also match this target itself. In stages
    /// 3 and 4 only siblings with a larger world Z count, so entering an Up target at Z 0 reaches
    /// those at positive Z.
    /// </summary>
    private void recheckReachedObjects()
    {
        switch (Variables.StageID)
        {
            case 1:
                // check whether right objects align the camera orientation
                foreach (Transform r in BelongedPool.transform)
                {
                    if (r.rotation.eulerAngles.y >= -180.0)
                    {
                        if(r.rotation.eulerAngles.y <= this.transform.rotation.eulerAngles.y)
                        {
                            r.gameObject.GetComponent<ObjectPropController>().isReached();
                        }
                    }
                }
                break;
            case 2:
                // check whether left objects align the camera orientation
                foreach (Transform l in BelongedPool.transform)
                {
                    if (l.rotation.eulerAngles.y <= 179.0)
                    {
                        if(l.rotation.eulerAngles.y >= this.transform.rotation.eulerAngles.y)
                        {
                            l.gameObject.GetComponent<ObjectPropController>().isReached();
                        }
                    }
                }
                break;
            case 3:
                // check whether Up objects align the camera orientation
                foreach (Transform u in BelongedPool.transform)
                {
                    if (u.position.z > this.transform.position.z)
                    {
                        u.gameObject.GetComponent<ObjectPropController>().isReached();
                    }
                }
                break;
            case 4:
                // check whether Bottom objects align the camera orientation
                foreach (Transform b in BelongedPool.transform)
                {
                    if (b.position.z > this.transform.position.z)
                    {
                        b.gameObject.GetComponent<ObjectPropController>().isReached();
                    }
                }
                break;
        }
    }

    /// <summary>
    /// Called for this target and for its siblings. A marked target is recorded as achieved but
    /// keeps its color, and a target whose first material already shows validColor is left as it
    /// is.
    /// </summary>
    public void isReached()
    {
        isAchieved = true;
        if (!isMarked && this.GetComponent<MeshRenderer>().materials[0].color != validColor )
        {
            CurrentColor = validColor;
        }
    }

    /// <summary>
    /// A solid target, meaning one outside the current stage's pool, freezes to FreezedValidColor
    /// if it was reached unmarked. A trigger target shows painColor if marked or validColor if not.
    /// A target never reached keeps its color either way.
    /// </summary>
    public void updateColor()
    {
        if(this.GetComponent<BoxCollider>().isTrigger == false)
        {
            if (!isMarked && isAchieved)
            {
                CurrentColor = FreezedValidColor;
            }
        }
        else
        {
            if(isAchieved && isMarked) { CurrentColor = painColor; }
            if(isAchieved && !isMarked) { CurrentColor = validColor; }
        }
    }

    private void recheckPainThresholdObject_LastPreserved()
    {
        foreach(Transform obj in BelongedPool.transform)
        {
            if (obj.gameObject.GetComponent<ObjectPropController>().isMarked == true)
            {
                obj.gameObject.GetComponent<ObjectPropController>().isMarked = false;
                obj.gameObject.GetComponent<MeshRenderer>().material = m_sample;
                obj.gameObject.GetComponent<MeshRenderer>().material.color = this.validColor;
            }
        }
    }

    /// <summary>
    /// Returns true as soon as any target in the pool, this one included, is marked.
    /// </summary>
    private bool recheckPainThresholdObject_FirstPreserved()
    {  
        foreach (Transform obj in BelongedPool.transform)
        {
            if (obj.gameObject.GetComponent<ObjectPropController>().isMarked == true)
            {
                return true;
            }
        }
        return false;
    }
}
