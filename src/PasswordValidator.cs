/*
 * Checks a sign-up password against four shown rules, sets a tick or cross and a color for each,
 * and labels its strength. ValidatePassword sets the rule flags and PasswordValidated;
 * PasswordStrength then reads that flag, so the label follows the latest check. The password is
 * also compared with AuthManager's sign-up email and username fields, which must exist when
 * validation runs.
 */
using System.Text.RegularExpressions;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class PasswordValidator : MonoBehaviour
{
    // Singleton instance
    private static PasswordValidator instance;
    public static PasswordValidator Instance => instance;

    [Header("Images")]
    [SerializeField] private Image minMaxCharImage;
    [SerializeField] private Image upperCharImage;
    [SerializeField] private Image lowerCharImage;
    [SerializeField] private Image numberImage;
    public bool PasswordValidated { get; private set; }

    [Header("Texts")]
    [SerializeField] private GameObject infoTextBox;
    [SerializeField] private TextMeshProUGUI minMaxCharText;
    [SerializeField] private TextMeshProUGUI upperCharText;
    [SerializeField] private TextMeshProUGUI lowerCharText;
    [SerializeField] private TextMeshProUGUI numberText;
    [SerializeField] private TextMeshProUGUI passwordStrengthText;

    [Header("Assets")]
    [SerializeField] private Sprite xMark;
    [SerializeField] private Sprite checkMark;

    private bool hasMinMaxChars;
    private bool hasUpperChar;
    private bool hasLowerChar;
    private bool hasNumber;
    private bool notSameAsEmailAndUsername;

    private readonly Color32 customRed = new(187, 39, 26, 255);
    private readonly Color32 customGreen = new(44, 187, 33, 255);
    private readonly Color32 customDarkGreen = new(60, 137, 54, 255);

    private readonly int minLength = 8;
    /// <summary>
    /// Each pattern needs just one matching character anywhere. For example, "abcDEF12" passes
    /// upper, lower and number. Only ASCII letters and digits count.
    /// </summary>
    private readonly Regex upperCharRegex = new("[A-Z]+");
    private readonly Regex lowerCharRegex = new("[a-z]+");
    private readonly Regex numberRegex = new("[0-9]+");

    private void Awake()
    {
        if (instance != null && instance != this)
        {
            Destroy(gameObject);
            return;
        }
        instance = this;
    }

    public void ValidatePassword(string password)
    {
        PasswordValidated = false;

        // Only a minimum length is checked; no maximum applies.
        hasMinMaxChars = password.Length >= minLength;
        hasUpperChar = upperCharRegex.IsMatch(password);
        hasLowerChar = lowerCharRegex.IsMatch(password);
        hasNumber = numberRegex.IsMatch(password);
        // This rule has no icon of its own and only affects PasswordValidated and the strength
        // label. Both comparisons are exact and case-sensitive.
        notSameAsEmailAndUsername = !password.Equals(AuthManager.Instance.emailSignUpField.text) &&
        !password.Equals(AuthManager.Instance.userNameSignUpField.text);

        minMaxCharImage.sprite = hasMinMaxChars ? checkMark : xMark;
        minMaxCharText.color = hasMinMaxChars ? customGreen : customRed;

        upperCharImage.sprite = hasUpperChar ? checkMark : xMark;
        upperCharText.color = hasUpperChar ? customGreen : customRed;

        lowerCharImage.sprite = hasLowerChar ? checkMark : xMark;
        lowerCharText.color = hasLowerChar ? customGreen : customRed;

        numberImage.sprite = hasNumber ? checkMark : xMark;
        numberText.color = hasNumber ? customGreen : customRed;

        // For example, "Abcdefg1" sets all four flags and validates if it differs from both the
        // email and the username.
        PasswordValidated = hasMinMaxChars && hasUpperChar && hasLowerChar && hasNumber && notSameAsEmailAndUsername;
        PasswordStrength(password.Length);
    }

    private void PasswordStrength(int passwordLength)
    {
        if (!PasswordValidated)
        {
            passwordStrengthText.text = "Weak";
            passwordStrengthText.color = customRed;
            return;
        }

        // A valid password has at least 8 characters, so these branches cover every valid length:
        // 8 to 12 is Good, 13 or more is Strong.
        if (passwordLength >= 8 && passwordLength <= 12)
        {
            passwordStrengthText.text = "Good";
            passwordStrengthText.color = customGreen;
        }
        else if (passwordLength > 12)
        {
            passwordStrengthText.text = "Strong";
            passwordStrengthText.color = customDarkGreen;
        }
    }

    public void ShowInfoTextBox()
    {
        infoTextBox.SetActive(!infoTextBox.activeSelf);
    }

}
