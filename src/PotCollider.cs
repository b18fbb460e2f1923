/*
 * Sorts physics contacts on a pot piece by the other object's tag. "Plane" contacts go to
 * PlaneEnter, "Bullet" contacts pass the Bullet to BulletEnter, and all others are ignored.
 */
using UnityEngine;

public abstract class PotCollider : MonoBehaviour
{
    private const string PLANE = "Plane", BULLET = "Bullet";
    protected void OnCollisionEnter(Collision collision)
    {
        if (collision.gameObject.CompareTag(PLANE))
        {
            PlaneEnter();
        }
        else if (collision.gameObject.CompareTag(BULLET))
        {
            BulletEnter(collision.gameObject.GetComponent<Bullet>());
        }
    }
    protected abstract void PlaneEnter();
    protected abstract void BulletEnter(Bullet bullet);
}
