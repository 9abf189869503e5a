/*
 * Coordinates the app's single scene. Awake stores the instance in a static field, restores the
 * saved coordinate system and starts a coroutine that compares the version text on the page at url
 * with Application.version. Each Open method closes any other active window before showing its
 * own, and most of them set ProgramState to OpenPopup. Update reads that state on Escape, and
 * ControlCamera and SelectVector ignore input until something sets it back to Normal, as
 * VectorCalculator.Close does. Every frame Update sends touches to ControlCamera or to
 * SelectVector according to TouchMode, and ButtonData pairs a label with a callback for the quit
 * prompt.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ProgramManager : MonoBehaviour
{
    /// <summary>
    /// Set in Awake and read by other scripts such as VectorCalculator, so it is null until this
    /// Awake has run.
    /// </summary>
    public static ProgramManager Instance;

    [Header("Program")]
    [SerializeField] private EProgramState programState;

    public EProgramState ProgramState { get => programState; set => programState = value; }

    public int vectorCount;

    public string url;
    /// <summary>
    /// Shown by CheckAppVersion when the versions differ; UpdateLater hides it.
    /// </summary>
    [SerializeField] private GameObject updatePopup;

    [Header("Camera")]
    [SerializeField] private Camera mainCamera;
    [SerializeField] private GameObject camHandler;

    private const float defaultFov = 60f;
    private const float defaultOrthoCamSize = 16f;
    /// <summary>
    /// Lower bound for both orthographicSize and fieldOfView during pinch zoom; maxCamZoomOut is
    /// the matching upper bound for both.
    /// </summary>
    private const float minCamZoomIn = 4f;
    private const float maxCamZoomOut = 100f;

    /// <summary>
    /// Pitch and yaw that ResetCamPos gives camHandler; the yaw differs by 90 degrees between the
    /// left- and right-handed systems.
    /// </summary>
    private const float defaultXRot = 45f;
    private const float defaultYRotLHC = -135f;
    private const float defaultYRotRHC = -45f;

    [Header("Touch Mode")]
    [SerializeField] private ETouchMode touchMode = ETouchMode.CameraControl;
    [SerializeField] private Image touchModeBtnIconImg;
    [SerializeField] private Sprite camControlModeSprite;
    [SerializeField] private Sprite vectSelectModeSprite;

    public ETouchMode TouchMode { get => touchMode; private set => touchMode = value; }

    [Header("Projection Mode")]
    [SerializeField] private Image projectionModeBtnIconImg;
    [SerializeField] private Sprite orthoModeSprite;
    [SerializeField] private Sprite perspecModeSprite;

    [Header("Coordinate System")]
    [SerializeField] private ECoordinateSystem coordinateSystem;
    public ECoordinateSystem CoordinateSystem { get => coordinateSystem; private set => coordinateSystem = value; }

    [SerializeField] private GameObject zAxisArrow;

    /// <summary>
    /// Saves the choice to PlayerPrefs, moves the z-axis arrow, redraws every vector in VectorList
    /// and resets the camera angle, so callers need only this one call.
    /// </summary>
    public void ChangeCoordinateSystem(ECoordinateSystem cs)
    {
        coordinateSystem = cs;
        PlayerPrefs.SetInt("CoordinateSystem", (int)coordinateSystem);

        switch (coordinateSystem)
        {
            // Left puts the arrow at z = -1 unrotated; Right puts it at z = +1 and turns it 180
            // degrees about X so it points the other way.
            case ECoordinateSystem.Left:
                zAxisArrow.transform.position = new Vector3(0f, 0f, -1f);
                zAxisArrow.transform.rotation = Quaternion.Euler(0f, 0f, 0f);
                break;
            case ECoordinateSystem.Right:
                zAxisArrow.transform.position = new Vector3(0f, 0f, 1f);
                zAxisArrow.transform.rotation = Quaternion.Euler(180f, 0f, 0f);
                break;
        }

        foreach (var v in VectorList)
        {
            v.UpdateVectorVisual();
        }

        ResetCamPos();
    }

    // [Vector List]
    public List<VisualVector> VectorList = new List<VisualVector>();

    [Header("Add Vector Window")]
    [SerializeField] private AddVectorWindow addVectorWindow;

    [Header("Vector List Window")]
    [SerializeField] private VectorListWindow vectorListWindow;
    public VectorListWindow VectorListWindow { get => vectorListWindow; }

    [Header("Vector Info Popup")]
    [SerializeField] private VectorInfoPopup vectorInfoPopup;

    [Header("Vector Calculator")]
    [SerializeField] private VectorCalculator vectorCalculator;
    public VectorCalculator Calculator { get => vectorCalculator; }

    [Header("Vector Manager")]
    [SerializeField] private GameObject visualVectorPrefab;
    public GameObject VisualVectorPrefab { get => visualVectorPrefab; }

    [Header("Sub Popup")]
    public SubPopup subPopup;

    [Header("Option")]
    public CalculatorOption option;

    /// <summary>
    /// Instance must be set before other scripts use it, and the key is seeded with 0 so the GetInt
    /// calls below always read a stored value.
    /// </summary>
    private void Awake()
    {
        Instance = this;
        Input.multiTouchEnabled = true;
        // Caps rendering at 24 frames per second, which also sets how fast the per-frame zoom
        // steps in ControlCamera run.
        Application.targetFrameRate = 24;

        if (!PlayerPrefs.HasKey("CoordinateSystem"))
        {
            PlayerPrefs.SetInt("CoordinateSystem", 0);
        }

        // The stored int is cast straight to the enum, so 0 becomes whichever ECoordinateSystem
        // member has the value 0.
        ChangeCoordinateSystem((ECoordinateSystem)PlayerPrefs.GetInt("CoordinateSystem"));
        option.SetCoordinateSystemDefaultValue(PlayerPrefs.GetInt("CoordinateSystem"));

        StartCoroutine(CheckAppVersion());
    }

    /// <summary>
    /// Downloads the page, cuts out the text between the two markers and shows updatePopup when it
    /// differs from Application.version; a download error or missing markers leave the popup
    /// hidden.
    /// </summary>
    IEnumerator CheckAppVersion()
    {
        WWW www = new WWW(url);
        yield return www;
        if (www.error == null)
        {
            //구글 플레이 스토어 버전 확인
            string startMarker = "<div class=\"BgcNfc\">Current Version</div><span class=\"htlgb\"><div><span class=\"htlgb\">";
            string endMarker = "</span></div></span></div><div class=\"hAyfc\"><div class=\"BgcNfc\">Requires Android";

            int startIndex = www.text.IndexOf(startMarker);
            int endIndex = www.text.IndexOf(endMarker);
            // Example: marker start 100, marker length 80, end marker at 185 gives Substring(180,
            // 5). A page without both markers, in that order, has no version to compare.
            if (startIndex < 0 || endIndex < startIndex + startMarker.Length) yield break;
            string v = www.text.Substring(startIndex + startMarker.Length, endIndex - (startIndex + startMarker.Length));

            //앱 버전 비교, 팝업 호출
            Debug.Log(v + "/" + Application.version);
            // Plain string inequality: "1.2" and "1.2.0" count as different, so any formatting
            // difference also shows the popup.
            if (v != Application.version)
            {
                updatePopup.SetActive(true);
            }
        }
    }

    public void UpdateLater()
    {
        updatePopup.SetActive(false);
    }

    public void UpdateNow()
    {
        Application.OpenURL("market://details?id=com.ZalvoZo.VisualVectorCalculator");
    }

    /// <summary>
    /// The Contains check means a vector not in the list is neither removed nor destroyed.
    /// </summary>
    public void RemoveVector(VisualVector v)
    {
        if (VectorList.Contains(v))
        {
            VectorList.Remove(v);
            Destroy(v.gameObject);
        }
    }

    /// <summary>
    /// Returns at once if this window is already open; otherwise it closes every other open window
    /// so only one shows, then blocks touch input with OpenPopup.
    /// </summary>
    public void OpenVectorListWindow()
    {
        if (vectorListWindow.gameObject.activeInHierarchy) return;

        if (vectorInfoPopup.gameObject.activeInHierarchy) vectorInfoPopup.Close();
        if (addVectorWindow.gameObject.activeInHierarchy) addVectorWindow.Cancel();
        if (vectorCalculator.gameObject.activeInHierarchy) vectorCalculator.Close();
        if (option.gameObject.activeInHierarchy) option.Close();

        programState = EProgramState.OpenPopup;
        vectorListWindow.Open(VectorList);
    }

    public void CloseVectorListWindow(bool isCompleteClose)
    {
        vectorListWindow.Close(isCompleteClose);
    }

    public void OpenAddVectorWindow()
    {
        if (addVectorWindow.gameObject.activeInHierarchy) return;

        if (vectorListWindow.gameObject.activeInHierarchy) vectorListWindow.Close(true);
        if (vectorInfoPopup.gameObject.activeInHierarchy) vectorInfoPopup.Close();
        if (vectorCalculator.gameObject.activeInHierarchy) vectorCalculator.Close();
        if (option.gameObject.activeInHierarchy) option.Close();

        programState = EProgramState.OpenPopup;
        addVectorWindow.Open();
    }

    /// <summary>
    /// Same close-the-others pattern, but this method leaves programState as it is; calculator
    /// results are also shown through here.
    /// </summary>
    public void OpenVectorInfoPopup(VisualVector targetVector)
    {
        if (vectorInfoPopup.gameObject.activeInHierarchy) return;

        if (vectorListWindow.gameObject.activeInHierarchy) vectorListWindow.Close(true);
        if (addVectorWindow.gameObject.activeInHierarchy) addVectorWindow.Cancel();
        if (vectorCalculator.gameObject.activeInHierarchy) vectorCalculator.Close();
        if (option.gameObject.activeInHierarchy) option.Close();

        vectorInfoPopup.Open(targetVector);
    }

    public void OpenVectorCalculator()
    {
        if (vectorCalculator.gameObject.activeInHierarchy) return;

        if (vectorListWindow.gameObject.activeInHierarchy) vectorListWindow.Close(true);
        if (addVectorWindow.gameObject.activeInHierarchy) addVectorWindow.Cancel();
        if (vectorInfoPopup.gameObject.activeInHierarchy) vectorInfoPopup.Close();
        if (option.gameObject.activeInHierarchy) option.Close();

        programState = EProgramState.OpenPopup;
        vectorCalculator.Open();
    }

    public void OpenOption()
    {
        if (option.gameObject.activeInHierarchy) return;

        if (vectorListWindow.gameObject.activeInHierarchy) vectorListWindow.Close(true);
        if (addVectorWindow.gameObject.activeInHierarchy) addVectorWindow.Cancel();
        if (vectorInfoPopup.gameObject.activeInHierarchy) vectorInfoPopup.Close();
        if (vectorCalculator.gameObject.activeInHierarchy) vectorCalculator.Close();

        programState = EProgramState.OpenPopup;
        option.Open();
    }

    /// <summary>
    /// The ~ operator flips every bit, so 0 becomes -1 and -1 becomes 0; the mode and its icon
    /// change only if the two ETouchMode values form such a pair.
    /// </summary>
    public void ChangeTouchMode()
    {
        touchMode = (ETouchMode)~(int)touchMode;

        switch (touchMode)
        {
            case ETouchMode.CameraControl:
                touchModeBtnIconImg.sprite = camControlModeSprite;
                break;
            case ETouchMode.VectorSelect:
                touchModeBtnIconImg.sprite = vectSelectModeSprite;
                break;
        }
    }

    public void ChangeProjectionMode()
    {
        // Toggling keeps orthographicSize and fieldOfView as they were, so each projection returns
        // to its own last zoom.
        mainCamera.orthographic = !mainCamera.orthographic;

        projectionModeBtnIconImg.sprite = mainCamera.orthographic ? orthoModeSprite : perspecModeSprite;
    }

    /// <summary>
    /// Only the rotation is reset; camHandler's position and the zoom level stay as they are.
    /// </summary>
    public void ResetCamPos()
    {
        switch (coordinateSystem)
        {
            case ECoordinateSystem.Left:
                camHandler.transform.rotation = Quaternion.Euler(defaultXRot, defaultYRotLHC, 0f);
                break;
            case ECoordinateSystem.Right:
                camHandler.transform.rotation = Quaternion.Euler(defaultXRot, defaultYRotRHC, 0f);
                break;
        }
    }

    /// <summary>
    /// Touch handling runs on every frame, even one with Escape, but ControlCamera and SelectVector
    /// both return unless the state is Normal.
    /// </summary>
    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            // Calls Close on every window whether open or not; VectorCalculator.Close is among
            // them and sets the state back to Normal.
            if (programState == EProgramState.OpenPopup)
            {
                addVectorWindow.Cancel();
                vectorCalculator.Close();
                vectorListWindow.Close(true);
                vectorInfoPopup.Close();
                option.Close();
                subPopup.Close();
            }
            else if (programState == EProgramState.Normal)
            {
                // The quit prompt appears only in Normal; No closes it and Yes quits.
                subPopup.Open("Quit Application", "Are you sure you want to quit?", new ButtonData("No", CancelQuitApplication), new ButtonData("Yes", ConfirmQuitApplication));
            }
        }

        switch (touchMode)
        {
            case ETouchMode.CameraControl:
                ControlCamera();
                break;
            case ETouchMode.VectorSelect:
                SelectVector();
                break;
        }
    }

    private void CancelQuitApplication()
    {
        subPopup.Close();
    }
    private void ConfirmQuitApplication()
    {
        Application.Quit();
    }

    /// <summary>
    /// Drag state kept between frames: the touch start point and camHandler's Euler angles at that
    /// moment.
    /// </summary>
    Vector3 StartPos;
    Vector3 eulerRot;
    /// <summary>
    /// Pinch baseline, taken only when a finger of the pair begins.
    /// </summary>
    float prevDist = 0;

    public void ControlCamera()
    {
        if (programState != EProgramState.Normal) return;

        var touchCount = Input.touchCount;

        if (touchCount == 2)
        {
            var touch0 = Input.GetTouch(0);
            var touch1 = Input.GetTouch(1);

            // prevDist is never updated after a finger begins, so zoom keeps stepping every frame
            // while the spread differs from its starting value, at a rate set by the frame rate
            // rather than by finger speed.
            if (touch0.phase == TouchPhase.Began || touch1.phase == TouchPhase.Began)
            {
                prevDist = Vector3.Distance(touch0.position, touch1.position);
            }

            var currDist = Vector3.Distance(touch0.position, touch1.position);

            // Spreading the fingers lowers size or field of view, which magnifies the view.
            if (prevDist < currDist)
            {
                //줌 인
                if (mainCamera.orthographic)
                {
                    // The limit is checked before the step, so the value can pass it by one step:
                    // size 4.1 passes the check and becomes 3.9.
                    if (mainCamera.orthographicSize > minCamZoomIn)
                        mainCamera.orthographicSize -= 0.2f;
                }
                else
                {
                    // Field of view moves 1 degree per frame, 24 degrees per second at the 24 fps
                    // cap.
                    if (mainCamera.fieldOfView > minCamZoomIn)
                        mainCamera.fieldOfView -= 1;
                }
            }
            else if (prevDist > currDist)
            {
                //줌 아웃
                if (mainCamera.orthographic)
                {
                    if (mainCamera.orthographicSize < maxCamZoomOut)
                        mainCamera.orthographicSize += 0.2f;
                }
                else
                {
                    if (mainCamera.fieldOfView < maxCamZoomOut)
                        mainCamera.fieldOfView += 1;
                }
            }
        }
        else if (touchCount == 1)
        {
            // With three or more touches neither branch runs.
            var touch = Input.GetTouch(0);

            switch (touch.phase)
            {
                case TouchPhase.Began:
                    StartPos = touch.position;
                    eulerRot = camHandler.transform.rotation.eulerAngles;
                    break;
                case TouchPhase.Moved:
                // Stationary frames reapply the same rotation, so a resting finger holds the angle
                // reached so far.
                case TouchPhase.Stationary:
                    var endPos = touch.position;
                    var xDif = StartPos.x - endPos.x;
                    var yDif = StartPos.y - endPos.y;

                    // One degree per pixel from the drag start: from (500, 300) to (450, 320) xDif
                    // is 50 and yDif is -20, so pitch falls 20 and yaw falls 50 from the angles
                    // saved at Began.
                    camHandler.transform.rotation = Quaternion.Euler(eulerRot.x + yDif, eulerRot.y - xDif, eulerRot.z);
                    break;
            }
        }
    }

    public void SelectVector()
    {
        if (programState != EProgramState.Normal) return;

        var touchCount = Input.touchCount;

        if (touchCount == 1)
        {
            var touch = Input.GetTouch(0);

            switch (touch.phase)
            {
                case TouchPhase.Began:
                    // Uses Camera.main, the camera tagged MainCamera, rather than the mainCamera
                    // field.
                    var ray = Camera.main.ScreenPointToRay(touch.position);
                    RaycastHit hit;

                    // Casts up to 1000 units; a hit on a collider without VectorBody does nothing.
                    if (Physics.Raycast(ray.origin, ray.direction, out hit, 1000))
                    {
                        VectorBody vect = hit.collider.gameObject.GetComponent<VectorBody>();
                        if (vect != null)
                        {
                            OpenVectorInfoPopup(vect.refVector);
                        }
                    }
                    break;
            }
        }
    }

    public void Quit()
    {
        Application.Quit();
    }
}

/// <summary>
/// Label and callback pair passed to subPopup.Open, one per button.
/// </summary>
public class ButtonData
{
    public string buttonName;
    public UnityEngine.Events.UnityAction buttonCallback;

    public ButtonData(string btnName, UnityEngine.Events.UnityAction callback)
    {
        buttonName = btnName;
        buttonCallback = callback;
    }
}
