/*
 * Moves child sprites against the observer's motion to fake depth. Start records the observer's
 * starting position, every child SpriteRenderer's world position and the range of their z values.
 * Each Update shifts each sprite from its base by the observer's displacement, scaled by its own z
 * and by a near-to-far factor interpolated over that z range.
 */
using UnityEngine;

public class Parallaxizer : MonoBehaviour
{
    private SpriteRenderer[] _spriteRenderers;
    private Vector3[] _basePos;
    private Vector2 _baseOffset;
    [SerializeField]
    private Transform observer;
    [SerializeField]
    private float nearOffsetScale = 0.001f;
    [SerializeField]
    private float farOffsetScale = 0.001f;
    /// <summary>
    /// Both start at 0, so 0 is always inside the range. _maxDepth ends as the most negative z and
    /// _minDepth as the largest.
    /// </summary>
    private float _maxDepth = 0;
    private float _minDepth = 0;

    void Start()
    {
        _baseOffset = observer.position;
        _spriteRenderers = GetComponentsInChildren<SpriteRenderer>();

        _basePos = new Vector3[_spriteRenderers.Length];

        for (int i = 0; i < _spriteRenderers.Length; i++) 
        {
            _basePos[i] = _spriteRenderers[i].transform.position;
            if (_basePos[i].z < _maxDepth) _maxDepth = _basePos[i].z;
            if (_basePos[i].z > _minDepth) _minDepth = _basePos[i].z;
        }
        
    }

    void Update()
    {
        var offset = _baseOffset - (Vector2)observer.position;

        for (int i = 0; i < _spriteRenderers.Length; i++) 
        {
            // Gives 0 at the largest z and 1 at the most negative z. If every z is equal,
            // InverseLerp returns 0.
            float depth = Mathf.InverseLerp(_minDepth, _maxDepth, _basePos[i].z);
            Vector2 scaledOffset = offset * Mathf.Lerp(nearOffsetScale, farOffsetScale, depth);

            var newPos = (Vector2)_basePos[i];
            // The z value scales the shift again, so sprites at z = 0 never move. For example,
            // with the observer at +2 in x, farOffsetScale 0.001 and z = -10, the shift is +0.02
            // in x.
            newPos += _basePos[i].z * scaledOffset;

            // Writes the base z back so that sorting by depth stays unchanged.
            _spriteRenderers[i].transform.position = new Vector3(newPos.x, newPos.y, _basePos[i].z);
        }
    }

}
