/*
 * Builds the scene's object tree in code and fills the scripts' private serialized fields by
 * reflection through Set, which takes name and value pairs. Prefabs sit under an inactive Assets
 * root, and each window is an inactive root named after its script. Editors and groups inside the
 * windows are hidden children, so they show only once activated. ProgramManager is made last and
 * is handed the windows, camera, icons and vector prefab. Every window and prefab script starts
 * inactive, so Load's Awake pass reaches ProgramManager but none of them.
 */
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

/// <summary>
/// The scene, built in code as Unity would load it from its scene file: every object that the
/// scripts' fields name, with windows and popups hidden.
/// </summary>
public static class Scene
{
    public static void Build(string url)
    {
        PlayerLoop.Unload();
        // The player settings' version.
        Application.version = "1.0";

        // Prefabs are assets: kept under an inactive object, they are never drawn, hit or updated.
        var assets = Add<Transform>(null, "Assets");
        assets.gameObject.SetActive(false);

        // The Body collider spans local z from 0 to 1 (centre 0.5, size 1) and is 0.2 across;
        // MiddlePos at 0.5 and HeadPos at 1 mark its middle and end.
        var vector = Add<VisualVector>(assets, "VisualVector");
        var body = Add<Renderer>(vector, "Body");
        var bodyCollider = body.gameObject.AddComponent<BoxCollider>();
        bodyCollider.center = new Vector3(0f, 0f, 0.5f);
        bodyCollider.size = new Vector3(0.2f, 0.2f, 1f);
        // refVector leads from a hit collider back to its vector; Instantiate remaps references
        // inside the copied tree, so a clone's body points at the clone.
        body.gameObject.AddComponent<VectorBody>().refVector = vector;
        var middlePos = Add<Transform>(body, "MiddlePos", new Vector3(0f, 0f, 0.5f));
        var headPos = Add<Transform>(body, "HeadPos", new Vector3(0f, 0f, 1f));
        var head = Add<Renderer>(vector, "Head");
        Set(vector, "vectBody", body.gameObject, "vectHead", head.gameObject, "vectMiddlePos", middlePos.gameObject,
            "vectHeadPos", headPos.gameObject, "renderers", new[] { body, head });

        var camHandler = Add<Transform>(null, "CamHandler");
        // The camera sits 30 units behind its holder with no rotation, so it looks along +z at the
        // holder's centre, and turning CamHandler swings it round that point.
        var mainCamera = Add<Camera>(camHandler, "Main Camera", new Vector3(0f, 0f, -30f));
        // Used only once orthographic is switched on; the camera starts in perspective, which the
        // Perspective sprite on the projection icon matches.
        mainCamera.orthographicSize = 16f;
        // Sprites are only named objects; Show prints them by name, e.g. "touch mode
        // CameraControl".
        Sprite camControl = new Sprite { name = "CameraControl" }, vectSelect = new Sprite { name = "VectorSelect" };
        Sprite ortho = new Sprite { name = "Orthographic" }, perspec = new Sprite { name = "Perspective" };
        var touchModeIcon = Add<Image>(null, "TouchModeButton");
        touchModeIcon.sprite = camControl;
        var projectionModeIcon = Add<Image>(null, "ProjectionModeButton");
        projectionModeIcon.sprite = perspec;

        // The input fields are children of the inactive window, so Show lists them only while the
        // window is active.
        var addVectorWindow = Window<AddVectorWindow>();
        Set(addVectorWindow, "vectNameInputField", Add<InputField>(addVectorWindow, "Name"), "xValueInputField", Add<InputField>(addVectorWindow, "X"),
            "yValueInputField", Add<InputField>(addVectorWindow, "Y"), "zValueInputField", Add<InputField>(addVectorWindow, "Z"));

        var vectorListWindow = Window<VectorListWindow>();
        Set(vectorListWindow, "vectorItemPrefab", Row<VectorListItem>(assets), "scrollRect", Scroll(vectorListWindow));

        var info = Window<VectorInfoPopup>();
        // The editors start hidden inside the popup, so their fields show only when both the popup
        // and that editor are active.
        var nameEditor = Hidden(info, "NameEditor");
        var valueEditor = Hidden(info, "ValueEditor");
        var colorEditor = Hidden(info, "ColorEditor");
        var sliders = new[] { "R", "G", "B" }.Select(n => Add<Slider>(colorEditor, n)).ToArray();
        // Each listener drops the slider's value and calls the same popup method, so moving R, G
        // or B runs one handler.
        foreach (var slider in sliders) slider.onValueChanged.AddListener(v => info.OnChangeColorSliderValue());
        Set(info, "vectorName", Add<Text>(info, "Name"), "xPosField", Add<Text>(info, "X"), "yPosField", Add<Text>(info, "Y"),
            "zPosField", Add<Text>(info, "Z"), "vectorLength", Add<Text>(info, "Length"), "vectorColorImg", Add<Image>(info, "Color"),
            "vectorNameEditWindowObj", nameEditor, "vectNameEditInputField", Add<InputField>(nameEditor, "Name"),
            "vectorValueEditWindowObj", valueEditor, "xValueEditInputField", Add<InputField>(valueEditor, "X"),
            "yValueEditInputField", Add<InputField>(valueEditor, "Y"), "zValueEditInputField", Add<InputField>(valueEditor, "Z"),
            "vectorColorEditWindowObj", colorEditor, "rSlider", sliders[0], "gSlider", sliders[1], "bSlider", sliders[2],
            "sampleColorImg", Add<Image>(colorEditor, "Sample"));

        var calculator = Window<VectorCalculator>();
        var calculationType = Add<Dropdown>(calculator, "CalculationType");
        calculationType.onValueChanged.AddListener(calculator.ChangeCalculationTypeDropdown);
        var scalarGroup = Hidden(calculator, "VectorScalarCalculation");
        var vect2VectGroup = Hidden(calculator, "Vector2VectorCalculation");
        var selectorGroup = Hidden(calculator, "VectorSelector");
        var popupTextGroup = Hidden(calculator, "PopupText");
        Set(calculator, "calculationTypeDropdown", calculationType,
            "firstSelectedVectorName", Add<Text>(calculator, "FirstName"), "firstSelectedVectorColor", Add<Image>(calculator, "FirstColor"),
            "secondSelectedVectorName", Add<Text>(vect2VectGroup, "SecondName"), "secondSelectedVectorColor", Add<Image>(vect2VectGroup, "SecondColor"),
            "ScalarInputField", Add<InputField>(scalarGroup, "Scalar"), "vectorSelectorGroup", selectorGroup,
            "vectSelectorView", Scroll(selectorGroup), "vectorSelectorItemPrefab", Row<VectorSelectorItem>(assets),
            "singleVectGroup", Add<Transform>(calculator, "SingleVectorCalculation").gameObject,
            "vectScalarGroup", scalarGroup, "vect2VectGroup", vect2VectGroup,
            "popupTextGroup", popupTextGroup, "popupTextContents", Add<Text>(popupTextGroup, "Contents"));

        var subPopup = Window<SubPopup>();
        var button1 = Add<Button>(subPopup, "Button1");
        var button2 = Add<Button>(subPopup, "Button2");
        Set(subPopup, "titleText", Add<Text>(subPopup, "Title"), "contentsText", Add<Text>(subPopup, "Contents"),
            "button1Text", Add<Text>(button1, "Text"), "button1", button1, "button2Text", Add<Text>(button2, "Text"), "button2", button2);

        var option = Window<CalculatorOption>();
        var coordinateSystem = Add<Dropdown>(option, "CoordinateSystem");
        coordinateSystem.onValueChanged.AddListener(option.ChangeCoordinateSystem);
        Set(option, "coordinateSystemDropdown", coordinateSystem);

        // Made last, so its script comes last in Scripts() order; url is Load's argument and may
        // be null.
        Set(Add<ProgramManager>(null, "ProgramManager"), "url", url, "updatePopup", Hidden(null, "UpdatePopup"),
            "mainCamera", mainCamera, "camHandler", camHandler.gameObject,
            "touchModeBtnIconImg", touchModeIcon, "camControlModeSprite", camControl, "vectSelectModeSprite", vectSelect,
            "projectionModeBtnIconImg", projectionModeIcon, "orthoModeSprite", ortho, "perspecModeSprite", perspec,
            "zAxisArrow", Add<Transform>(null, "ZAxisArrow").gameObject, "addVectorWindow", addVectorWindow,
            "vectorListWindow", vectorListWindow, "vectorInfoPopup", info, "vectorCalculator", calculator,
            "visualVectorPrefab", vector.gameObject, "subPopup", subPopup, "option", option);
    }

