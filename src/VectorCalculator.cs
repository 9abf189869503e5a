/*
 * Runs calculations on one or two vectors from ProgramManager's list and, for scalar operations, a
 * number typed into ScalarInputField. Open clears both operand slots, and SelectOperandVector
 * fills slot 0 or slot 1 with a vector picked from the selector list. Operations that yield a
 * vector pass it to VisualVector.CreateNewVector with a derived name and a random colour, then
 * open the info popup on it. Dot product and angle only show text in the popup group, which also
 * reports missing operands and bad scalars.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class VectorCalculator : MonoBehaviour
{
    [Header("Calculator UI")]
    [SerializeField] private Dropdown calculationTypeDropdown;

    [Header("Operand")]
    [SerializeField] private Text firstSelectedVectorName;
    [SerializeField] private Image firstSelectedVectorColor;
    /// <summary>
    /// Operands stay null until chosen; each operation checks the slots it needs before using them.
    /// </summary>
    private VisualVector firstSelectedVector;
    [SerializeField] private Text secondSelectedVectorName;
    [SerializeField] private Image secondSelectedVectorColor;
    private VisualVector secondSelectedVector;
    [SerializeField] private InputField ScalarInputField;

    [Header("Vector Selector")]
    [SerializeField] private GameObject vectorSelectorGroup;
    [SerializeField] ScrollRect vectSelectorView;
    [SerializeField] GameObject vectorSelectorItemPrefab;
    /// <summary>
    /// Items created by OpenVectorSelector; CloseVectorSelector destroys and clears them.
    /// </summary>
    [SerializeField] List<VectorSelectorItem> vectorListItem = new List<VectorSelectorItem>();

    [Header("Single Vector Calculation")]
    [SerializeField] private GameObject singleVectGroup;

    [Header("Vector Scalar Calculation")]
    [SerializeField] private GameObject vectScalarGroup;

    [Header("Vector 2 Vector Calculation")]
    [SerializeField] private GameObject vect2VectGroup;

    [Header("Popup Text")]
    [SerializeField] private GameObject popupTextGroup;
    [SerializeField] private Text popupTextContents;

    /// <summary>
    /// Resets both slots to Empty with white swatches, so operands chosen in an earlier session are
    /// not reused.
    /// </summary>
    public void Open()
    {
        firstSelectedVector = null;
        firstSelectedVectorName.text = "Empty";
        firstSelectedVectorColor.color = Color.white;

        secondSelectedVector = null;
        secondSelectedVectorName.text = "Empty";
        secondSelectedVectorColor.color = Color.white;

        // Starts at zero, as an empty field is read.
        ScalarInputField.text = "0";

        gameObject.SetActive(true);
    }

    /// <summary>
    /// Setting the state to Normal re-enables camera control and vector selection in
    /// ProgramManager; the result text and selector items are also removed.
    /// </summary>
    public void Close()
    {
        ProgramManager.Instance.ProgramState = EProgramState.Normal;
        ClosePopupText();
        CloseVectorSelector();
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Reads calculationTypeDropdown.value rather than the argument: 0 shows the single-vector
    /// group, 1 the vector-scalar group, 2 the two-vector group; other values leave the groups as
    /// they are.
    /// </summary>
    public void ChangeCalculationTypeDropdown(int value)
    {
        switch (calculationTypeDropdown.value)
        {
            case 0:
                singleVectGroup.gameObject.SetActive(true);
                vectScalarGroup.gameObject.SetActive(false);
                vect2VectGroup.gameObject.SetActive(false);
                break;
            case 1:
                singleVectGroup.gameObject.SetActive(false);
                vectScalarGroup.gameObject.SetActive(true);
                vect2VectGroup.gameObject.SetActive(false);
                break;
            case 2:
                singleVectGroup.gameObject.SetActive(false);
                vectScalarGroup.gameObject.SetActive(false);
                vect2VectGroup.gameObject.SetActive(true);
                break;
        }
    }

    /// <summary>
    /// selectorOffset is passed to each item's Open along with its vector, marking which operand
    /// slot the list is filling.
    /// </summary>
    public void OpenVectorSelector(int selectorOffset)
    {
        var vectList = ProgramManager.Instance.VectorList;

        vectorSelectorGroup.gameObject.SetActive(true);
        // Each row takes 102 units of height so every vector can be scrolled to: 5 vectors give a
        // height of 510.
        vectSelectorView.content.sizeDelta = new Vector2(vectSelectorView.content.sizeDelta.x, 102f * vectList.Count);

        for (int i = 0; i < vectList.Count; i++)
        {
            // Items are added on every call and accumulate in vectorListItem until
            // CloseVectorSelector removes them.
            var item = Instantiate(vectorSelectorItemPrefab).GetComponent<VectorSelectorItem>();
            vectorListItem.Add(item);

            item.transform.SetParent(vectSelectorView.content);
            item.Open(vectList[i], selectorOffset);
        }
    }

    public void CloseVectorSelector()
    {
        foreach (var item in vectorListItem)
        {
            Destroy(item.gameObject);
        }

        vectorListItem.Clear();

        vectorSelectorGroup.gameObject.SetActive(false);
    }

    /// <summary>
    /// Offsets other than 0 and 1 change nothing.
    /// </summary>
    public void SelectOperandVector(int selectOffset, VisualVector selectVector)
    {
        switch (selectOffset)
        {
            case 0:
                firstSelectedVectorName.text = selectVector.VectorName;
                firstSelectedVectorColor.color = selectVector.VectorColor;
                firstSelectedVector = selectVector;
                break;
            case 1:
                secondSelectedVectorName.text = selectVector.VectorName;
                secondSelectedVectorColor.color = selectVector.VectorColor;
                secondSelectedVector = selectVector;
                break;
        }
    }

    public void Normalize()
    {
        if (firstSelectedVector == null)
        {
            OpenPopupText("Error\nVector not selected!");
            return;
        }
        // Unity's normalized returns a zero vector for one too short to normalize, so a zero
        // operand yields a zero result rather than an error; operand A gives the name
        // "A.Normalized".
        var newVector = VisualVector.CreateNewVector(string.Format("{0}.Normalized", firstSelectedVector.VectorName),
            firstSelectedVector.VectorValue.normalized,
            new Color(Random.Range(0f, 1f), Random.Range(0f, 1f), Random.Range(0f, 1f)));
        ProgramManager.Instance.OpenVectorInfoPopup(newVector);
    }
    public void MultiplyScalar()
    {
        if (firstSelectedVector == null)
        {
            OpenPopupText("Error\nVector not selected!");
            return;
        }

        // float.TryParse uses the current culture; an empty field is read as 0.
        float scalar = 0f;
        // A failed parse returns here; an empty field skips parsing and keeps 0, giving a zero
        // vector. For operand A and input "2.5" the result is named "A*2.5" with each component
        // multiplied by 2.5.
        if (ScalarInputField.text != string.Empty && !float.TryParse(ScalarInputField.text, out scalar))
        {
            OpenPopupText("Error\nScalar is not a number!");
            return;
        }
        var newVector = VisualVector.CreateNewVector(string.Format("{0}*{1}", firstSelectedVector.VectorName, scalar.ToString()),
            firstSelectedVector.VectorValue * scalar,
            new Color(Random.Range(0f, 1f), Random.Range(0f, 1f), Random.Range(0f, 1f)));
        ProgramManager.Instance.OpenVectorInfoPopup(newVector);
    }
    public void DivideScalar()
    {
        if (firstSelectedVector == null)
        {
            OpenPopupText("Error\nVector not selected!");
            return;
        }

        float scalar = 0f;
        if (ScalarInputField.text != string.Empty && !float.TryParse(ScalarInputField.text, out scalar))
        {
            OpenPopupText("Error\nScalar is not a number!");
            return;
        }
        // An empty field reaches this point as 0 and is reported as division by zero; only an
        // exact 0 is refused.
        if (scalar == 0)
        {
            OpenPopupText("Error\nTried divide 0.");
            return;
        }

        var newVector = VisualVector.CreateNewVector(string.Format("{0}/{1}", firstSelectedVector.VectorName, scalar.ToString()),
            firstSelectedVector.VectorValue / scalar,
            new Color(Random.Range(0f, 1f), Random.Range(0f, 1f), Random.Range(0f, 1f)));
        ProgramManager.Instance.OpenVectorInfoPopup(newVector);
    }
    public void AddVector()
    {
        if (firstSelectedVector == null || secondSelectedVector == null)
        {
            OpenPopupText("Error\nVector not selected!");
            return;
        }
        // The name joins the operand names, so A and B give "A+B".
        var newVector = VisualVector.CreateNewVector(string.Format("{0}+{1}", firstSelectedVector.VectorName, secondSelectedVector.VectorName),
            firstSelectedVector.VectorValue + secondSelectedVector.VectorValue,
            new Color(Random.Range(0f, 1f), Random.Range(0f, 1f), Random.Range(0f, 1f)));
        ProgramManager.Instance.OpenVectorInfoPopup(newVector);
    }
    public void SubVector()
    {
        if (firstSelectedVector == null || secondSelectedVector == null)
        {
            OpenPopupText("Error\nVector not selected!");
            return;
        }
        // The order follows the slots: the first vector minus the second.
        var newVector = VisualVector.CreateNewVector(string.Format("{0}-{1}", firstSelectedVector.VectorName, secondSelectedVector.VectorName),
            firstSelectedVector.VectorValue - secondSelectedVector.VectorValue,
            new Color(Random.Range(0f, 1f), Random.Range(0f, 1f), Random.Range(0f, 1f)));
        ProgramManager.Instance.OpenVectorInfoPopup(newVector);
    }
    public void DotProductVector()
    {
        if (firstSelectedVector == null || secondSelectedVector == null)
        {
            OpenPopupText("Error\nVector not selected!");
            return;
        }
        // The result is a scalar, so no new vector is made and only text is shown.
        var dotValue = Vector3.Dot(firstSelectedVector.VectorValue, secondSelectedVector.VectorValue);

        OpenPopupText(string.Format("Result\nV1:V2 Dot Product\nValue : {0}", dotValue));
    }
    public void CrossProductVector()
    {
        if (firstSelectedVector == null || secondSelectedVector == null)
        {
            OpenPopupText("Error\nVector not selected!");
            return;
        }
        // The order matters, since A×B is the negation of B×A; parallel vectors give a zero
        // vector.
        var newVector = VisualVector.CreateNewVector(string.Format("{0}X{1}", firstSelectedVector.VectorName, secondSelectedVector.VectorName),
            Vector3.Cross(firstSelectedVector.VectorValue, secondSelectedVector.VectorValue),
            new Color(Random.Range(0f, 1f), Random.Range(0f, 1f), Random.Range(0f, 1f)));
        ProgramManager.Instance.OpenVectorInfoPopup(newVector);
    }
    public void AngleVector()
    {
        if (firstSelectedVector == null || secondSelectedVector == null)
        {
            OpenPopupText("Error\nVector not selected!");
            return;
        }

        // Vector3.Angle returns an unsigned angle from 0 to 180 degrees; 90 degrees shows as about
        // 1.5708 radians.
        float resultDegree = Vector3.Angle(firstSelectedVector.VectorValue, secondSelectedVector.VectorValue);
        float resultRadian = resultDegree * Mathf.Deg2Rad;

        OpenPopupText(string.Format("Result\nAngle between V1:V2\nDegree : {0}\nRadian : {1}", resultDegree, resultRadian));
    }

    /// <summary>
    /// Errors and results share this group; it stays visible until ClosePopupText or Close hides
    /// it.
    /// </summary>
    public void OpenPopupText(string contents)
    {
        popupTextGroup.SetActive(true);
        popupTextContents.text = contents;
    }

    public void ClosePopupText()
    {
        popupTextGroup.SetActive(false);
    }
}
