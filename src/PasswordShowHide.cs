/*
 * Toggles an InputField between masked and plain text and swaps an icon to match.
 */
using UnityEngine;
using UnityEngine.UI;

public class PasswordShowHide : MonoBehaviour {
    [SerializeField]
    private InputField password;

    [SerializeField]
    private Sprite show;

    [SerializeField]
    private Sprite hide;

    [SerializeField]
    private Image target;

    private bool shown;

    private void Awake() {
        // The initial state follows the field's configured content type, so a non-password field
        // starts as shown.
        shown = password.contentType != InputField.ContentType.Password;
        target.sprite = shown ? show : hide;
    }

    public void ShowHideShift() {
        shown = !shown;

        // In both branches the text is saved and cleared before the content type changes, then
        // assigned back so the field holds it under the new type.
        string text;
        if(shown) {
            text = password.text;
            password.text = string.Empty;
            password.contentType = InputField.ContentType.Standard;
            password.lineType = InputField.LineType.SingleLine;
            target.sprite = show;
            password.text = text;
        }
        else {
            text = password.text;
            password.text = string.Empty;
            password.contentType = InputField.ContentType.Password;
            target.sprite = hide;
            password.text = text;
        }
    }
};
