/*
 * Shakes the object when it is clicked and then raises the inspector-wired pressEvent.
 */
using UnityEngine;
using UnityEngine.Events;
using DG.Tweening;


public class Button : MonoBehaviour
{
    public UnityEvent pressEvent;
    void OnMouseDown()
    {
        transform.DOShakeRotation(.5f, new Vector3(0, 0, 12), 1000, 25, true);
        transform.DOShakePosition(.5f, 1, 1000, 90, false, true);


        pressEvent.Invoke();
    }
}
