/*
 * Plays the attached AudioSource when this object's collider is clicked.
 */
using UnityEngine;

public class PlaySoundOnClick : MonoBehaviour
{
    void OnMouseDown()
    {
        GetComponent<AudioSource>().Play();
    }
}
