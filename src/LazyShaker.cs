/*
 * Makes a list of transforms wobble around their starting pose, using Perlin noise for local
 * position and z rotation. Start drops null entries and snapshots each base pose into
 * _baseTransforms in the same order as transforms. Update then offsets each pose by noise every
 * frame. The gizmo method rebuilds the shake bounds from the world-space snapshot.
 */
using System.Collections.Generic;
using UnityEngine;

public class LazyShaker : MonoBehaviour
{
    [SerializeField]
    private List<Transform> transforms;
    /// <summary>
    /// Time offset between consecutive transforms, so their noise samples differ and they don't
    /// move in step.
    /// </summary>
    private const float TransformsOffset = 5f;

    [SerializeField]
    private Vector2 movementShake = new Vector2(1,1);
    [SerializeField]
    private float rotationShake = 10;
    [SerializeField]
    private float movementFrequency = 1f;
    [SerializeField]
    private float rotationFrequency = 1f;

    private List<SimpleTransform> _baseTransforms;
    
    
    void Reset()
    {
        // Unity calls Reset when the component is added in the editor, so the list starts with the
        // object's own transform.
        transforms = new List<Transform> { transform };
    }

    void Start()
    {
        // Walks backwards so that removing an entry doesn't shift the ones still to be checked.
        for (int i = transforms.Count - 1; i >= 0; i--)
        {
            Transform current = transforms[i];
            if (!current)
            {
                
                transforms.Remove(current);
                
            }
        }

        _baseTransforms = new List<SimpleTransform>();

        foreach (Transform current in transforms)
        {
            SimpleTransform simpleTransform;
            // The local values drive Update; the world values are only used for the gizmo bounds.
            simpleTransform.worldPos = current.position;
            simpleTransform.localPos = current.localPosition;
            simpleTransform.angle = current.localRotation.eulerAngles.z;
            simpleTransform.worldAngle = current.rotation.eulerAngles.z;
            _baseTransforms.Add(simpleTransform);
        }
    }

    /// <summary>
    /// Needs _baseTransforms, which Start fills, so it does nothing until playing.
    /// </summary>
    void OnDrawGizmosSelected()
    {
        if (_baseTransforms == null) return;
        Vector3 offsetSize = new Vector3(movementShake.x, movementShake.y, 0);

        for (int i = 0; i < transforms.Count; i++)
        {
            
            // Index i matches because Start built _baseTransforms in the same order as the cleaned
            // transforms list.
            SimpleTransform baseTransform = _baseTransforms[i];

            // These are the corners of the ±movementShake rectangle, with the first corner
            // repeated to close the outline.
            Vector3[] points =
            {
                baseTransform.worldPos + new Vector3(-movementShake.x, -movementShake.y),
                baseTransform.worldPos + new Vector3(-movementShake.x, movementShake.y),
                baseTransform.worldPos + new Vector3(movementShake.x, movementShake.y),
                baseTransform.worldPos + new Vector3(movementShake.x, -movementShake.y),
                baseTransform.worldPos + new Vector3(-movementShake.x, -movementShake.y)
            };
            
            Vector3 direction = new Vector3(Mathf.Sin(baseTransform.worldAngle * Mathf.Deg2Rad), Mathf.Cos(baseTransform.worldAngle * Mathf.Deg2Rad));
            float angleMin = (baseTransform.worldAngle + rotationShake) * Mathf.Deg2Rad;
            float angleMax = (baseTransform.worldAngle - rotationShake) * Mathf.Deg2Rad;
            
            // These are two unit-length segments from the base position toward the two rotation
            // limits.
            Vector3[] rotationPoints =
            {
                baseTransform.worldPos,
                baseTransform.worldPos + new Vector3(Mathf.Sin(angleMin), Mathf.Cos(angleMin)),
                baseTransform.worldPos,
                baseTransform.worldPos + new Vector3(Mathf.Sin(angleMax), Mathf.Cos(angleMax))

            };
        }

    }

    void Update()
    {
        for (int i = 0; i < _baseTransforms.Count; i++)
        {
            SimpleTransform baseTransform = _baseTransforms[i];
            Transform currentTransform = transforms[i];

            // For example, the third transform (i = 2) samples noise 10 seconds ahead of the
            // first.
            float offset = TransformsOffset * i;

            // Remapped to -1..1, so the rotation swings both ways within ±rotationShake around the
            // start angle.
            float angle = baseTransform.angle + (Mathf.PerlinNoise((Time.time + 3 + offset) * rotationFrequency, 0) * 2 - 1) * rotationShake;

            // Only the z angle is set, so any x or y rotation on the transform is replaced.
            currentTransform.localRotation = Quaternion.Euler(new Vector3(0,0,angle));

            Vector3 position = baseTransform.localPos;
            // The different time seeds (35 and 1230, and 3 for rotation) keep x, y and angle from
            // moving together. For example, noise 0.75 maps to +0.5 × movementShake.x.
            position.x += (Mathf.PerlinNoise((Time.time + 35 + offset) * movementFrequency, 0) * 2 - 1) * movementShake.x;
            position.y += (Mathf.PerlinNoise((Time.time + 1230 + offset) * movementFrequency, 0) * 2 - 1) * movementShake.y;


            currentTransform.localPosition = position;

        }
    }
}
