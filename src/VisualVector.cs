/*
 * Draws a 3D arrow for a named, colored vector. UpdateVectorVisual applies the stored value and
 * color to the scene: it tints every renderer, points the object along the value, stretches the
 * body to the value's length and moves the head to its anchor. CreateNewVector builds one from the
 * prefab and registers it in ProgramManager.VectorList. ClearAllVector destroys and unregisters
 * all of them.
 */
using UnityEngine;

public class VisualVector : MonoBehaviour {
    [Header("Vector Info")]
    public string VectorName;
    public Vector3 VectorValue;
    public Color VectorColor;

    
    [Header("Vector Object")]
    [SerializeField] private GameObject vectBody;
    [SerializeField] private GameObject vectHead;
    [SerializeField] private GameObject vectMiddlePos;
    [SerializeField] private GameObject vectHeadPos;
    [SerializeField] private Renderer[] renderers;

    public void UpdateVectorVisual() {
        foreach (var renderer in renderers) {
            // Reading material gives each renderer its own instance, so tinting one vector leaves
            // the others alone.
            renderer.material.color = VectorColor;
        }

        switch (ProgramManager.Instance.CoordinateSystem) {
            case ECoordinateSystem.Left:
                this.transform.forward = VectorValue.normalized;
                break;
            case ECoordinateSystem.Right:
                // The Right system mirrors z, e.g. (1, 2, 3) faces along (1, 2, -3).
                this.transform.forward = new Vector3(VectorValue.x, VectorValue.y, -VectorValue.z).normalized;
                break;
        }

        // Body length along local z equals the magnitude, e.g. (3, 4, 0) gives 5.
        vectBody.transform.localScale = new Vector3(1, 1, VectorValue.magnitude);
        vectHead.transform.position = vectHeadPos.transform.position;
    }

    public static VisualVector CreateNewVector(string vectName, Vector3 vectValue, Color vectColor) {
        var instantiateVector = GameObject.Instantiate(ProgramManager.Instance.VisualVectorPrefab).GetComponent<VisualVector>();
        instantiateVector.VectorName = vectName;
        instantiateVector.VectorValue = vectValue;
        instantiateVector.VectorColor = vectColor;
        instantiateVector.UpdateVectorVisual();

        ProgramManager.Instance.VectorList.Add(instantiateVector);

        return instantiateVector;
    }

    public static void ClearAllVector() {
        foreach (var vector in ProgramManager.Instance.VectorList) {
            Destroy(vector.gameObject);
        }

        // The list is cleared after the loop because changing a list while a foreach enumerates it
        // throws.
        ProgramManager.Instance.VectorList.Clear();
    }
}
