/*
 * One row in the vector list, showing a vector's name and color. OpenVectorInfo hands the vector
 * to the info popup and closes the whole list. RemoveVector asks for confirmation before deleting
 * both the vector and this row.
 */
using UnityEngine;
using UnityEngine.UI;

public class VectorListItem : MonoBehaviour {
    [Header("Vector Info UI")]
    [SerializeField] private VisualVector targetVector;
    [SerializeField] private Text vectorName;
    [SerializeField] private Image vectorColor;
    

    public void Open(VisualVector vector) {
        targetVector = vector;
        vectorName.text = targetVector.VectorName;
        vectorColor.color = targetVector.VectorColor;
    }

    /// <summary>
    /// Closing the list with true also sets ProgramState back to Normal.
    /// </summary>
    public void OpenVectorInfo() {
        // Close(true) destroys every row, this one included, so it is called after the popup has
        // been opened.
        ProgramManager.Instance.OpenVectorInfoPopup(targetVector);
        ProgramManager.Instance.CloseVectorListWindow(true);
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

    private void ConfirmRemoveVector() {
        ProgramManager.Instance.subPopup.Close();
        // The row leaves the window's list before being destroyed, so the window's later destroy
        // loops never reach it.
        ProgramManager.Instance.VectorListWindow.RemoveVectorListItem(this);
        ProgramManager.Instance.RemoveVector(targetVector);
        Destroy(this.gameObject);
    }
}
