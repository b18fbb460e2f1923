/*
 * Moves a pot's local position in legs, using per-frame steps precomputed from a PotStage. Each
 * leg spans _fps frames. The pot then either snaps back to its starting position or reverses
 * direction, and waits on GM's shared _waitFor1S yield before the next leg.
 */
using UnityEngine;
using System.Collections;

public sealed class PotMove : MonoBehaviour
{
    private Transform _transform;
    private PotStage _potStage;
    private Vector3 _defaultPosition, _tempP;
    private float _x, _y, _z, _x0, _x1, _y0, _y1, _z0, _z1;
    private bool _direction = false;
    private int _fps;
    public void MoveStart(PotStage potStage)
    {
        _potStage = potStage;
        _fps = _potStage._fps;
        _transform = GetComponent<Transform>();
        // Move subtracts these steps, so _x1 = (x0 - x1)/fps shifts the pot by x1 - x0 over one
        // leg. Example: x0 0, x1 3, fps 180 gives a step of -1/60 and a total of +3, measured from
        // the starting position.
        _x1 = (_potStage._x0 - _potStage._x1) / _fps;
        _y1 = (_potStage._y0 - _potStage._y1) / _fps;
        _z1 = (_potStage._z0 - _potStage._z1) / _fps;
        _x0 = (_potStage._x1 - _potStage._x0) / _fps;
        _y0 = (_potStage._y1 - _potStage._y0) / _fps;
        _z0 = (_potStage._z1 - _potStage._z0) / _fps;
        _defaultPosition = _tempP = _transform.localPosition;
        StartCoroutine(Move());
    }
    private IEnumerator Move()
    {
        while (true)
        {
            if (_direction)
            {
                _x = _x0;
                _y = _y0;
                _z = _z0;
            }
            else
            {
                _x = _x1;
                _y = _y1;
                _z = _z1;
            }
            for (int i = 0; i < _fps; i++)
            {
                _tempP.x -= _x;
                _tempP.y -= _y;
                _tempP.z -= _z;
                _transform.localPosition = _tempP;
                yield return null;
            }
            if (_potStage._isOneWay)
            {
                _transform.localPosition = _tempP = _defaultPosition;
            }
            else
            {
                // Reversing makes the next leg use the negated steps, so a two-way pot returns to
                // where it started.
                _direction = !_direction;
            }
            yield return GM.Instance._waitFor1S;
        }
    }
}
