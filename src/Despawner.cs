/*
 * Destroys the GameObject this component sits on; Unity carries out the destruction at the end of
 * the frame.
 */
using UnityEngine;

public class Despawner : MonoBehaviour
{
    public void Despawn()
    {
        Destroy(gameObject);
    }
}
