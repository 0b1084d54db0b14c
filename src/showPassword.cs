using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class showPassword : MonoBehaviour {
    public TMP_InputField passwordInputField;
    public Image showPasswordButtonImage;     // Image of the toggle button
    public Sprite eyeOpen;          // Sprite for when the password is hidden
    public Sprite eyeClosed;        // Sprite for when the password is visible

    // Start is called before the first frame update
    void Start() {
        // Initialize the password input field to hide the password
        passwordInputField.inputType = TMP_InputField.InputType.Password;

        // Set the initial image for the toggle button
        showPasswordButtonImage.sprite = eyeOpen;
    }
    /// <summary>
    /// Reads the state from inputType, which Start sets to Password. Both contentType and inputType
    /// are switched together so the two stay in step.
    /// </summary>
    public void TogglePasswordVisibility() {
        // Check if the password is currently hidden
        bool isHidden = passwordInputField.inputType == TMP_InputField.InputType.Password;

        // Toggle the password visibility and content type
        passwordInputField.contentType = isHidden ? TMP_InputField.ContentType.Standard : TMP_InputField.ContentType.Password;

        // Set the input type for the TMP_InputField to make the password visible or hidden
        passwordInputField.inputType = isHidden ? TMP_InputField.InputType.Standard : TMP_InputField.InputType.Password;

        // Set the corresponding sprite for the button
        showPasswordButtonImage.sprite = isHidden ? eyeClosed : eyeOpen;

        // Update the displayed text of the password input field
        passwordInputField.ForceLabelUpdate();
    }
    



}
