/*
 * Flies a "+score" label from a randomised point near the top to a target over 30 frames. The
 * label is then hidden, GM is told to update the score, and the label passes itself back to
 * UIManager.UIScoreCollection.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class UIScore : MonoBehaviour
{
    readonly private static Vector3 _defaultPosition = new Vector3(0, 300);
    private Transform _transform;
    private Text _text;
    private Vector3 _tempP;
    private int _score;
    private float _x, _y;
    private const string MOVEMENT = "Movement";
    private const int FPS = 30;
    private void Awake()
    {
        _transform = GetComponent<Transform>();
        _text = GetComponent<Text>();
    }
    public void Move(Vector3 target, int score)
    {
        _tempP = _defaultPosition;
        // Integer Random.Range excludes 251, so the start x lies between -250 and 250.
        _tempP.x += Random.Range(-250, 251);
        _transform.localPosition = _tempP;
        // Example: going from x 100 to a target x of -200 gives a step of -10 per frame.
        _x = (target.x - _tempP.x) / FPS;
        _y = (target.y - _tempP.y) / FPS;
        _score = score;
        _text.text = "+" + _score;
        _text.color = Color.white;
        StartCoroutine(MOVEMENT);
    }
    private IEnumerator Movement()
    {
        for (int i = 0; i < FPS; i++)
        {
            _tempP.x += _x;
            _tempP.y += _y;
            _transform.localPosition = _tempP;
            yield return null;
        }
        // The clear colour hides the text while the object stays active.
        _text.color = Color.clear;
        GM.Instance.ScoreUpdate();
        UIManager.Instance.UIScoreCollection(this);
        StopCoroutine(MOVEMENT);
    }
}
