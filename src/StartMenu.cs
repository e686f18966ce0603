/*
 * The start button enables the attached Animator. SimpleTransform pairs local and world positions
 * and angles.
 */
using UnityEngine;
using UnityEngine.SceneManagement;


public class StartMenu : MonoBehaviour
{
    public void StartGameButton()
    {
        Debug.Log("StartGame!");
        GetComponent<Animator>().enabled = true;
    }
}

public struct SimpleTransform
{
    public Vector3 localPos;
    public float angle;
    public Vector3 worldPos;
    public float worldAngle;
}
