/*
 * Runs a pot with two children: the intact collider "00" and the broken pieces "01". On plane
 * contact, Split scores the pot and reports it to PotCount. It then swaps the intact model for the
 * pieces at the same pose and plays the break sound. Audio also plays the sound for bullet hits.
 */
using UnityEngine;

public sealed class PotParent : MonoBehaviour
{
    public Rigidbody _rigidbody { get; set; }
    public bool _isSplit { get; set; } = false;
    private PotCount _potCount;
    private GameObject _potCollider;
    private PotSplit _potSplit;
    private AudioSource _audioSource;
    private const string POT_COLLIDER = "00", POT_SPLIT = "01";
    private void Awake()
    {
        _potCount = transform.parent.parent.GetComponent<PotCount>();
        _potCollider = transform.Find(POT_COLLIDER).gameObject;
        _potSplit = transform.Find(POT_SPLIT).GetComponent<PotSplit>();
        // This body on the intact child is the one PotCount freezes and releases.
        _rigidbody = _potCollider.GetComponent<Rigidbody>();
        _audioSource = GetComponent<AudioSource>();
    }
    public void Split()
    {
        _isSplit = true;
        GM.Instance.ScoreAdd(10);
        transform.SetParent(_potCount.transform);
        _potCount.PotCountCheck();
        _potCollider.SetActive(false);
        _potSplit.transform.position = _potCollider.transform.position;
        _potSplit.transform.rotation = _potCollider.transform.rotation;
        // The pieces must be active before PotSplit.Split runs, because a coroutine cannot start
        // on an inactive object.
        _potSplit.gameObject.SetActive(true);
        _potSplit.Split();
        Audio(true);
    }
    public void Audio(bool isPlane)
    {
        AudioManager.Instance.PotAudioPlay(_audioSource, isPlane);
    }
}
