/*
 * Each test drives the app as a user would, through command strings passed one by one to Host.Run,
 * and then checks the scene the scripts leave behind: vectors, windows, camera angles, saved
 * settings and console output. The helpers build common sequences, such as adding a vector through
 * its window or running a calculator operation with both operands picked. They read UI fields by
 * name through Host.Get. Tests that reload part-way change a preference first and then call
 * Host.Load, so the new scene starts from that value.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Each job as a user runs it from the start. The scripts share static state, so the tests stay in
/// this one class and run one at a time, each on a newly loaded scene.
/// </summary>
public class JobTests
{
    /// <summary>
    /// DeleteAll runs before Load, so a coordinate system saved by an earlier test cannot carry
    /// over. Load(null) gives no store page, and the first test checks that the update popup then
    /// stays hidden.
    /// </summary>
    public JobTests()
    {
        PlayerPrefs.DeleteAll();
        Host.Load(null);
    }

    static ProgramManager Manager => ProgramManager.Instance;
    static VisualVector LastVector => Manager.VectorList.Last();
    static VectorInfoPopup Info => Host.Get<VectorInfoPopup>(Manager, "vectorInfoPopup");
    static VectorCalculator Calculator => Manager.Calculator;
    static SubPopup Question => Manager.subPopup;
    static Vector3 CameraAngles => Host.Get<GameObject>(Manager, "camHandler").transform.rotation.eulerAngles;
    static VectorListItem[] Rows => UnityEngine.Object.FindObjectsOfType<VectorListItem>();

    static void Do(params string[] lines)
    {
        foreach (var line in lines) Host.Run(line);
    }

    static void AddVector(string name, string x, string y, string z)
    {
        // Fills every field of the add window as typed text and confirms, so each value goes
        // through the window's own parsing.
        Do("ProgramManager.OpenAddVectorWindow", "AddVectorWindow.vectNameInputField = " + name, "AddVectorWindow.xValueInputField = " + x,
            "AddVectorWindow.yValueInputField = " + y, "AddVectorWindow.zValueInputField = " + z, "AddVectorWindow.Confirm");
    }

    static string Shown(object script, string field) => Host.Get<Text>(script, field).text;

    static bool Open(Component window) => window.gameObject.activeInHierarchy;

    /// <summary>
    /// Compares by the length of the difference, so a 0.001 tolerance absorbs float rounding in
    /// values such as 0.6 = 3/5.
    /// </summary>
    static void Near(Vector3 expected, Vector3 actual) => Assert.True((expected - actual).magnitude < 1E-3f, $"expected {expected}, got {actual}");

    static void LoadWithStorePage(string version)
    {
        var page = Path.GetTempFileName();
        File.WriteAllText(page, "<div class=\"BgcNfc\">Current Version</div><span class=\"htlgb\"><div><span class=\"htlgb\">" + version
            + "</span></div></span></div><div class=\"hAyfc\"><div class=\"BgcNfc\">Requires Android</div>");
        Host.Load(new Uri(page).AbsoluteUri);
    }

    [Fact]
    public void StartUpRestoresTheSavedCoordinateSystem()
    {
        Assert.Equal(ECoordinateSystem.Left, Manager.CoordinateSystem);
        // With nothing saved, the system is Left and the camera sits at pitch 45 and yaw 225.
        Near(new Vector3(45f, 225f, 0f), CameraAngles);
        Assert.False(Host.Get<GameObject>(Manager, "updatePopup").activeInHierarchy);

        Host.Load(null);
        Assert.Equal(ECoordinateSystem.Left, Manager.CoordinateSystem);
        // Written between two loads, so only the next Load can pick it up: 1 gives Right, the
        // dropdown shows 1, the z arrow moves to (0,0,1) and the yaw becomes 315.
        PlayerPrefs.SetInt("CoordinateSystem", 1);
        Host.Load(null);

        Assert.Equal(ECoordinateSystem.Right, Manager.CoordinateSystem);
        Assert.Equal(1, Host.Get<Dropdown>(Manager.option, "coordinateSystemDropdown").value);
        Near(new Vector3(0f, 0f, 1f), Host.Get<GameObject>(Manager, "zAxisArrow").transform.position);
        Near(new Vector3(45f, 315f, 0f), CameraAngles);
    }

    [Fact]
    public void UpdatePopupShowsOnlyWhenTheStoreVersionDiffers()
    {
        // A store version equal to Application.version keeps the popup hidden, while "2.0" differs
        // from it and shows the popup.
        LoadWithStorePage(Application.version);
        var popup = Host.Get<GameObject>(Manager, "updatePopup");
        Assert.False(popup.activeInHierarchy);

        LoadWithStorePage("2.0");
        popup = Host.Get<GameObject>(Manager, "updatePopup");
        Assert.True(popup.activeInHierarchy);
        var output = new StringWriter();
        Console.SetOut(output);
        Do("ProgramManager.UpdateNow", "ProgramManager.UpdateLater");
        Assert.Contains("market://details?id=", output.ToString());
        Assert.False(popup.activeInHierarchy);
    }

    [Fact]
    public void AddVectorDrawsItsArrow()
    {
        Do("ProgramManager.OpenAddVectorWindow", "AddVectorWindow.xValueInputField = 1", "AddVectorWindow.Cancel");
        Assert.Empty(Manager.VectorList);

        AddVector("a", "3", "4", "");

        var vector = Assert.Single(Manager.VectorList);
        Assert.Equal("a", vector.VectorName);
        Near(new Vector3(3f, 4f, 0f), vector.VectorValue);
        // (3,4,0) has length 5, so the arrow points along (0.6,0.8,0), its body is scaled to 5 on
        // z and its head sits at the tip, (3,4,0).
        Near(new Vector3(0.6f, 0.8f, 0f), vector.transform.forward);
        Assert.Equal(5f, Host.Get<GameObject>(vector, "vectBody").transform.localScale.z, 4);
        Near(new Vector3(3f, 4f, 0f), Host.Get<GameObject>(vector, "vectHead").transform.position);
        Assert.Equal(EProgramState.Normal, Manager.ProgramState);
    }

    [Fact]
    public void VectorListRemovesOnlyWhenConfirmed()
    {
        AddVector("a", "1", "0", "0");
        AddVector("b", "0", "1", "0");
        Do("ProgramManager.OpenVectorListWindow");
        Assert.Equal(new[] { "a", "b" }, Rows.Select(row => Shown(row, "vectorName")));
        Assert.Equal(Manager.VectorList[1].VectorColor, Host.Get<Image>(Rows[1], "vectorColor").color);

        // button1 declines and both rows stay; button2 confirms, removing a, deactivating its
        // arrow and leaving one row.
        Do("VectorListItem[0].RemoveVector", "SubPopup.button1");
        Assert.Equal(2, Rows.Length);
        var removed = Manager.VectorList[0];
        Do("VectorListItem[0].RemoveVector", "SubPopup.button2");
        Assert.Equal("b", Assert.Single(Manager.VectorList).VectorName);
        Assert.False(removed.gameObject.activeInHierarchy);
        Assert.Single(Rows);

        Do("VectorListWindow.OpenClearVectorPopup", "SubPopup.button2");
        Assert.Empty(Manager.VectorList);
        Assert.Empty(Rows);
        Do("ProgramManager.CloseVectorListWindow true");
        Assert.False(Open(Manager.VectorListWindow));
        Assert.Equal(EProgramState.Normal, Manager.ProgramState);
    }

    [Fact]
    public void VectorInfoEditsNameValueAndColour()
    {
        AddVector("a", "3", "4", "0");
        Do("ProgramManager.OpenVectorListWindow", "VectorListItem.OpenVectorInfo");
        Assert.True(Open(Info));
        Assert.Equal("5", Shown(Info, "vectorLength"));

        Do("VectorInfoPopup.OpenVectorNameEditor", "VectorInfoPopup.vectNameEditInputField = c", "VectorInfoPopup.EditVectorName");
        Assert.Equal("c", LastVector.VectorName);
        Do("VectorInfoPopup.OpenVectorValueEditor", "VectorInfoPopup.xValueEditInputField = 0", "VectorInfoPopup.yValueEditInputField = 0",
            "VectorInfoPopup.zValueEditInputField = 2", "VectorInfoPopup.EditVectorValue");
        Near(new Vector3(0f, 0f, 1f), LastVector.transform.forward);
        Assert.Equal("2", Shown(Info, "vectorLength"));
        // Text that is not a number leaves the value at (0,0,2), shows 0 again in the y field and
        // keeps the edit window open.
        Do("VectorInfoPopup.OpenVectorValueEditor", "VectorInfoPopup.xValueEditInputField = 1", "VectorInfoPopup.yValueEditInputField = abc",
            "VectorInfoPopup.EditVectorValue");
        Near(new Vector3(0f, 0f, 2f), LastVector.VectorValue);
        Assert.Equal("0", Shown(Info, "yPosField"));
        Assert.True(Host.Get<GameObject>(Info, "vectorValueEditWindowObj").activeInHierarchy);

        var before = LastVector.VectorColor;
        // The sliders only tint the sample image; the vector keeps its old colour until
        // EditVectorColor, which also sets its first renderer's material.
        Do("VectorInfoPopup.OpenVectorColorEditor", "VectorInfoPopup.rSlider = 1", "VectorInfoPopup.gSlider = 0", "VectorInfoPopup.bSlider = 0.5");
        Assert.Equal(new Color(1f, 0f, 0.5f), Host.Get<Image>(Info, "sampleColorImg").color);
        Assert.Equal(before, LastVector.VectorColor);
        Do("VectorInfoPopup.EditVectorColor");
        Assert.Equal(new Color(1f, 0f, 0.5f), Host.Get<Renderer[]>(LastVector, "renderers")[0].material.color);

        Do("VectorInfoPopup.RemoveVector", "SubPopup.button2");
        Assert.Empty(Manager.VectorList);
        Assert.False(Open(Info));
    }

    [Fact]
    public void CalculatorFillsOperandsFromTheSelector()
    {
        AddVector("a", "1", "2", "0");
        AddVector("b", "0", "1", "0");
        // Dropdown index 2 picks an operation on two vectors, which shows vect2VectGroup and hides
        // singleVectGroup.
        Do("ProgramManager.OpenVectorCalculator", "VectorCalculator.calculationTypeDropdown = 2");
        Assert.True(Host.Get<GameObject>(Calculator, "vect2VectGroup").activeInHierarchy);
        Assert.False(Host.Get<GameObject>(Calculator, "singleVectGroup").activeInHierarchy);

        // The selector lists one item per vector. The argument is the operand slot, so item 1 (b)
        // goes to slot 1 and item 0 (a) to slot 0, and each choice closes the selector.
        Do("VectorCalculator.OpenVectorSelector 1");
        Assert.Equal(2, UnityEngine.Object.FindObjectsOfType<VectorSelectorItem>().Length);
        Do("VectorSelectorItem[1].SelectVector", "VectorCalculator.OpenVectorSelector 0", "VectorSelectorItem[0].SelectVector");
        Assert.Equal("b", Shown(Calculator, "secondSelectedVectorName"));
        Assert.Empty(UnityEngine.Object.FindObjectsOfType<VectorSelectorItem>());

        // a+b = (1,2,0)+(0,1,0) = (1,3,0); the result is appended to the list and its info popup
        // opens.
        Do("VectorCalculator.AddVector");
        Assert.Equal("a+b", LastVector.VectorName);
        Near(new Vector3(1f, 3f, 0f), LastVector.VectorValue);
        Assert.True(Open(Info));
    }

    /// <summary>
    /// Picks a as operand 0 and b as operand 1 each time. Results are appended after them, so
    /// selector items 0 and 1 are still a and b on every later call.
    /// </summary>
    static void Calculate(string operation, string scalar)
    {
        Do("ProgramManager.OpenVectorCalculator", "VectorCalculator.OpenVectorSelector 0", "VectorSelectorItem[0].SelectVector",
            "VectorCalculator.OpenVectorSelector 1", "VectorSelectorItem[1].SelectVector", "VectorCalculator.ScalarInputField = " + scalar,
            "VectorCalculator." + operation);
    }

    [Fact]
    public void CalculatorResultsAndErrors()
    {
        AddVector("a", "3", "4", "0");
        AddVector("b", "0", "2", "0");
        // The errors come in order: no operand picked, then SubVector with only the first picked,
        // then dividing with no scalar typed. Multiplying by that missing scalar still succeeds
        // and is named a*0.
        Do("ProgramManager.OpenVectorCalculator", "VectorCalculator.Normalize");
        Assert.Equal("Error\nVector not selected!", Shown(Calculator, "popupTextContents"));
        Do("VectorCalculator.ClosePopupText", "VectorCalculator.OpenVectorSelector 0", "VectorSelectorItem[0].SelectVector", "VectorCalculator.SubVector");
        Assert.Equal("Error\nVector not selected!", Shown(Calculator, "popupTextContents"));
        Do("VectorCalculator.DivideScalar");
        Assert.Equal("Error\nTried divide 0.", Shown(Calculator, "popupTextContents"));
        Do("VectorCalculator.MultiplyScalar");
        Assert.Equal("a*0", LastVector.VectorName);

        // With a = (3,4,0) and b = (0,2,0): a/5 = (0.6,0.8,0), a-b = (3,2,0) and a×b = (4·0-0·2,
        // 0·0-3·0, 3·2-4·0) = (0,0,6).
        foreach (var (operation, name, value) in new[] {
            ("Normalize", "a.Normalized", new Vector3(0.6f, 0.8f, 0f)), ("MultiplyScalar", "a*2", new Vector3(6f, 8f, 0f)),
            ("DivideScalar", "a/2", new Vector3(1.5f, 2f, 0f)), ("SubVector", "a-b", new Vector3(3f, 2f, 0f)),
            ("CrossProductVector", "aXb", new Vector3(0f, 0f, 6f)) })
        {
            Calculate(operation, "2");
            Assert.Equal(name, LastVector.VectorName);
            Near(value, LastVector.VectorValue);
        }
        // The dot product is 0+8+0 = 8. The angle has cosine 8/(5·2) = 0.8, about 36.87 degrees,
        // so only the leading digits are compared.
        Calculate("DotProductVector", "2");
        Assert.Equal("Result\nV1:V2 Dot Product\nValue : 8", Shown(Calculator, "popupTextContents"));
        Calculate("AngleVector", "2");
        Assert.StartsWith("Result\nAngle between V1:V2\nDegree : 36.86", Shown(Calculator, "popupTextContents"));
    }

    [Fact]
    public void RightHandedOptionMirrorsZAndIsSaved()
    {
        AddVector("a", "1", "2", "3");
        // Choosing Right saves 1 at once and redraws (1,2,3) with z negated. The z arrow and the
        // camera yaw match a start-up with Right.
        Do("ProgramManager.OpenOption", "CalculatorOption.coordinateSystemDropdown = 1");

        Assert.Equal(1, PlayerPrefs.GetInt("CoordinateSystem"));
        Near(new Vector3(1f, 2f, -3f) / new Vector3(1f, 2f, -3f).magnitude, LastVector.transform.forward);
        Near(new Vector3(0f, 0f, 1f), Host.Get<GameObject>(Manager, "zAxisArrow").transform.position);
        Near(new Vector3(45f, 315f, 0f), CameraAngles);
        Do("CalculatorOption.Close");
        Assert.False(Open(Manager.option));
        Assert.Equal(EProgramState.Normal, Manager.ProgramState);
    }

    [Fact]
    public void TouchModeSwitchesWithItsIcon()
    {
        // Each call toggles between the two modes and sets the button icon to the sprite named
        // after the new mode.
        Do("ProgramManager.ChangeTouchMode");
        Assert.Equal(ETouchMode.VectorSelect, Manager.TouchMode);
        Assert.Equal("VectorSelect", Host.Get<Image>(Manager, "touchModeBtnIconImg").sprite.name);
        Do("ProgramManager.ChangeTouchMode");
        Assert.Equal(ETouchMode.CameraControl, Manager.TouchMode);
        Assert.Equal("CameraControl", Host.Get<Image>(Manager, "touchModeBtnIconImg").sprite.name);
    }

    [Fact]
    public void ProjectionSwitchesWithItsIcon()
    {
        Do("ProgramManager.ChangeProjectionMode");
        Assert.True(Camera.main.orthographic);
        Assert.Equal("Orthographic", Host.Get<Image>(Manager, "projectionModeBtnIconImg").sprite.name);
        Do("ProgramManager.ChangeProjectionMode");
        Assert.False(Camera.main.orthographic);
        Assert.Equal("Perspective", Host.Get<Image>(Manager, "projectionModeBtnIconImg").sprite.name);
    }

    [Fact]
    public void DragTurnsTheCameraADegreeAPixel()
    {
        // Positions are pixels from the bottom left. Moving 30 right and 20 down adds 30 to the
        // yaw and 20 to the pitch, from (45,225) to (65,255).
        Do("touch Began 500 900", "touch Moved 530 880");
        Near(new Vector3(65f, 255f, 0f), CameraAngles);
        Do("ProgramManager.ResetCamPos");
        Near(new Vector3(45f, 225f, 0f), CameraAngles);
    }

    [Fact]
    public void PinchZoomStepsEachFrameAndStopsAtItsLimits()
    {
        // The fingers go from 400 to 200 pixels apart. The field of view reads 62 on the next
        // still frame and reaches its limit of 100 within fifty more still frames.
        Do("touch Began 300 900 Began 700 900", "touch Moved 400 900 Moved 600 900", "touch Stationary 400 900 Stationary 600 900");
        Assert.Equal(62f, Camera.main.fieldOfView);
        for (int i = 0; i < 50; i++) Do("touch Stationary 400 900 Stationary 600 900");
        Assert.Equal(100f, Camera.main.fieldOfView);

        // In orthographic mode the fingers start 200 pixels apart and each frame reports them 400
        // apart. After 70 frames the size must lie between 3.79 and 4.
        Do("ProgramManager.ChangeProjectionMode", "touch Began 400 900 Began 600 900");
        for (int i = 0; i < 70; i++) Do("touch Moved 300 900 Moved 700 900");
        Assert.InRange(Camera.main.orthographicSize, 3.79f, 4f);
    }

    [Fact]
    public void TapOnAnArrowOpensItsInfo()
    {
        AddVector("a", "3", "4", "0");
        // In VectorSelect mode a tap in the corner hits nothing. A tap at the centre of the 1080
        // by 1920 screen, (540,960), hits a's arrow and opens its info.
        Do("ProgramManager.ChangeTouchMode", "touch Began 0 0");
        Assert.False(Open(Info));
        Do("touch Began 540 960");
        Assert.True(Open(Info));
        Assert.Equal("a", Shown(Info, "vectorName"));
    }

    [Fact]
    public void BackKeyClosesWindowsOrAsksToQuit()
    {
        var quit = false;
        Application.quitting += () => quit = true;
        // The first Escape only closes the open calculator. With nothing open, Escape asks to
        // quit: button1 cancels, and button2 raises Application.quitting.
        Do("ProgramManager.OpenVectorCalculator", "key Escape");
        Assert.False(Open(Calculator));
        Assert.False(Open(Question));

        Do("key Escape");
        Assert.Equal("Are you sure you want to quit?", Shown(Question, "contentsText"));
        Do("SubPopup.button1");
        Assert.False(Open(Question));
        Assert.False(quit);
        Do("key Escape", "SubPopup.button2");
        Assert.True(quit);
    }

    [Fact]
    public void QuitButtonEndsTheProgram()
    {
        var quit = false;
        Application.quitting += () => quit = true;
        Do("ProgramManager.Quit");
        Assert.True(quit);
    }
}
