/*
 * Plays a short press-and-release scale pulse when the object is clicked and plays the button
 * sound halfway through. The inherited callback runs only after the pulse ends.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.EventSystems;

public sealed class ButtonScale : ButtonEnhanced
{
    private Transform _transform;
    private const string BUTTON = "Button";
    private const int FPS = 5;
    private Vector3 _tempS;
    private Vector3 _scale;
    private int i;
    private void Awake()
    {
        _transform = GetComponent<Transform>();
        _scale = _transform.localScale;
    }
    public override void OnPointerClick(PointerEventData eventData)
    {
        // Stopping the name-started coroutine first means a repeat click restarts the pulse
        // instead of running a second one alongside it.
        StopCoroutine(BUTTON);
        StartCoroutine(BUTTON);
    }
    private IEnumerator Button()
    {
        // Each pulse starts again from the Awake scale, so an interrupted pulse never compounds. y
        // changes by 0.025 per frame and x copies y, so (1,1) goes to (0.875,0.875) and back.
        _tempS = _scale;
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
