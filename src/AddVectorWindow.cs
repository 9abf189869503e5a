using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Window where a new vector's name and x, y and z are typed; confirming adds the vector.
/// </summary>
public class AddVectorWindow : MonoBehaviour {
    [Header("Vector Input")]
    [SerializeField] private InputField vectNameInputField;
    [SerializeField] private InputField xValueInputField;
    [SerializeField] private InputField yValueInputField;
    [SerializeField] private InputField zValueInputField;

    /// <summary>
    /// The default name counts the vectors this window has added, e.g. "Vector1" for the first.
    /// </summary>
    public void Open() {
        vectNameInputField.text = string.Format("Vector{0}", ProgramManager.Instance.vectorCount + 1);
        xValueInputField.text = string.Empty;
        yValueInputField.text = string.Empty;
        zValueInputField.text = string.Empty;

        this.gameObject.SetActive(true);
    }

    public void Confirm() {
        float x, y, z;
        if (!ReadValue(xValueInputField, out x) || !ReadValue(yValueInputField, out y) || !ReadValue(zValueInputField, out z)) return;

        VisualVector.CreateNewVector(vectNameInputField.text, new Vector3(x, y, z),
            new Color(Random.Range(0f, 1f), Random.Range(0f, 1f), Random.Range(0f, 1f)));
        ProgramManager.Instance.vectorCount++;

        Cancel();
    }

    public void Cancel() {
        ProgramManager.Instance.ProgramState = EProgramState.Normal;
        this.gameObject.SetActive(false);
    }

    // An empty field is read as 0, as the calculator reads its scalar; other text that is not a
    // number leaves the window open.
    private bool ReadValue(InputField field, out float value) {
        value = 0f;
        return field.text == string.Empty || float.TryParse(field.text, out value);
    }
}
