/*
 * Shows one vector's name, components, length and color, and lets the user rename, re-value,
 * recolor or delete it. Open stores the target and fills the labels. Every editor and the removal
 * then act on that stored vector, so Open must come first. Each edit writes both the vector and
 * the matching label, then calls UpdateVectorVisual wherever the 3D arrow changes. Removal goes
 * through the shared confirmation sub-popup on ProgramManager.
 */
using UnityEngine;
using UnityEngine.UI;

public class VectorInfoPopup : MonoBehaviour {
    /// <summary>
    /// Set only by Open; it is null until then, so the editor methods would throw if called before
    /// it.
    /// </summary>
    private VisualVector targetVector;

    [Header("Vector Info")]
    [SerializeField] private Text vectorName;
    [SerializeField] private Text xPosField;
    [SerializeField] private Text yPosField;
    [SerializeField] private Text zPosField;
    [SerializeField] private Text vectorLength;
    [SerializeField] private Image vectorColorImg;


    [Header("Edit Vector Name")]
    [SerializeField] private GameObject vectorNameEditWindowObj;
    [SerializeField] private InputField vectNameEditInputField;


    [Header("Edit Vector Value")]
    [SerializeField] private GameObject vectorValueEditWindowObj;
    [SerializeField] private InputField xValueEditInputField;
    [SerializeField] private InputField yValueEditInputField;
    [SerializeField] private InputField zValueEditInputField;

    [Header("Edit Vector Color")]
    [SerializeField] private GameObject vectorColorEditWindowObj;
    [SerializeField] private Slider rSlider;
    [SerializeField] private Slider gSlider;
    [SerializeField] private Slider bSlider;
    [SerializeField] private Image sampleColorImg;


    public void Open(VisualVector targetVector) {
        this.targetVector = targetVector;

        vectorName.text = targetVector.VectorName;
        xPosField.text = targetVector.VectorValue.x.ToString();
        yPosField.text = targetVector.VectorValue.y.ToString();
        zPosField.text = targetVector.VectorValue.z.ToString();
        vectorColorImg.color = targetVector.VectorColor;
        // Length is the Euclidean magnitude, e.g. (3, 4, 0) shows 5.
        vectorLength.text = targetVector.VectorValue.magnitude.ToString();


        this.gameObject.SetActive(true);
    }

    public void Close() {
        // Sub-editors are hidden first so that a later Open starts with none of them showing.
        CloseVectorColorEditor();
        CloseVectorNameEditor();
        CloseVectorValueEditor();

        this.gameObject.SetActive(false);
    }


    public void RemoveVector() {
        ProgramManager.Instance.subPopup.Open(
                    "Remove Vector",
                    "Really remove this vector?",
                    new ButtonData("No", CancelRemoveVector),
                    new ButtonData("Yes", ConfirmRemoveVector)
                );
    }

    private void CancelRemoveVector() {
        ProgramManager.Instance.subPopup.Close();
    }

    /// <summary>
    /// The sub-popup closes first, then ProgramManager removes the vector, then this popup hides.
    /// </summary>
    private void ConfirmRemoveVector() {
        ProgramManager.Instance.subPopup.Close();
        ProgramManager.Instance.RemoveVector(targetVector);
        Close();
    }


    public void OpenVectorNameEditor() {
        vectorNameEditWindowObj.gameObject.SetActive(true);

        vectNameEditInputField.text = targetVector.VectorName;
    }

    public void CloseVectorNameEditor() {
        vectorNameEditWindowObj.gameObject.SetActive(false);
    }

    public void EditVectorName() {
        // The chained assignment writes the same text to the vector and the label; empty text is
        // accepted.
        vectorName.text = targetVector.VectorName = vectNameEditInputField.text;

        CloseVectorNameEditor();
    }


    public void OpenVectorValueEditor() {
        vectorValueEditWindowObj.gameObject.SetActive(true);

        xValueEditInputField.text = targetVector.VectorValue.x.ToString();
        yValueEditInputField.text = targetVector.VectorValue.y.ToString();
        zValueEditInputField.text = targetVector.VectorValue.z.ToString();
    }

    public void CloseVectorValueEditor() {
        vectorValueEditWindowObj.gameObject.SetActive(false);
    }

    public void EditVectorValue() {
        // float.TryParse uses the current culture. On empty or non-numeric text nothing changes and
        // the editor stays open.
        float x, y, z;
        if (!float.TryParse(xValueEditInputField.text, out x) || !float.TryParse(yValueEditInputField.text, out y)
            || !float.TryParse(zValueEditInputField.text, out z)) return;

        // The labels take the raw input text, so "1.50" stays "1.50" rather than showing the
        // parsed 1.5.
        xPosField.text = xValueEditInputField.text;
        yPosField.text = yValueEditInputField.text;
        zPosField.text = zValueEditInputField.text;

        // VectorValue is a field, so its components can be set in place.
        targetVector.VectorValue.x = x;
        targetVector.VectorValue.y = y;
        targetVector.VectorValue.z = z;
        // Magnitude is recomputed only after all three components have changed.
        vectorLength.text = targetVector.VectorValue.magnitude.ToString();

        // Needed so the arrow's direction and body length follow the new value.
        targetVector.UpdateVectorVisual();

        CloseVectorValueEditor();
    }




    public void OpenVectorColorEditor() {
        vectorColorEditWindowObj.gameObject.SetActive(true);

        // Sliders start from the current color; alpha has no slider.
        rSlider.value = targetVector.VectorColor.r;
        gSlider.value = targetVector.VectorColor.g;
        bSlider.value = targetVector.VectorColor.b;

        // The sample is set directly, so confirming without moving a slider keeps the original
        // color, alpha included.
        sampleColorImg.color = targetVector.VectorColor;
    }

    public void OnChangeColorSliderValue() {
        // Alpha becomes 1 here, so once any slider moves, a translucent color turns opaque on
        // confirm.
        sampleColorImg.color = new Color(rSlider.value, gSlider.value, bSlider.value);
    }

    public void CloseVectorColorEditor() {
        vectorColorEditWindowObj.gameObject.SetActive(false);
    }

    public void EditVectorColor() {
        // Whatever the sample image shows is copied to both the vector and the swatch.
        vectorColorImg.color = targetVector.VectorColor = sampleColorImg.color;

        targetVector.UpdateVectorVisual();

        CloseVectorColorEditor();
    }
}
