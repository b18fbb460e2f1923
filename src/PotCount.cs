/*
 * Tracks every pot target under this object, both PotParent pots and single PotCollider1 pieces.
 * Awake starts each PotMove with the stage entry at the same index, and Start freezes all of the
 * pots' bodies. Each split counts down on the UI, and GM's stage clear is called once every target
 * reports split. Once returns the fraction of targets split since its previous call.
 */
using UnityEngine;
using System.Collections.Generic;

public sealed class PotCount : MonoBehaviour
{
    private List<Rigidbody> _rigidbodyList = new List<Rigidbody>();
    private PotParent[] _potParentArray;
    private PotCollider1[] _potColliderArray;
    private PotMove[] _potMoveArray;
    private PotStage[] _potStageArray;
    private int _count, _maxCount, _onceCount, i, j;
    private float k;
    private void Awake()
    {
        _potStageArray = GM.Instance.PotStageGet();
        _potParentArray = GetComponentsInChildren<PotParent>();
        _potColliderArray = GetComponentsInChildren<PotCollider1>();
        // The total is fixed here, and _count then drops by one per split for the UI.
        UIManager.Instance.PotUpdate(_count = _maxCount = _potParentArray.Length + _potColliderArray.Length);
        _potMoveArray = GetComponentsInChildren<PotMove>();
        for (i = 0; i < _potMoveArray.Length; i++)
        {
            // Move i takes stage i, so GM's stage array must be at least as long as the PotMove
            // list.
            _potMoveArray[i].MoveStart(_potStageArray[i]);
        }
    }
    private void Start()
    {
        // Bodies are gathered in Start, not Awake, because the pots assign _rigidbody in their own
        // Awake.
        for (i = 0; i < _potParentArray.Length; i++)
        {
            _rigidbodyList.Add(_potParentArray[i]._rigidbody);
        }
        for (i = 0; i < _potColliderArray.Length; i++)
        {
            _rigidbodyList.Add(_potColliderArray[i]._rigidbody);
        }
        Lock(true);
    }
    public void PotCountCheck()
    {
        _onceCount++;
        UIManager.Instance.PotUpdate(--_count);
        for (i = 0; i < _potParentArray.Length; i++)
        {
            if (!_potParentArray[i]._isSplit)
            {
                return;
            }
        }
        for (i = 0; i < _potColliderArray.Length; i++)
        {
            if (!_potColliderArray[i]._isSplit)
            {
                return;
            }
        }
        GM.Instance.StageClear();
    }
    public float Once()
    {
        // Example: 3 splits since the last call out of 6 targets returns 0.5, and the tally resets
        // to zero.
        k = (float)_onceCount / _maxCount;
        _onceCount = 0;
        return k;
    }
    public void Lock(bool isLocked)
    {
        for (j = 0; j < _rigidbodyList.Count; j++)
        {
            // Kinematic bodies ignore physics forces, so true holds the pots still until
            // Lock(false) releases them.
            _rigidbodyList[j].isKinematic = isLocked;
        }
    }
}
