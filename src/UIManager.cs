/*
 * Each frame, this mirrors the shared Variables singleton into the calibration screen: the
 * amplitudes and pain thresholds with one decimal, the stage label taken from the static StageID,
 * and the product line. It also copies the automatic toggle back into
 * Variables.Instance.isAutomatic. The calibration popup's visibility is tracked in popupIsShown
 * together with its button's tint. The feedback popup is hidden again by a timed coroutine that
 * each new calibration feedback restarts.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using I2.Loc;

public class UIManager : MonoBehaviour {

    [Header("Settings")]
    [SerializeField] private Toggle automatic;
    [SerializeField] private GameObject buttonArreter;
    [SerializeField] private GameObject popup;
    [SerializeField] private GameObject popupFeedback;
    [SerializeField] private Color highlightColor;
    [SerializeField] private Button CalibrationPopUpButton;
    [SerializeField] private Button CalibrerButton;
    private bool popupIsShown;
    /// <summary>
    /// Handle of the running Wait coroutine, kept so that a later feedback call can stop it before
    /// starting a new one.
    /// </summary>
    private Coroutine feedbackTimer;

    [Header("Maximum amplitudes")]
    [SerializeField] private Text MA_Flexion;
    [SerializeField] private Text MA_Extension;
    [SerializeField] private Text MA_RotationD;
    [SerializeField] private Text MA_RotationG;
    [SerializeField] private Text MA_InclinaisonD;
    [SerializeField] private Text MA_InclinaisonG;

    [Header("Pain Thresholds")]
    [SerializeField] private Text PT_Flexion;
    [SerializeField] private Text PT_Extension;
    [SerializeField] private Text PT_RotationD;
    [SerializeField] private Text PT_RotationG;
    [SerializeField] private Text PT_InclinaisonD;
    [SerializeField] private Text PT_InclinaisonG;

    [Header("Demo elements")]
    [SerializeField] private Text currentStep;

    [Header("Soft Info")]
    [SerializeField] private SoftwareInformations softwareInformations;
    [SerializeField] private Text text_productUID;

    void Start() {
        // Start copies Variables.Instance.isAutomatic into the toggle once; from then on
        // updateToggle writes the toggle back every frame, so the toggle becomes the source of the
        // value.
        activerPopUp(); // Here, the pop up should be actived by Default

        if (Variables.Instance.isAutomatic) {
            this.automatic.isOn = true;
        }
        else {
            this.automatic.isOn = false;
        }
    }

    /// <summary>
    /// Flips the popup using popupIsShown rather than popup.activeSelf, so it relies on
    /// activerPopUp and deactivatePopup keeping the flag, the popup and the button tint in step.
    /// </summary>
    public void DisplayCalibrationPopUp()
    {
        if (popupIsShown)
        {  //if the popup is already loaded
            popup.SetActive(false); // disable it
            CalibrationPopUpButton.gameObject.GetComponent<Image>().color = Color.white; //and change the color of the button back to its original color
            popupIsShown = false;
        }
        else
        {//if the popup isn't active yet
            popup.SetActive(true);
            CalibrationPopUpButton.gameObject.GetComponent<Image>().color = highlightColor; // change the button's color
            popupIsShown = true;
        }
    }

    /// <summary>
    /// Hides the feedback popup once the delay has passed, unless activerCalibrationFeedback stops
    /// this coroutine first.
    /// </summary>
    IEnumerator Wait(float seconds)
    {
        yield return new WaitForSeconds(seconds);
        this.popupFeedback.SetActive(false);
    }
    /// <summary>
    /// Hides the stop button and the calibration popup, then shows the feedback popup.
    /// </summary>
    public void activerCalibrationFeedback() {
        buttonArreter.SetActive(false); //Hide buttonArreter
        this.popup.SetActive(false);
        if (!this.popupFeedback.activeSelf) {
            this.popupFeedback.SetActive(true);
        }

        // Each call restarts the timer, so the feedback shows for three seconds after the latest one.
        if (feedbackTimer != null) StopCoroutine(feedbackTimer);
        feedbackTimer = StartCoroutine(Wait(3f));
    }
    /// <summary>
    /// Shows the calibration popup and tints its button, with popupIsShown tracking the state.
    /// </summary>
    public void activerPopUp() {
        popup.SetActive(true);
        CalibrationPopUpButton.gameObject.GetComponent<Image>().color = highlightColor;
        popupIsShown = true;
    }
    /// <summary>
    /// Resets the flag and the button tint even when the popup was already hidden, so it is
    /// harmless to call repeatedly.
    /// </summary>
    public void deactivatePopup() {
        if(popup.activeSelf) {
            popup.SetActive(false);
        }
        popupIsShown = false;
        CalibrationPopUpButton.gameObject.GetComponent<Image>().color = Color.white;
    }

    void Update() {
        // Either input closes the popup first, then runs the same onClick listeners as clicking
        // the Calibrer button.
        if (Input.GetKeyDown(KeyCode.C) || Input.GetKeyDown("joystick button 7")) {
            this.deactivatePopup(); // Disable popup window if enabled.
            CalibrerButton.onClick.Invoke(); // Calls the same function as when the user clicks on the Calibrer button
        }
        // Rounds to one decimal, then formats with "f1", so 12.36 becomes "12.4"; the formatting
        // uses the current culture, so the decimal separator may be a comma.
        this.MA_Flexion.text        = Math.Round(Variables.Instance.MA_Flexion, 1).ToString("f1");
        this.MA_Extension.text      = Math.Round(Variables.Instance.MA_Extension, 1).ToString("f1");
        this.MA_RotationD.text      = Math.Round(Variables.Instance.MA_RotationD, 1).ToString("f1");
        this.MA_RotationG.text      = Math.Round(Variables.Instance.MA_RotationG, 1).ToString("f1");
        this.MA_InclinaisonD.text   = Math.Round(Variables.Instance.MA_InclinaisonD, 1).ToString("f1");
        this.MA_InclinaisonG.text   = Math.Round(Variables.Instance.MA_InclinaisonG, 1).ToString("f1");

        this.PT_Flexion.text        = Math.Round(Variables.Instance.PT_Flexion, 1).ToString("f1");
        this.PT_Extension.text      = Math.Round(Variables.Instance.PT_Extension, 1).ToString("f1");
        this.PT_RotationD.text      = Math.Round(Variables.Instance.PT_RotationD, 1).ToString("f1");
        this.PT_RotationG.text      = Math.Round(Variables.Instance.PT_RotationG, 1).ToString("f1");
        this.PT_InclinaisonD.text   = Math.Round(Variables.Instance.PT_InclinaisonD, 1).ToString("f1");
        this.PT_InclinaisonG.text   = Math.Round(Variables.Instance.PT_InclinaisonG, 1).ToString("f1");


        // Only the language named "French" gets the "IUD : " prefix, and every other language gets
        // "UDI : ". For example, productID P and version 1.2 give "UDI : P - v1.2".
        this.text_productUID.text   = (LocalizationManager.CurrentLanguage == "French" ? "IUD : " : "UDI : ") + softwareInformations.productID + " - v" + softwareInformations.softwareVersion;


        // Both helpers run every frame, after the texts above have been refreshed.
        this.animateAction_UI();
        this.updateToggle();
    }

    private void updateToggle () {
        if(automatic.isOn) {
            Variables.Instance.isAutomatic = true;
        } else {
            Variables.Instance.isAutomatic = false;
        }
    }

    private void animateAction_UI() {

        
        // Maps StageID values 0 to 7 to a label; any other value leaves the previous text
        // unchanged.
        switch (Variables.StageID) {
            case 0:
                // Initialisation
                this.currentStep.text = "Calibration";
                break;

            case 1: 
                this.currentStep.text = "Rotation D";
                break;

            case 2:
                this.currentStep.text = "Rotation G";
                break;

            case 3:
                this.currentStep.text = "Extension";
                break;

            case 4: 
                this.currentStep.text = "Flexion";
                break;

            case 5: 
                this.currentStep.text = "Inclinaison D";
                break;

            case 6:
                this.currentStep.text = "Inclinaison G";
                break;
            
            case 7:
                this.currentStep.text = "Fin";
                break;
        }
    }
}
