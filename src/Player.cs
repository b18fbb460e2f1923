/*
 * Fires a pooled bullet at the scene point under the mouse. It does so only on a fresh left click
 * that lands on no UI graphic, while bullets remain and no reload is pending. Each accepted shot
 * starts a short reload lock and a delayed extra-score call through Invoke timers.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System.Collections.Generic;

public sealed class Player : MonoBehaviour
{
    public bool _isReloading { get; set; } = false;
    private const string SHOOT = "Shoot", LAZER = "Lazer", RELOADING = "Reloading", EXTRA = "Extra";
    private GameObject _bullet;
    private Ray _ray;
    private RaycastHit _raycastHit;
    private EventSystem _eventSystem;
    private GraphicRaycaster _graphicRaycaster;
    private PointerEventData _eventData;
    private List<RaycastResult> _resultList = new List<RaycastResult>();
    private void Awake()
    {
        // Reads GM.Instance._root, which Root.Awake assigns, so that assignment has to happen
        // before this runs.
        _eventSystem = GM.Instance._root.Find("EventSystem").GetComponent<EventSystem>();
        _graphicRaycaster = GM.Instance._root.Find("Canvas").GetComponent<GraphicRaycaster>();
    }
    public void Shoot()
    {
        if (GM.Instance.BulletCheck() && !_isReloading && Input.GetMouseButtonDown(0) && CheckGuiRaycastObjects())
        {
            _ray = Camera.main.ScreenPointToRay(Input.mousePosition);
            if (Physics.Raycast(_ray, out _raycastHit))
            {
                // Only a collider named "Shoot" or tagged "Lazer" counts as a target. Any other
                // hit is ignored and no shot is spent.
                if (SHOOT == _raycastHit.collider.name || _raycastHit.collider.CompareTag(LAZER))
                {
                    _isReloading = true;
                    GM.Instance.Shoot();
                    _bullet = GM.Instance.BulletGet();
                    _bullet.GetComponent<Bullet>().Fire(_raycastHit.point);
                    // Invoke finds methods by name, so renaming Reloading or Extra breaks these
                    // timers. The lock lifts after 0.05 s and the extra score comes 1.5 s later.
                    Invoke(RELOADING, .05f);
                    Invoke(EXTRA, 1.5f);
                }
            }
        }
    }
    private void Reloading()
    {
        _isReloading = false;
    }
    private void Extra()
    {
        GM.Instance.ExtraScore();
    }
    private bool CheckGuiRaycastObjects()
    {
        _eventData = new PointerEventData(_eventSystem)
        {
            pressPosition = Input.mousePosition,
            position = Input.mousePosition
        };
        // Raycast appends to the list, so it is cleared first. An empty result means no UI graphic
        // sits under the pointer.
        _resultList.Clear();
        _graphicRaycaster.Raycast(_eventData, _resultList);
        return 0 == _resultList.Count;
    }
}
