/*
 * A single-piece pot target. Landing on the plane scores it once, reports it to the grandparent
 * PotCount and fades it out, while each bullet impact spends one remaining bullet hit and plays a
 * hit sound.
 */
using UnityEngine;
using System.Collections;

public sealed class PotCollider1 : PotCollider
{
    public Rigidbody _rigidbody { get; set; }
    public bool _isSplit { get; set; } = false;
    private PotCount _potCount;
    private AudioSource _audioSource;
    private MeshRenderer _meshRenderer;
    private Color _tempC;
    private const string HIDE = "Hide";
    private void Awake()
    {
        _rigidbody = GetComponent<Rigidbody>();
        _potCount = transform.parent.parent.GetComponent<PotCount>();
        _audioSource = GetComponent<AudioSource>();
        _meshRenderer = GetComponent<MeshRenderer>();
    }
    protected override void PlaneEnter()
    {
        // The flag stops repeat plane contacts from scoring twice. It is set before PotCountCheck
        // so that check already sees this piece as split.
        if (!_isSplit)
        {
            _isSplit = true;
            GM.Instance.ScoreAdd(10);
            // Moving the piece under PotCount detaches it from its old parent, so that parent's
            // later movement no longer carries it.
            transform.SetParent(_potCount.transform);
            _potCount.PotCountCheck();
            AudioManager.Instance.PotAudioPlay(_audioSource, true);
            _tempC = _meshRenderer.material.color;
            StartCoroutine(HIDE);
        }
    }
    private IEnumerator Hide()
    {
        // Alpha drops by 0.01 per frame for 100 frames, so a fully opaque colour reaches zero just
        // before the object is deactivated.
        for (int i = 0; i < 100; i++)
        {
            _tempC.a -= .01f;
            _meshRenderer.material.color = _tempC;
            yield return null;
        }
        gameObject.SetActive(false);
        StopCoroutine(HIDE);
    }
    protected override void BulletEnter(Bullet bullet)
    {
        if (0 < bullet._hitCount)
        {
            bullet._hitCount--;
            AudioManager.Instance.PotAudioPlay(_audioSource, false);
        }
    }
}
