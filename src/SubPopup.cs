/*
 * Shows a two-button popup by activating its GameObject, setting the serialized title and body
 * texts, and wiring each button's label and click callback from its ButtonData; Close only hides
 * it.
 */
using UnityEngine;
using UnityEngine.UI;

public class SubPopup : MonoBehaviour {
    [Header("Text")]
    [SerializeField] Text titleText = null;
    [SerializeField] Text contentsText = null;

    [Header("Button")]
    [SerializeField] Text button1Text = null;
    [SerializeField] Button button1 = null;
    [SerializeField] Text button2Text = null;
    [SerializeField] Button button2 = null;

    public void Open(string title, string contents, ButtonData button1Data, ButtonData button2Data) {
        // Clearing listeners first stops callbacks from an earlier Open call from firing alongside
        // the new ones when the popup is reused.
        button1.onClick.RemoveAllListeners();
        button2.onClick.RemoveAllListeners();
        gameObject.SetActive(true);

        titleText.text = title;
        contentsText.text = contents;

        button1Text.text = button1Data.buttonName;
        button1.onClick.AddListener(button1Data.buttonCallback);

        button2Text.text = button2Data.buttonName;
        button2.onClick.AddListener(button2Data.buttonCallback);
    }

    public void Close() {
        gameObject.SetActive(false);
    }
}
