/*
 * Turns pointer input on a UI image into item actions for the GameItem given to Configure; input
 * is ignored while Item is null. A press raises a click, and a second press within TimeDoubleClick
 * raises a double click. Holding past TimeLongClick without moving shows a hint. Moving past a
 * threshold hides the image and drags a clone of it; on release the clone is removed and the drop
 * point is raycast to find an IGameItemReciever. When a ScrollRect is configured, drags that are
 * not item drags go to it, and the flags _dragInited, _dragStarted and canExecute decide which
 * path each pointer callback takes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using ConcreteSharedLogic.src.Items;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

[RequireComponent(typeof(UnityEngine.UI.Image))]
public class UIGameItemTouchHandler: MonoBehaviour, IPointerDownHandler,  IPointerUpHandler, 
    IPointerExitHandler, IBeginDragHandler,IDragHandler,
    IEndDragHandler
{
    /// <summary>
    /// Optional image to clone and hide while dragging; if it is unset, Awake falls back to this
    /// object's own Image.
    /// </summary>
    [SerializeField] private Image _draggableImage;
    public Transform CustomProxyTransfrom;
    /// <summary>
    /// Seconds the pointer must stay down before DelayEnabling shows the hint.
    /// </summary>
    public const float TimeLongClick = 0.3f;
    private const float TimeDoubleClick = 0.3f;


    public event OneClick OneClickEvent;
    public event OneClickPointerUp OneClickPointerUpEvent;
    public event DoubleClick DoubleClickEvent;
    public event DragEnded DragEndedEvent;
    public event DragStarted DragStartedEvent;
    public event DragEndHitted DragEndHitted;
    public event ScrollUsingEvent ScrollUseEvent;
    public event DragEndedNotHitted DragEndedNotHittedEvent;

    
    /// <summary>
    /// Reused buffer for the drop raycast in OnEndDrag.
    /// </summary>
    private List<RaycastResult> results = new List<RaycastResult>();
    
    public GameItem Item { get; private set; }
    private float _timepressed = 0;
    private Image _imageOfThis;
    private IGameItemReciever _owner;
    private ScrollRect _scrollRect;
    /// <summary>
    /// Null means no earlier press. DateTime.MinValue is set after a double click so the next press
    /// cannot pair with it.
    /// </summary>
    public DateTime? _lastTimeClick;
    private Vector2 _lastClickedPos;
    private bool _dragInited = false;
    private GameObject _draggerObj;
    /// <summary>
    /// Sum of squared per-event deltas, not a true distance, compared against 36 in OnDrag.
    /// </summary>
    private float _totalDragged = 0;
    private bool _dragStarted;
    /// <summary>
    /// Accumulates delta during an item drag, and holds Vector2.one once the ScrollRect has been
    /// sent OnBeginDrag.
    /// </summary>
    private Vector2 _cachedDelta;
    private bool _scrollDragCalculated;
    private bool _hided;
    private bool canExecute;
    private Vector2 _startPos;
    private bool _dragBlocked;
    
    void Awake()
    {
        enabled = true;
        _imageOfThis = _draggableImage != null ? _draggableImage : GetComponent<Image>();
    }


    public void Configure(IGameItemReciever owner, GameItem item, ScrollRect rect = null)
    {
        Item = item;
        _owner = owner;
        _scrollRect = rect;
        _lastTimeClick = null;
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        if (Item == null)
            return;
        
        // The press position is kept both for the hint and as the origin for the drag-angle test.
        _lastClickedPos = eventData.position;
        _startPos = eventData.position;
        OneClickEvent?.Invoke(_owner, Item);
        canExecute = true;
        
        var withinDoubleClickTime = false;
        if (_lastTimeClick.HasValue)
        {
            // Example: presses 0.2 s apart form a double click, while presses 0.4 s apart are two
            // single clicks.
            if ((DateTime.Now - _lastTimeClick.Value).TotalSeconds < TimeDoubleClick)
            {
                Debug.Log("DoubleClick "+name);
                if (DoubleClickEvent != null)
                {
                    canExecute = false;
                    DoubleClickEvent(_owner, Item);
                    _lastTimeClick = DateTime.MinValue;
                    return;
                }
                // With no double-click listener, the press acts as a single click and the
                // timestamp stays at the first press, so the window is measured from that press.
                withinDoubleClickTime = true;
            }
        }
        
        if (!withinDoubleClickTime)
            _lastTimeClick = DateTime.Now;
        
        StartCoroutine(DelayEnabling());
        
        // Drag blocking is read only here, so BlockDrag affects the next press, not a press
        // already in progress.
        if (!_dragBlocked && canExecute)
        {
            InitDrag();
            _dragInited = true;
        }
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        CloseHint();
        if(canExecute)
            OneClickPointerUpEvent?.Invoke(_owner, Item);
        _timepressed = 0;
        
        // Cancels a pending DelayEnabling so the hint cannot appear after release.
        StopAllCoroutines();
        
        HideThis(false);
        
        // An armed drag is finished here, which clears _dragInited for any later OnEndDrag call.
        if (_dragInited)
        {
            OnEndDrag(eventData);
        }

        _dragInited = false;
    }

    private IEnumerator DelayEnabling()
    {
        // Adds frame time until more than 0.3 s has passed; _timepressed is reset only on pointer
        // up.
        while (_timepressed <= TimeLongClick)
        {
            _timepressed += Time.deltaTime;
            yield return new WaitForEndOfFrame();
        }

        // Cleared by a double click or by drag movement, which suppresses the hint.
        if (canExecute)
        {
            ShowHint();
        }
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        StopAllCoroutines();
    }
    
    public void InitDrag()
    {
        _dragStarted = false;
        _totalDragged = 0;
        _scrollDragCalculated = false;
        _cachedDelta = Vector2.zero;
    }
    
    private void HideThis(bool hide)
    {
        // Repeated calls with the same state are skipped, so the owner is told only on a change.
        if (_hided == hide)
            return;
        _hided = hide;
        _imageOfThis.color = !hide? Color.white : new Color(0f, 0, 0, 0);
        var txt = GetComponentInChildren<Text>();
        if(txt != null)
            txt.enabled = !hide;
        _owner.HideForDrag(hide);
    }
    


    public void OnBeginDrag(PointerEventData eventData)
    {
        
    }

    /// <summary>
    /// When no item drag is armed, movement goes to the ScrollRect. Otherwise it builds toward an
    /// item drag.
    /// </summary>
    public void OnDrag(PointerEventData eventData)
    {
        if (!_dragInited)
        {
            if (_scrollRect != null)
            {
                // Sends OnBeginDrag to the ScrollRect once, before the first forwarded OnDrag.
                if (_cachedDelta != Vector2.one)
                {
                    ScrollUseEvent?.Invoke(_owner, Item);
                    _scrollRect.OnBeginDrag(eventData);
                    _cachedDelta = Vector2.one;
                }
                ScrollUseEvent?.Invoke(_owner, Item);
                _scrollRect.OnDrag(eventData);
            }
            return;
        }
        
        _cachedDelta += eventData.delta;
        _totalDragged += eventData.delta.sqrMagnitude;
        // Example: a single 6 px move adds 36 and does not start a drag, while a 7 px move adds 49
        // and does.
        if (_totalDragged > 36f)
        {
            CloseHint();
            canExecute = false;
            
            if (_scrollRect != null)
            {
                if (!_scrollDragCalculated)
                {
                    _scrollDragCalculated = true;
                    // Angle from the press point to the current point, in degrees. Example: dx 2,
                    // dy 10 gives about 79°, which counts as mostly vertical, so the item drag is
                    // dropped and later movement scrolls.
                    var delta = Mathf.Atan2((eventData.position.y - _startPos.y), (eventData.position.x - _startPos.x))*Mathf.Rad2Deg;
                    var toAbsDelta = Mathf.Abs(delta);
                    if (toAbsDelta > 45 && toAbsDelta < 135)
                    {
                        _dragInited = false;
                        return;
                    }

                }
            }
            
            if (!_dragStarted)
            {
               // The clone is made once per drag under the SimpleUI root and keeps its world
               // position.
               _draggerObj = Instantiate(_imageOfThis.gameObject,
                   SimpleUI.SimpleUI.Instance.transform, true);

                DragStartedEvent?.Invoke(_owner,Item);

                _dragStarted = true;
            }
            
            
            HideThis(true);
            // The pointer's screen position is assigned directly as the clone's world position.
            _draggerObj.transform.position = eventData.position;
        }
        
        
    }

    /// <summary>
    /// If the object is disabled mid-drag, the clone is removed and a started drag is reported as
    /// ended without a hit.
    /// </summary>
    private void OnDisable()
    {
        if (_draggerObj != null)
        {
            Destroy(_draggerObj.gameObject);
            _dragInited = false;
            HideThis(false);
            if (_dragStarted)
            {
                DragEndedEvent?.Invoke(_owner);
                DragEndedNotHittedEvent?.Invoke(_owner);
            }
        }
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        // The clone is destroyed before any early return, so the scroll path never leaves one
        // behind.
        if (_draggerObj != null)
        {
            Destroy(_draggerObj.gameObject);
        }

        if (!_dragInited)
        {
            if (_scrollRect != null)
            {
                ScrollUseEvent?.Invoke(_owner, Item);
                _scrollRect.OnEndDrag(eventData);
            }
            return;
        }
        
        
        _dragInited = false;
        
        HideThis(false);
        
        if (_dragStarted)
        {
            DragEndedEvent?.Invoke(_owner);
            
            
            EventSystem.current.RaycastAll (eventData, results);
            // Keeps the hits that have an IGameItemReciever on themselves or a parent; the first
            // such hit receives the item.
            RaycastResult[] otherGraphics = results.Where(c => c.gameObject.GetComponentInParent<IGameItemReciever>() != null).ToArray();
            if (otherGraphics.Any())
            {
                if(DragEndHitted!=null)
                    DragEndHitted(Item, _owner, otherGraphics.First().gameObject.GetComponentInParent<IGameItemReciever>());
            }
            else
            {
                DragEndedNotHittedEvent?.Invoke(_owner);
            }
        }
    }

    public void Clear()
    {
        // Event subscriptions survive this; ClearEvents removes them.
        Item = null;
        _owner = null;
        _scrollRect = null;
    }

    public void ShowHint()
    {
        // The hint opens at the press position, with 0.6f passed through as given.
        SimpleUI.HintShower.HintView.ShowFor(Item, _lastClickedPos, 0.6f);
    }

    public void CloseHint()
    {
        SimpleUI.HintShower.HintView.Hide();
    }

    public void ClearEvents()
    {
        // Each event is emptied by removing every delegate in its invocation list from outside the
        // event.
        if(this.OneClickEvent!=null)
            foreach (var handle in OneClickEvent.GetInvocationList())
            {
                this.OneClickEvent -= (OneClick) handle;
            }
        
        if(this.OneClickPointerUpEvent!=null)
            foreach (var handle in OneClickPointerUpEvent.GetInvocationList())
            {
                this.OneClickPointerUpEvent -= (OneClickPointerUp) handle;
            }
        
        if(this.DoubleClickEvent!=null)
            foreach (var handle in DoubleClickEvent.GetInvocationList())
            {
                this.DoubleClickEvent -= (DoubleClick) handle;
            }
        
        if(this.DragEndedEvent!=null)
            foreach (var handle in DragEndedEvent.GetInvocationList())
            {
                this.DragEndedEvent -= (DragEnded) handle;
            }
        
        if(this.DragStartedEvent!=null)
            foreach (var handle in DragStartedEvent.GetInvocationList())
            {
                this.DragStartedEvent -= (DragStarted) handle;
            }
        
        
        if(this.DragEndHitted!=null)
            foreach (var handle in DragEndHitted.GetInvocationList())
            {
                this.DragEndHitted -= (DragEndHitted) handle;
            } 
        
        if(this.ScrollUseEvent!=null)
            foreach (var handle in ScrollUseEvent.GetInvocationList())
            {
                this.ScrollUseEvent -= (ScrollUsingEvent) handle;
            }
        
        if(this.DragEndedNotHittedEvent!=null)
            foreach (var handle in DragEndedNotHittedEvent.GetInvocationList())
            {
                this.DragEndedNotHittedEvent -= (DragEndedNotHitted) handle;
            }
    }

    public void BlockDrag(bool block)
    {
        _dragBlocked = block;
    }
}
