/*
 * Collider of an intact pot. A plane contact makes its parent PotParent shatter once, and each
 * bullet impact spends one of the bullet's remaining hits and plays the parent's hit sound.
 */
using UnityEngine;

public sealed class PotCollider0 : PotCollider
{
    private PotParent _potParent;
    private void Awake()
    {
        _potParent = transform.parent.GetComponent<PotParent>();
    }
    protected override void PlaneEnter()
    {
        if (!_potParent._isSplit)
        {
            _potParent.Split();
        }
    }
    protected override void BulletEnter(Bullet bullet)
    {
        if (0 < bullet._hitCount)
        {
            bullet._hitCount--;
            _potParent.Audio(false);
        }
    }
}
