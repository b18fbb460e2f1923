/*
 * Animates a bullet-count label. Move shows the count and drops the label from its start point
 * over 45 frames. The label is then parked off screen and GM is asked to refresh the bullet count.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public sealed class UIBulletAdd : MonoBehaviour
{
    readonly private Vector3 _defaultPosition = new Vector3(-350, 50), _hide = new Vector3(-700, 50);
    private Transform _transform;
    private Text _count;
    private Vector3 _tempP;
    private float _speed;
    private const string MOVEMENT = "Movement";
    private const int FPS = 45;
    private int i;
    private void Awake()
    {
        _transform = GetComponent<Transform>();
        _count = _transform.Find("Count").GetComponent<Text>();
    }
    public void Move(int count)
    {
        _count.text = count.ToString();
        _tempP = _defaultPosition;
        Debug.LogWarning(_transform.localPosition.y);
        // The drop distance is 115 minus UIManager's bullet UI position, spread over 45 frames. A
        // position of 25 gives 90 units at 2 per frame, ending at y = -40.
        _speed = (115 - UIManager.Instance.BulletUIPosition()) / FPS;
        StartCoroutine(MOVEMENT);
    }
    private IEnumerator Movement()
    {
        for (i = 0; i < FPS; i++)
        {
            _tempP.y -= _speed;
            _transform.localPosition = _tempP;
            yield return null;
        }
        _transform.localPosition = _hide;
        GM.Instance.BulletCountUpdate();
        StopCoroutine(MOVEMENT);
    }
}
