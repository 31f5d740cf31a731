/*
 * Builds a calibration rig around the viewer: two horizontal half-circles and two vertical
 * half-circles of points at eye height. Four LineRenderers draw the arcs, and one sample object is
 * created for each drawn point. calibrate drives the whole path. clear wipes the shared stage
 * values in Variables, destroys the previous objects and hides the lines and pools. The Calculate
 * methods then fill the pos arrays and filtered lists, the Draw methods copy those lists into the
 * renderers, and generateObjects reads positions back from the renderers, so that order is
 * required. The head rotation captured last is the reference for later roll checks.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ObjectManager : MonoBehaviour
{
    [Header("Position data")]
    [SerializeField] private Transform cameraPosition;
    /// <summary>
    /// Sampled at the end of calibrate, after the center marker is placed. TargetManager keeps its
    /// X and Y Euler angles to measure the change in roll during stages 5 and 6.
    /// </summary>
    public Quaternion CalibratedHeadRotation;
    public Vector3 CalibratedEulerAngle;
    /// <summary>
    /// Full circles of nbPoints samples each. calibrate reallocates them, and only the points that
    /// pass the side filter are drawn.
    /// </summary>
    [SerializeField] private Vector3[] pos_L;
    [SerializeField] private Vector3[] pos_R;
    [SerializeField] private Vector3[] pos_Up;
    [SerializeField] private Vector3[] pos_Bottom;
    /// <summary>
    /// Filtered half-circle points in index order, and the only points the renderers draw. The
    /// Calculate methods append to these lists, so clear must empty them first or old points would
    /// pile up ahead of the new ones.
    /// </summary>
    [SerializeField] private List<Vector3> horizontalLinePositions_L;
    [SerializeField] private List<Vector3> horizontalLinePositions_R;
    [SerializeField] private List<Vector3> VerticalLinePositions_Up;
    [SerializeField] private List<Vector3> VerticalLinePositions_Bottom;
    public Color lineColor;
    /// <summary>
    /// Guards generateObjects so objects are created once per calibration; clear sets it back to
    /// false.
    /// </summary>
    private bool isRendered;

    [SerializeField] private LineRenderer LineRenderer_L, LineRenderer_R, LineRenderer_Up, LineRenderer_Bottom;

    [Header("Object parameters")]
    [SerializeField] private GameObject objectPool;
    [SerializeField] private GameObject sample;
    /// <summary>
    /// Height added to the camera's Y for every ring point and for the center marker and its
    /// canvas.
    /// </summary>
    [SerializeField] private float eyeOffset = 0.2f;
    [SerializeField] public GameObject center;
    [SerializeField] private GameObject centerCanvas;

    [Header("Line parameters")]
    [Range(0f,10f)]
    public float radius = 1f;
    /// <summary>
    /// Samples per full circle; each kept arc holds roughly half of them.
    /// </summary>
    [Range(1, 720)] public int nbPoints = 360;    
    [Range(0.1f, 2f)] public float lineWidth = 0.4f;
    [SerializeField] private float centerCanvasOffset = 0.5f;

    [SerializeField] public GameObject center_bis;

    // Start is called before the first frame update
    private void Start()
    {
        calibrate();
        updateLineProperties();
    }

    // Update is called once per frame
    private void Update()
    {
        
    }

    /// <summary>
    /// Rebuilds everything from the current camera pose and can be called again to recalibrate.
    /// clear must run first: the Calculate methods append to the lists, and generateObjects does
    /// nothing while isRendered is still true.
    /// </summary>
    public void calibrate()
    {
        clear();
        // Reset all position //
        pos_L = new Vector3[nbPoints];
        pos_R = new Vector3[nbPoints];
        pos_Up = new Vector3[nbPoints];
        pos_Bottom = new Vector3[nbPoints];

        // Calculate Circle Bezier main positions //
        CalculateHorizontalCirclePosition();
        CalculateVerticalCirclePosition();
        // Render the circle //
        DrawHorizontalCircle_L();
        DrawHorizontalCircle_R();
        DrawVerticalCircle_Up();
        DrawVerticalCircle_Bottom();
        // generate objects (1st sample) on all position generated from all pos_<xy> array //
        generateObjects(sample);
        // Render the assisstant object Center
        center.SetActive(true);
        // The marker sits straight ahead along world Z, not along the camera's facing. With the
        // camera at (0, 1.6, 0), eyeOffset 0.2 and radius 1, it lands at (0, 1.8, 1), and the
        // canvas with an offset of 0.5 lands at (0, 1.8, 1.5).
        center.transform.position = new Vector3(cameraPosition.position.x, cameraPosition.position.y + eyeOffset, cameraPosition.position.z + radius);
        // Render the tip canvas for the first clinical examination
        centerCanvas.transform.position = new Vector3(cameraPosition.position.x, cameraPosition.position.y + eyeOffset, cameraPosition.position.z + radius + centerCanvasOffset);
        CalibratedHeadRotation = cameraPosition.rotation;
        CalibratedEulerAngle = CalibratedHeadRotation.eulerAngles;
    }

    /// <summary>
    /// Resets shared stage state and hides the rig without rebuilding it. The pos arrays, lists,
    /// renderers and canvas children are all touched without checks, so each must already be
    /// assigned.
    /// </summary>
    public void clear()
    {
        // Reset Task id //
        Variables.StageID = 0;
        // Reset all rule data //
        Variables.Instance.MA_Extension = 0; Variables.Instance.MA_Flexion = 0;
        Variables.Instance.MA_InclinaisonD = 0; Variables.Instance.MA_InclinaisonG = 0;
        Variables.Instance.MA_RotationD = 0; Variables.Instance.MA_RotationG = 0;

        Variables.Instance.PT_Extension = 0; Variables.Instance.PT_Flexion = 0;
        Variables.Instance.PT_InclinaisonD = 0; Variables.Instance.PT_InclinaisonG = 0;
        Variables.Instance.PT_RotationD = 0; Variables.Instance.PT_RotationG = 0;

        // Destroy all pool children //
        foreach (Transform p in objectPool.transform)
        {
            // A child named Center is skipped here and in the hiding loop below.
            if(p.name != "Center")
            {
                foreach (Transform child in p)
                {
                    Destroy(child.gameObject);
                }
            }
        }

        // Clear all Position data in all Object pool //
        Array.Clear(pos_L, 0, pos_L.Length);
        Array.Clear(pos_R, 0, pos_R.Length);
        Array.Clear(pos_Up, 0, pos_Up.Length);
        Array.Clear(pos_Bottom, 0, pos_Bottom.Length);

        horizontalLinePositions_L.Clear();
        horizontalLinePositions_R.Clear();
        VerticalLinePositions_Up.Clear();
        VerticalLinePositions_Bottom.Clear();

        LineRenderer_L.positionCount = 0;
        LineRenderer_R.positionCount = 0;
        LineRenderer_Up.positionCount = 0;
        LineRenderer_Bottom.positionCount = 0;
        // Hide all elements //
        centerCanvas.transform.GetChild(0).gameObject.SetActive(false);
        centerCanvas.transform.GetChild(1).gameObject.SetActive(false);
        centerCanvas.transform.GetChild(2).gameObject.SetActive(false);
        centerCanvas.transform.GetChild(1).GetChild(0).GetComponent<UnityEngine.UI.Image>().fillAmount = 0.0f;
        centerCanvas.transform.GetChild(1).GetChild(0).GetChild(0).gameObject.SetActive(false);
        centerCanvas.transform.GetChild(1).GetChild(0).GetChild(0).rotation = Quaternion.identity;
        centerCanvas.transform.GetChild(2).GetChild(0).GetComponent<UnityEngine.UI.Image>().fillAmount = 0.0f;
        centerCanvas.transform.GetChild(2).GetChild(0).GetChild(0).gameObject.SetActive(false);
        centerCanvas.transform.GetChild(2).GetChild(0).GetChild(0).rotation = Quaternion.identity;
        LineRenderer_L.gameObject.SetActive(false);
        LineRenderer_R.gameObject.SetActive(false);
        LineRenderer_Up.gameObject.SetActive(false);
        LineRenderer_Bottom.gameObject.SetActive(false);
        foreach (Transform t in objectPool.transform)
        {
            if(t.name != "Center")
            {
                t.gameObject.SetActive(false);
            }
            
        } // Hide all object to avoid problem in problem 3 and 4
        isRendered = false;
    }

    /// <summary>
    /// Applies lineWidth to every direct child of this object except the one named ObjectPool, and
    /// each of those children must carry a LineRenderer. Only Start calls it, so a later width
    /// change needs another call.
    /// </summary>
    private void updateLineProperties()
    {
        foreach (Transform pool in transform)
        {
            if (pool.name != "ObjectPool")
            {
                LineRenderer lr = pool.GetComponent<LineRenderer>();
                lr.startWidth = lineWidth;
                lr.endWidth = lineWidth;
            }
        }
    }

    /*
     * What is the difference between different "int" <-> "iArc" and "float" <-> "fArc" ?
     * Answer: "int" and "float" represent the real value related to access index in different arrays
     *         "iArc" another hand is object iteration times.
     */
    private void CalculateHorizontalCirclePosition()
    {
        // iArc is used for evaluating the deviation between two consecutive objects //
        // fArc is used for calculating X,Z value according to nbPoints and Radian limitation
        for (int iArc = 0; iArc < nbPoints; iArc++)
        {
            // Angles are evenly spaced: with nbPoints 6, fArc steps through 0, 60, 120, 180, 240
            // and 300 degrees, expressed in radians.
            float fArc = Mathf.PI * 2.0f / nbPoints * iArc;
            float xPos = Mathf.Cos(fArc) * radius;
            float zPos = Mathf.Sin(fArc) * radius;
            // X and Z are not offset by the camera, so the ring is centered on the world origin
            // horizontally, while Y sits at eye height.
            pos_L[iArc] = new Vector3(xPos, cameraPosition.position.y + eyeOffset, zPos);

            // Adding PI puts each R point opposite its L point: at fArc 60°, L gets x = 0.5r and R
            // gets x = -0.5r.
            float xPos2 = Mathf.Cos(Mathf.PI + fArc) * radius;
            float zPos2 = Mathf.Sin(Mathf.PI + fArc) * radius;
            pos_R[iArc] = new Vector3(xPos2, cameraPosition.position.y + eyeOffset, zPos2);
        }

        int points = nbPoints / 2;
        LineRenderer_L.positionCount = points;
        LineRenderer_R.positionCount = points;

        // Keeps the points on each side of the camera's X in index order. The kept indices form
        // one unbroken run, so each renderer draws a single arc. With nbPoints 6, radius 1 and
        // camera X 0, L keeps indices 2–4 (x -0.5, -1, -0.5), and R keeps the same indices (x 0.5,
        // 1, 0.5).
        for (int i = 0; i < pos_L.Length; ++i)
        {
            if (pos_L[i].x <= cameraPosition.position.x) { horizontalLinePositions_L.Add(pos_L[i]); }
            if (pos_R[i].x >= cameraPosition.position.x) { horizontalLinePositions_R.Add(pos_R[i]); }
        }

        // Sizing each renderer to its list makes every list index a valid SetPosition index for
        // the Draw methods.
        LineRenderer_L.positionCount = horizontalLinePositions_L.Count;
        LineRenderer_R.positionCount = horizontalLinePositions_R.Count;
    }

    /// <summary>
    /// Copies the list into the renderer slot by slot. An entry equal to Vector3.zero is skipped,
    /// and its slot keeps its previous value.
    /// </summary>
    private void DrawHorizontalCircle_L()
    {
        for (int iArc = 0; iArc < horizontalLinePositions_L.Count; iArc++)
        {
            if (iArc < LineRenderer_L.positionCount)
            {
                if (horizontalLinePositions_L[iArc] != Vector3.zero)
                {
                    LineRenderer_L.SetPosition(iArc, horizontalLinePositions_L[iArc]);
                }
            }
        }
    }

    /// <summary>
    /// Same slot-by-slot copy as DrawHorizontalCircle_L, for the right arc.
    /// </summary>
    private void DrawHorizontalCircle_R()
    {
        for (int iArc = 0; iArc < horizontalLinePositions_R.Count; iArc++)
        {
            if (iArc < LineRenderer_R.positionCount)
            {
                if (horizontalLinePositions_R[iArc] != Vector3.zero)
                {
                    LineRenderer_R.SetPosition(iArc, horizontalLinePositions_R[iArc]);
                }
            }
        }
    }

    /// <summary>
    /// Builds two circles in the vertical plane at the camera's X, centered at eye height, with Z
    /// measured from the world origin. Each Up point is the Bottom point at the same index turned
    /// half a circle about that center.
    /// </summary>
    private void CalculateVerticalCirclePosition()
    {
        // fArc is used for calculating Y,Z value according to nbPoints and Radian limitation
        for (int i = 0; i < nbPoints; ++i)
        {
            float fArc = Mathf.PI * 2.0f / nbPoints * i;
            // With nbPoints 6 and radius 1, the kept indices 2–4 give Up heights of 0.5, 1 and 0.5
            // above eye level at Z -0.87, 0 and 0.87. Bottom gets -0.5, -1 and -0.5 at Z 0.87, 0
            // and -0.87.
            float yPos = Mathf.Cos(Mathf.PI + fArc) * radius + cameraPosition.position.y + eyeOffset;
            float zPos = Mathf.Sin(Mathf.PI + fArc) * radius;
            pos_Up[i] = new Vector3(cameraPosition.position.x, yPos, zPos);

            float yPos2 = Mathf.Cos(fArc) * radius + cameraPosition.position.y + eyeOffset;
            float zPos2 = Mathf.Sin(fArc) * radius;
            pos_Bottom[i] = new Vector3(cameraPosition.position.x, yPos2, zPos2);
        }

        int points = nbPoints / 2;
        LineRenderer_Up.positionCount = points;
        LineRenderer_Bottom.positionCount = points;

        // Only the upper half is kept for Up and the lower half for Bottom, measured against eye
        // height; as for the horizontal arcs, the renderer count then follows the filtered list.
        for (int i = 0; i < pos_Up.Length; ++i)
        {
            if (pos_Up[i].y >= cameraPosition.position.y + eyeOffset) { VerticalLinePositions_Up.Add(pos_Up[i]); }
            if (pos_Bottom[i].y <= cameraPosition.position.y + eyeOffset) { VerticalLinePositions_Bottom.Add(pos_Bottom[i]); }
        }

        LineRenderer_Up.positionCount = VerticalLinePositions_Up.Count;
        LineRenderer_Bottom.positionCount = VerticalLinePositions_Bottom.Count;
    }

    /// <summary>
    /// Same slot-by-slot copy as the horizontal Draw methods, for the upper arc.
    /// </summary>
    private void DrawVerticalCircle_Up()
    {
        for (int iArc = 0; iArc < VerticalLinePositions_Up.Count; iArc++)
        {
            if (iArc < LineRenderer_Up.positionCount)
            {
                if (VerticalLinePositions_Up[iArc] != Vector3.zero)
                {
                    LineRenderer_Up.SetPosition(iArc, VerticalLinePositions_Up[iArc]);
                }
            }
        }
    }

    /// <summary>
    /// Same copy for the lower arc.
    /// </summary>
    private void DrawVerticalCircle_Bottom()
    {
        for (int iArc = 0; iArc < VerticalLinePositions_Bottom.Count; iArc++)
        {
            if (iArc < LineRenderer_Bottom.positionCount)
            {
                if (VerticalLinePositions_Bottom[iArc] != Vector3.zero)
                {
                    LineRenderer_Bottom.SetPosition(iArc, VerticalLinePositions_Bottom[iArc]);
                }
            }
        }
    }

    /// <summary>
    /// Creates one sample per renderer point and parents it under the pool child for its arc: index
    /// 0 left, 1 right, 2 up, 3 bottom. ObjectPropController picks its stage from BelongedPool's
    /// name, so the names of those four children decide which stage each arc serves. The sample
    /// must carry an ObjectPropController.
    /// </summary>
    private void generateObjects(GameObject sample)
    {
        // Does nothing after the first run until clear resets isRendered, so repeated calls add no
        // duplicates.
        if(isRendered == false)
        {
            // Generate objects on Horizonal - left direction
            for (int i = 0; i < LineRenderer_L.positionCount; ++i)
            {
                // Make sure that the rotation direction is correct //
                Quaternion lookRot = Quaternion.LookRotation(cameraPosition.position - LineRenderer_L.GetPosition(i), Vector3.up);
                // The rotation aims each object's forward axis from its point toward the camera.
                // ObjectPropController later compares these yaw angles between siblings.
                GameObject o = Instantiate(sample, LineRenderer_L.GetPosition(i), lookRot);
                Transform t = objectPool.transform.GetChild(0);
                o.transform.SetParent(t);
                o.GetComponent<ObjectPropController>().BelongedPool = objectPool.transform.GetChild(0).gameObject;
            }

            // Generate objects on Horizonal - right direction
            for (int i = 0; i < LineRenderer_R.positionCount; ++i)
            {
                // Make sure that the rotation direction is correct //
                Quaternion lookRot = Quaternion.LookRotation(cameraPosition.position - LineRenderer_R.GetPosition(i), Vector3.up);
                GameObject o = Instantiate(sample, LineRenderer_R.GetPosition(i), lookRot);
                Transform t = objectPool.transform.GetChild(1);
                o.transform.SetParent(t);
                o.GetComponent<ObjectPropController>().BelongedPool = objectPool.transform.GetChild(1).gameObject;
            }

            // Generate objects on Vertical - up direction
            for(int i = 0; i < LineRenderer_Up.positionCount; ++i)
            {
                // Make sure that the rotation direction is correct //
                Quaternion lookRot = Quaternion.LookRotation(cameraPosition.position - LineRenderer_Up.GetPosition(i), Vector3.up);
                GameObject o = Instantiate(sample, LineRenderer_Up.GetPosition(i), lookRot);
                Transform t = objectPool.transform.GetChild(2);
                o.transform.SetParent(t);
                o.GetComponent<ObjectPropController>().BelongedPool = objectPool.transform.GetChild(2).gameObject;
            }

            // Generate objects on Vertical - bottom direction
            for (int i = 0; i < LineRenderer_Bottom.positionCount; ++i)
            {
                // Make sure that the rotation direction is correct //
                Quaternion lookRot = Quaternion.LookRotation(cameraPosition.position - LineRenderer_Bottom.GetPosition(i), Vector3.up);
                GameObject o = Instantiate(sample, LineRenderer_Bottom.GetPosition(i), lookRot);
                Transform t = objectPool.transform.GetChild(3);
                o.transform.SetParent(t);
                o.GetComponent<ObjectPropController>().BelongedPool = objectPool.transform.GetChild(3).gameObject;
            }
            isRendered = true;
        }
        
    }
}
