using UnityEngine;
using UnityEngine.UI;
using Valve.VR;

// Script gerant le viseur devant le sphère. 
// Change de couleur selon si l'objet est valide ou non. 
public class ViseurController : MonoBehaviour {
    /// <summary>
    /// Distance added past the radius, so the sight sits in front of the sphere surface.
    /// </summary>
    [SerializeField] private float visuerOffset = 1f;
    [SerializeField] private float viseurWidth = 0.1f;

    [SerializeField] private ObjectManager objectManager;        // Reference sur l'object manager
    [SerializeField] private GameObject invalidZoneText;         // Text to disapear when an object is valid

    public Color validColor;
    public Color invalidColor;

    private void Start () {
        GetComponent<MeshRenderer>().materials[0].color = invalidColor;
    }

    /// <summary>
    /// Rescaled every frame so the sight follows changes to objectManager.radius.
    /// </summary>
    private void Update () {
        transform.localScale = new Vector3 (viseurWidth, objectManager.radius, viseurWidth);
        transform.localPosition = new Vector3 (0, 0, objectManager.radius + visuerOffset);
    }

    private void OnTriggerEnter (Collider other) {
        // Changer de couleur lors du passage sur l'objet, l'objet devient vert si il est valide, rouge sinon.
        if(checkObjectInCurrentStep(other)) {
            // Indexing materials creates a per-renderer material instance, so only this sight's
            // color changes.
            GetComponent<MeshRenderer>().materials[0].color = validColor;
            if (invalidZoneText.activeSelf) {
                invalidZoneText.SetActive(false);
            }
        }
    }

    private void OnTriggerStay (Collider other) {
        // Tant que le viseur n'a pas quitté le trigger, on reste dans la couleur de validation de l'objet.
        if (checkObjectInCurrentStep(other)) {
            GetComponent<MeshRenderer>().materials[0].color = validColor;
            if (invalidZoneText.activeSelf) {
                invalidZoneText.SetActive(false);
            }
        }
    }

    private void OnTriggerExit (Collider other) {
        // Lorsqu'on quitte le trigger, retour a invalide.
        GetComponent<MeshRenderer>().materials[0].color = invalidColor;
        if (!invalidZoneText.activeSelf) {
            // The invalid zone text is never shown during calibration (0) or at the end (7).
            if(Variables.StageID != 0 && Variables.StageID != 7) {
                invalidZoneText.SetActive(true);
            }
        }
    }

    /// <summary>
    /// An object counts only if its pool matches the current stage; for stages 5 and 6 only
    /// CenterPivot is valid.
    /// </summary>
    private bool checkObjectInCurrentStep (Collider other) {
        // Renvoie si oui ou non l'objet se situe dans la zone de validation pour le mouvement.
        // Test si il appartient au mov en cours.

        bool result = false;
        ObjectPropController objectProperty;
        objectProperty = other.gameObject.GetComponent<ObjectPropController> ();

        if (objectProperty != null) {
            switch (Variables.StageID) {
                case 5:
                case 6:
                    //On ne joue pas sur Horizontal right or Left
                    break;
                case 1:
                    //Rotation Droite
                    if (objectProperty.BelongedPool.name == "HorizontalObjects_R")
                        result = true;
                    break;
                case 2:
                    //Rotation Gauche
                    if (objectProperty.BelongedPool.name == "HorizontalObjects_L")
                        result = true;
                    break;
                case 3:
                    //Rotation Haut
                    if (objectProperty.BelongedPool.name == "VerticalObjects_Up")
                        result = true;
                    break;
                case 4:
                    //Rotation Bas
                    if (objectProperty.BelongedPool.name == "VerticalObjects_Bottom")
                        result = true;
                    break;
                default:
                    break;
            }

        }

        // Verification de si l'objet est le centre de pivot, utile pour la bouger into position au debut du mouvement
        if (other.gameObject.name == "CenterPivot") result = true;

        return result;
    }
}
