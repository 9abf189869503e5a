/*
 * Scrollable list of all vectors. Open spawns one row per vector under the scroll content and
 * sizes the content to fit. Close destroys the rows and hides the window, optionally returning
 * ProgramState to Normal. Rows are tracked in VectorItemList so they can be destroyed together,
 * and a row that deletes itself unregisters from the list first.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class VectorListWindow : MonoBehaviour {
    [Header("Vector Item")]
    [SerializeField] private GameObject vectorItemPrefab;

    [Header("UI")]
    [SerializeField] private ScrollRect scrollRect;
    [SerializeField] private List<VectorListItem> VectorItemList = new List<VectorListItem>();


    public void Open(List<VisualVector> list) {
        this.gameObject.SetActive(true);
        // Each row gets 102 units of height, e.g. 5 vectors make the content 510 tall; the width
        // is kept.
        scrollRect.content.sizeDelta = new Vector2(scrollRect.content.sizeDelta.x, 102 * list.Count);

        // Rows are appended without clearing, so Close must run before the next Open.
        for(int i = 0; i < list.Count; i++) {
            var registeredVectorItem = GameObject.Instantiate(vectorItemPrefab).GetComponent<VectorListItem>();
            VectorItemList.Add(registeredVectorItem);

            registeredVectorItem.transform.SetParent(scrollRect.content);
            registeredVectorItem.Open(list[i]);
        }
    }

    public void Close(bool isCompleteClose) {
        foreach (var vectorItem in VectorItemList) {
            Destroy(vectorItem.gameObject);
        }
        VectorItemList.Clear();

        // Passing false leaves ProgramState unchanged.
        if(isCompleteClose)
            ProgramManager.Instance.ProgramState = EProgramState.Normal;

        this.gameObject.SetActive(false);
    }

    public void RemoveVectorListItem(VectorListItem item) {
        if(VectorItemList.Contains(item)) {
            VectorItemList.Remove(item);
        }
    }


    public void OpenClearVectorPopup() {
        ProgramManager.Instance.subPopup.Open(
                    "Remove All Vector", 
                    "Really remove all vector?",
                    new ButtonData("No", CancelClearAllVector),
                    new ButtonData("Yes", ConfirmClearAllVector)
                );
    }

    private void CancelClearAllVector() {
        ProgramManager.Instance.subPopup.Close();
    }

    private void ConfirmClearAllVector() {
        // Vectors are destroyed and ProgramManager's list is emptied first, then the rows go; the
        // window stays open.
        VisualVector.ClearAllVector();

        foreach (var vectorItem in VectorItemList) {
            Destroy(vectorItem.gameObject);
        }
        VectorItemList.Clear();
        ProgramManager.Instance.subPopup.Close();
    }
}
