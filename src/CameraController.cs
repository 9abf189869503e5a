/*
 * Declares an empty MonoBehaviour; camera input is handled in ProgramManager.
 */
using UnityEngine;
using UnityEngine.UI;

public class CameraController : MonoBehaviour
{

}
