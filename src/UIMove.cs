/*
 * Slides a UI element along x or y to a target in five equal per-frame steps, then sets the exact
 * target to remove rounding drift. A new MoveStart cancels any running slide and starts from
 * wherever the element currently is.
 */
using UnityEngine;
using System.Collections;

public sealed class UIMove : MonoBehaviour
{
    private Transform _transform;
    private Vector3 _tempP;
    private bool _isX;
    private int i;
    private const int FPS = 5;
    private const string MOVEMENT = "Movement";
    private void Awake()
    {
        _transform = GetComponent<Transform>();
    }
    public void MoveStart(bool isX, float target)
    {
        _isX = isX;
        StopCoroutine(MOVEMENT);
        // Starting by name lets StopCoroutine(MOVEMENT) find and cancel this coroutine, and the
        // target is passed as its single argument.
        StartCoroutine(MOVEMENT, target);
    }
    private IEnumerator Movement(float target)
    {
        _tempP = _transform.localPosition;
        // Example: moving from y 0 to a target of 100 gives a step of 20 per frame.
        float range = _isX ? (target - _transform.localPosition.x) / FPS : (target - _transform.localPosition.y) / FPS;
        for (i = 0; i < FPS; i++)
        {
            if (_isX)
            {
                _tempP.x += range;
            }
            else
            {
                _tempP.y += range;
            }
            _transform.localPosition = _tempP;
            yield return null;
        }
        if (_isX)
        {
            _tempP.x = target;
        }
        else
        {
            _tempP.y = target;
        }
        _transform.localPosition = _tempP;
        StopCoroutine(MOVEMENT);
    }
}
