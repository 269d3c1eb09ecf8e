/*
 * Lets the player view and edit the nickname stored in PlayerPrefs under "Nick". OnEnable creates
 * a random default name if none exists and shows the stored name in the preview. OpenDialog loads
 * the stored name into the input field. CloseDialog validates the text, then either saves it,
 * closes the dialog and refreshes the preview, or shows the error and leaves the dialog open.
 */
using System;
using System.Text.RegularExpressions;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;

public class NicknameChanger : MonoBehaviour
{
    [SerializeField]
    private Text nickanemePreview;

    [SerializeField]
    private RectTransform Dialog;

    [SerializeField]
    private InputField textfield;

    [SerializeField]
    private Text errorText;

    void OnEnable()
    {
        if (!PlayerPrefs.HasKey("Nick"))
        {
            // With ints Random.Range excludes the upper bound, so the default number is 1001 to
            // 9998.
            PlayerPrefs.SetString("Nick", "Player " + Random.Range(1001, 9999));
            PlayerPrefs.Save();
        }

        nickanemePreview.text = PlayerPrefs.GetString("Nick");
    }

    public void OpenDialog()
    {
        errorText.text = string.Empty;
        textfield.text = PlayerPrefs.GetString("Nick");
        Dialog.gameObject.SetActive(true);
    }

    /// <summary>
    /// Returns null when valid, else the first failing message: length is checked before the
    /// characters, so "a&lt;" is reported as too short.
    /// </summary>
    public string Validate()
    {
        if (textfield.text.Length > 10)
        {
            return "Nickname too long";
        }

        if (textfield.text.Length < 3)
        {
            return "Nickname too short";
        }

        // Rejects any text that contains ~, `, ^, < or >.
        Regex rg = new Regex("^[^~`^<>]+$");
        if (!rg.IsMatch(textfield.text))
        {
            return "Nickname has invalid characters";
        }

        return null;
    }

    public void CloseDialog()
    {
        errorText.text = string.Empty;
        var validate = Validate();
        if (string.IsNullOrEmpty(validate))
        {
            PlayerPrefs.SetString("Nick", textfield.text);
            PlayerPrefs.Save();
            Dialog.gameObject.SetActive(false);
            // Runs OnEnable again so that the preview shows the newly saved name.
            OnEnable();
        }
        else
        {
            errorText.text = validate;
        }
    }
}
