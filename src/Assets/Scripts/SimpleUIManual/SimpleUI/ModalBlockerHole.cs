/*
 * Passes pointer events through a blocker to the UI beneath it. Each handler raycasts everything
 * under the pointer, sorts the hits from highest depth to lowest, and takes the third hit. It then
 * looks for a matching handler on that object or its parents and calls it, unless that handler is
 * this component.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections.Generic;

namespace SimpleUI
{
public class ModalBlockerHole : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerClickHandler, IPointerEnterHandler,IPointerExitHandler,ISubmitHandler
{
    
	/// <summary>
	/// Reused by every handler rather than allocated per event, so it holds only the latest
	/// raycast.
	/// </summary>
	List<RaycastResult> _results = new List<RaycastResult>();

	public void OnPointerClick (PointerEventData eventData)
	{
        SortedRaycast(eventData, _results);
        // With fewer than three hits there is no third object, so the event is dropped.
        if (_results.Count < 3) return;
        var handle = _results[2].gameObject.GetComponentInParent<IPointerClickHandler>();
        // Skipping this component stops the forwarded call from coming back into the same handler.
        if (handle != null && handle!=this)
        {
            
            handle.OnPointerClick(eventData);
        }
    }

	public void OnPointerDown(PointerEventData eventData)
	{
	    SortedRaycast(eventData, _results);
	    if (_results.Count < 3) return;
	    var handle = _results[2].gameObject.GetComponentInParent<IPointerDownHandler>();
	    if (handle != null && handle != this)
	    {
            handle.OnPointerDown(eventData);
	    }
	}

    public void OnPointerUp(PointerEventData eventData)
	{
	    SortedRaycast(eventData, _results);
	    if (_results.Count < 3) return;
	    var handle = _results[2].gameObject.GetComponentInParent<IPointerUpHandler>();
	    if (handle != null && handle != this)
	    {
            handle.OnPointerUp(eventData);
	    }

    }

    static void SortedRaycast (PointerEventData eventData, List<RaycastResult> results)
    {
        EventSystem.current.RaycastAll (eventData, results);
        // Sorting by descending depth puts the topmost hit first; for example, depths 2, 5 and 4
        // become 5, 4, 2, and index 2 is the depth-2 object.
        results.Sort (delegate (RaycastResult r1, RaycastResult r2) 
            { return r2.depth.CompareTo(r1.depth);});
    }
    
    public void OnPointerEnter(PointerEventData eventData)
    {
        SortedRaycast(eventData, _results);
        if (_results.Count < 3) return;
        var handle = _results[2].gameObject.GetComponentInParent<IPointerEnterHandler>();
        if (handle != null && handle != this)
        {
            handle.OnPointerEnter(eventData);
        }
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        SortedRaycast(eventData, _results);
        if (_results.Count < 3) return;
        var handle = _results[2].gameObject.GetComponentInParent<IPointerExitHandler>();
        if (handle != null && handle != this)
        {
            handle.OnPointerExit(eventData);
        }
    }

    public void OnSubmit(BaseEventData baseData)
    {
        var eventData = baseData as PointerEventData;
        // Only submit events that carry pointer data are forwarded.
        if (eventData == null) return;
        SortedRaycast(eventData, _results);
        if (_results.Count < 3) return;
        var handle = _results[2].gameObject.GetComponentInParent<IPointerExitHandler>();
        if (handle != null && handle != this)
        {
            handle.OnPointerExit(eventData);
        }
    }
}
}
