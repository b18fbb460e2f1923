/*
 * Sends a pointer click on this object to an assignable UnityAction callback, which subclasses may
 * run later instead.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

public class ButtonEnhanced : MonoBehaviour, IPointerClickHandler
{
    public UnityAction _method { get; set; }
    public virtual void OnPointerClick(PointerEventData eventData)
    {
        _method.Invoke();
    }
}
