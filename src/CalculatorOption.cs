/*
 * An options panel that shows and hides itself and passes the coordinate-system dropdown's choice
 * to the shared ProgramManager; closing also returns the program state to Normal.
 */
using UnityEngine;
using UnityEngine.UI;

public class CalculatorOption : MonoBehaviour
{
    [Header("Coordinate System")]
    [SerializeField] Dropdown coordinateSystemDropdown;

    public void Open()
    {
        gameObject.SetActive(true);
    }

    public void Close()
    {
        ProgramManager.Instance.ProgramState = EProgramState.Normal;
        gameObject.SetActive(false);
    }

    public void ChangeCoordinateSystem(int idx)
    {
        // Reads the dropdown's current value: 0 selects Left and 1 selects Right, while any other
        // index matches no case and leaves the coordinate system unchanged.
        switch(coordinateSystemDropdown.value)
        {
            case 0:
                ProgramManager.Instance.ChangeCoordinateSystem(ECoordinateSystem.Left);
                break;

            case 1:
                ProgramManager.Instance.ChangeCoordinateSystem(ECoordinateSystem.Right);
                break;
        }
    }

    public void SetCoordinateSystemDefaultValue(int idx)
    {
        coordinateSystemDropdown.value = idx;
    }
}
