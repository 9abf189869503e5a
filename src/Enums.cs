/*
 * Enumerations for touch mode, program state, and a left/right coordinate system choice.
 */
using UnityEngine;

public enum ETouchMode {
    
    CameraControl = -1,
    VectorSelect = 0,

}

public enum EProgramState {
    Normal,
    OpenPopup
}

public enum ECoordinateSystem {
    Left,
    Right
}
