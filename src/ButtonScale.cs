using UnityEngine;
using System.Collections;
using UnityEngine.EventSystems;

public sealed class ButtonScale : ButtonEnhanced, IPointerClickHandler
{
    private Transform _transform;
    private const string BUTTON = "Button";
    private const int FPS = 5;
    private Vector3 _tempS;
    private int i;
    private void Awake()
    {
        _transform = GetComponent<Transform>();
    }
    public override void OnPointerClick(PointerEventData eventData)
    {
        StartCoroutine(BUTTON);
    }
    private IEnumerator Button()
    {
        _tempS = _transform.localScale;
        for (i = 0; i < FPS; i++)
        {
            _tempS.x = _tempS.y -= .025f;
            _transform.localScale = _tempS;
            yield return null;
        }
        AudioManager.Instance.Button();
        for (i = 0; i < FPS; i++)
        {
            _tempS.x = _tempS.y += .025f;
            _transform.localScale = _tempS;
            yield return null;
        }
        _method?.Invoke();
        StopCoroutine(BUTTON);
    }
}
