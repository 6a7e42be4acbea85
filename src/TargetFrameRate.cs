/*
 * Applies the inspector-set FrameRate as the application's target frame rate in Awake.
 */
using UnityEngine;

public class TargetFrameRate : MonoBehaviour
{
    public int FrameRate;

    void Awake()
    {
        Application.targetFrameRate = FrameRate;
    }
}
