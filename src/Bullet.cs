/*
 * Launches a reusable projectile toward a point and spins it for up to 180 frames. It hands itself
 * to GM.Instance.BulletCollection when it enters a Lazer-tagged trigger. Fire resets position and
 * physics on every call, so a reused object always starts the same way. The spin stops on the
 * first collision with a Plane- or Pot-tagged object.
 */
using System.Collections;
using UnityEngine;

public sealed class Bullet : MonoBehaviour
{
    public int _hitCount { get; set; }

    private const string ROTATE = "Rotate";
    private const string PLANE = "Plane";
    private const string POT = "Pot";
    private const string LAZER = "Lazer";
    private const char _0 = '0';
    private const char _1 = '1';
    private const char _4 = '4';
    /// <summary>
    /// Same point as DataManager._bulletStartPosition, where new bullets are instantiated.
    /// </summary>
    private readonly Vector3 _bulletStartPosition = new Vector3(0, 2.5f, -14);
    private Transform _transform;
    private Rigidbody _rigidbody;
    private int i;
    private char _type;

    private void Awake()
    {
        _transform = GetComponent<Transform>();
        _rigidbody = GetComponent<Rigidbody>();
        // The seventh character of the object name selects the spin axis in Rotate, so names must
        // be at least seven characters long.
        _type = name[6];
    }

    private void OnCollisionEnter(Collision collision)
    {
        if (collision.gameObject.CompareTag(PLANE) || collision.gameObject.CompareTag(POT))
        {
            StopCoroutine(ROTATE);
        }
    }

    private void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag(LAZER))
        {
            GM.Instance.BulletCollection(gameObject);
        }
    }

    public void Fire(Vector3 target)
    {
        _hitCount = 2;
        target.y += 1.25f;
        _transform.position = _bulletStartPosition;
        _transform.LookAt(target);
        _rigidbody.useGravity = true;
        _rigidbody.isKinematic = false;
        // Force scales with the offset to the raised target, so a target twice as far away gets
        // twice the push.
        _rigidbody.AddForce((target - _transform.position) * 300.0f);
        StartCoroutine(ROTATE);
    }

    private IEnumerator Rotate()
    {
        for (i = 0; i < 180; i++)
        {
            // Types '0', '1' and '4' spin about local up; the others spin about local forward.
            // Each turns 15 degrees a frame, which comes to 2700 degrees over the full 180 frames.
            if (_type == _0 || _type == _1 || _type == _4)
            {
                _transform.Rotate(Vector3.up, 15);
            }
            else
            {
                _transform.Rotate(Vector3.forward, -15);
            }
            yield return null;
        }
    }
}
