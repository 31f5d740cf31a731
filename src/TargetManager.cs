/*
 * Advances the exercise stage when another collider enters or stays in this target, but only in
 * automatic mode. Stages 1–4 advance on entry once the matching MA_ value reaches 10. Stages 5 and
 * 6 advance while a collider stays inside, once the matching tilt gauge is filled past 0.03 and
 * the camera's roll is back near its calibrated value. The halo is shown only below stage 5.
 */
using UnityEngine;

public class TargetManager : MonoBehaviour
{
    private GameManager gameManager;
    private ObjectManager objectManager;
    [SerializeField] private GameObject haloEffect;
    [SerializeField] private GameObject effect;
    [SerializeField] UnityEngine.UI.Image inclinaisonD;
    [SerializeField] UnityEngine.UI.Image inclinaisonG;

    // Start is called before the first frame update
    void Start()
    {
        // Scene objects named GameManager and ObjectManager, carrying these components, must exist
        // when Start runs.
        gameManager = GameObject.Find("GameManager").GetComponent<GameManager>();
        objectManager = GameObject.Find("ObjectManager").GetComponent<ObjectManager>();
    }

    // Update is called once per frame
    void Update()
    {
        // Checked every frame, so the halo comes back whenever the stage is below 5.
        if(Variables.StageID >= 5) { haloEffect.SetActive(false); return;}
        haloEffect.SetActive(true);

    }

    void OnTriggerEnter(Collider other)
    {
        if(Variables.Instance.isAutomatic == true && Variables.StageID > 0 && Variables.StageID < 5)
        {
            switch(Variables.StageID)
            {
                // Stage 1 reads MA_RotationD, 2 MA_RotationG, 3 MA_Extension and 4 MA_Flexion, and
                // a value of 10 or more advances the stage.
                case 1: 
                    if(Variables.Instance.MA_RotationD >= 10.0f && gameManager != null)
                    {
                        gameManager.changeStage();
                    }
                    break;
                case 2:
                    if(Variables.Instance.MA_RotationG >= 10.0f && gameManager != null)
                    {
                        gameManager.changeStage();
                    }
                    break;
                case 3:
                    if(Variables.Instance.MA_Extension >= 10.0f && gameManager != null)
                    {
                        gameManager.changeStage();
                    }
                    break;
                case 4:
                    if(Variables.Instance.MA_Flexion >= 10.0f && gameManager != null)
                    {
                        gameManager.changeStage();
                    }
                    break;
            }
            
        }
    }

    void OnTriggerStay(Collider other)
    {
        if(Variables.Instance.isAutomatic == true)
        {
            // For extended exploration //
            if(Variables.StageID == 5 && inclinaisonD.fillAmount > 0.03f)
            {
                // Keeps the calibrated pitch and yaw but takes the camera's current roll, so the
                // angle below is only the change in roll. With a calibrated roll of 0, a current
                // roll of 7° gives 7 and advances. A roll of 9.5° rounds to 10 and does not
                // advance.
                Quaternion perfectCalibration = Quaternion.Euler(objectManager.CalibratedHeadRotation.eulerAngles.x, objectManager.CalibratedHeadRotation.eulerAngles.y, gameManager.cameraTransform.rotation.eulerAngles.z);
                if(Mathf.Abs(Mathf.Round(Quaternion.Angle(objectManager.CalibratedHeadRotation, perfectCalibration))) < 10)
                {
                    gameManager.changeStage();
                }
            }

            if(Variables.StageID == 6 && inclinaisonG.fillAmount > 0.03f)
            {
                Quaternion perfectCalibration = Quaternion.Euler(objectManager.CalibratedHeadRotation.eulerAngles.x, objectManager.CalibratedHeadRotation.eulerAngles.y, gameManager.cameraTransform.rotation.eulerAngles.z);
                if(Mathf.Abs(Mathf.Round(Quaternion.Angle(objectManager.CalibratedHeadRotation, perfectCalibration))) < 10)
                {
                    gameManager.changeStage();
                }
            }
        }
    }

}
