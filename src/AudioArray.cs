/*
 * Holds the clips that Entity.TakeDamage picks from at random for enemies.
 */
using UnityEngine;

public class AudioArray : MonoBehaviour
{
    public AudioClip[] audioClips;
}
