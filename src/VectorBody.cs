/*
 * Holds the VisualVector that a raycast hit on this object opens.
 */
using UnityEngine;

public class VectorBody : MonoBehaviour
{
    public VisualVector refVector;
}
