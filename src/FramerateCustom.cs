/*
 * Sets the game's frame rate cap from the inspector value.
 */
using UnityEngine;

public class FramerateCustom : MonoBehaviour
{
    public int targetFrameRate = 30;


    private void Start()
    {
        // Unity ignores targetFrameRate while vSync is on, so vSync is turned off first.
        QualitySettings.vSyncCount = 0;
        Application.targetFrameRate = targetFrameRate;
    }
}
