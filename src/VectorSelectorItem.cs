/*
 * A row in a vector picker that shows a vector. When it is chosen, it passes the vector with its
 * stored offset to the Calculator and then closes the picker.
 */
using UnityEngine;
using UnityEngine.UI;

public class VectorSelectorItem : MonoBehaviour {
    [Header("Vector Info UI")]
    [SerializeField] private VisualVector targetVector;
    [SerializeField] private Text vectorName;
    [SerializeField] private Image vectorColor;


    /// <summary>
    /// Passed back unchanged as the first argument of SelectOperandVector.
    /// </summary>
    private int selectOffset;

    public void Open(VisualVector vector, int selectorOffset) {
        targetVector = vector;
        vectorName.text = targetVector.VectorName;
        vectorColor.color = targetVector.VectorColor;
        this.selectOffset = selectorOffset;
    }

    public void SelectVector() {
        ProgramManager.Instance.Calculator.SelectOperandVector(selectOffset, targetVector);
        ProgramManager.Instance.Calculator.CloseVectorSelector();
    }
}