    /// <summary>
    /// Every GameObject already has a Transform, so Add&lt;Transform&gt; returns that one. Any
    /// other type is added, and a RectTransform replaces the plain Transform. The position is set
    /// while the object is still a root, and SetParent keeps the world pose, so the position stays
    /// the world position.
    /// </summary>
    static T Add<T>(Object parent, string name, Vector3 position = default) where T : Component, new()
    {
        var obj = new GameObject(name);
        var component = obj.GetComponent<T>() ?? obj.AddComponent<T>();
        obj.transform.position = position;
        // parent may be a GameObject, a component or null; null, or any other kind of Object,
        // leaves the new object a root.
        obj.transform.SetParent(parent is GameObject g ? g.transform : (parent as Component)?.transform);
        return component;
    }

    static GameObject Hidden(Object parent, string name)
    {
        var obj = Add<Transform>(parent, name).gameObject;
        obj.SetActive(false);
        return obj;
    }

    static T Window<T>() where T : Component, new()
    {
        var window = Add<T>(null, typeof(T).Name);
        window.gameObject.SetActive(false);
        return window;
    }

    static ScrollRect Scroll(Object parent)
    {
        var scroll = Add<ScrollRect>(parent, "ScrollView");
        scroll.content = Add<RectTransform>(scroll, "Content");
        return scroll;
    }

    /// <summary>
    /// Both row kinds get the same two fields, and the row's GameObject is returned to serve as the
    /// prefab.
    /// </summary>
    static GameObject Row<T>(Component assets) where T : Component, new()
    {
        var row = Add<T>(assets, typeof(T).Name);
        Set(row, "vectorName", Add<Text>(row, "Name"), "vectorColor", Add<Image>(row, "Color"));
        return row.gameObject;
    }

    /// <summary>
    /// Sets serialized fields by name, as Unity does from the scene file.
    /// </summary>
    static void Set(object target, params object[] fields)
    {
        // fields alternates name and value. An odd count throws at fields[i + 1], and an unknown
        // name gives a null FieldInfo and a NullReferenceException. A value of the wrong type
        // makes SetValue throw.
        for (int i = 0; i < fields.Length; i += 2)
        {
            target.GetType().GetField((string)fields[i], BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(target, fields[i + 1]);
        }
    }
}
