/*
 * Bursts a group of child pieces apart once, fades them out together, then deactivates the whole
 * group.
 */
using UnityEngine;
using System.Collections;

public sealed class PotSplit : MonoBehaviour
{
    public bool _isExploded { get; set; } = false;
    private Rigidbody[] _rigidbodyArray;
    private MeshRenderer[] _meshRendererArray;
    private Vector3 _tempF;
    private int i;
    private const string HIDE = "Hide";
    private const float FORCE = 5f;
    private void Awake()
    {
        _rigidbodyArray = GetComponentsInChildren<Rigidbody>();
        _meshRendererArray = GetComponentsInChildren<MeshRenderer>();
    }
    public void Split()
    {
        if (!_isExploded)
        {
            _isExploded = true;
            StartCoroutine(HIDE);
            for (int a = 0; a < _rigidbodyArray.Length; a++)
            {
                _rigidbodyArray[a].isKinematic = false;
                // Each piece gets its own random push in y and z within ±5. x stays zero because
                // _tempF.x is never set.
                _tempF.y = Random.Range(-FORCE, FORCE);
                _tempF.z = Random.Range(-FORCE, FORCE);
                _rigidbodyArray[a].AddForce(_tempF);
            }
        }
    }
    private IEnumerator Hide()
    {
        // Every renderer takes the first renderer's colour with falling alpha, so at least one
        // renderer must exist and all pieces end up sharing that colour. 100 steps of 0.01 fade
        // full opacity to zero.
        Color color = _meshRendererArray[0].material.color;
        for (int j = 0; j < 100; j++)
        {
            color.a -= .01f;
            for (i = 0; i < _meshRendererArray.Length; i++)
            {
                _meshRendererArray[i].material.color = color;
            }
            yield return null;
        }
        gameObject.SetActive(false);
    }
}
