/*
 * Turns UI pointer callbacks into two simpler streams: clicks that fire only if the pointer stayed
 * near where it went down, and per-frame pan deltas while a drag is active. Positions come from
 * the first touch when any touch exists, and from the mouse otherwise, not from the event data.
 * Subscribers attach through the chainable OnClick and OnPan, which need Awake to have created the
 * events first.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;

public class PDataEvent : UnityEvent<PointerEventData>
{
}

public class PanEvent : UnityEvent<Vector2>
{
}

public class PointerHandler : MonoBehaviour, IPointerClickHandler, IDragHandler, IBeginDragHandler, IEndDragHandler, IPointerDownHandler
{
    private PDataEvent onClick;
    private PanEvent onPan;

    /// <summary>
    /// prevPos is the position last reported to pan listeners and curPos the latest one seen; their
    /// difference is the next pan delta.
    /// </summary>
    private Vector2 prevPos;
    private Vector2 curPos;

    private bool isDragging;

    private Vector2 downPos;

    private void Awake()
    {
        isDragging = false;
        onClick = new PDataEvent();
        onPan = new PanEvent();
    }

    public PointerHandler OnClick(UnityAction<PointerEventData> cb)
    {
        onClick.AddListener(cb);
        return this;
    }

    public PointerHandler OnPan(UnityAction<Vector2> cb)
    {
        onPan.AddListener(cb);
        return this;
    }

    public void OnBeginDrag(PointerEventData data)
    {
        // Starting both positions at the current point makes the first pan delta zero rather than
        // a jump from an older position.
        if (Input.touchCount == 0)
        {
            prevPos = Input.mousePosition;
            curPos = Input.mousePosition;
            isDragging = true;
        }
        else
        {
            Touch touch = Input.GetTouch(0);
            prevPos = touch.position;
            curPos = touch.position;
            isDragging = true;
        }
    }

    public void OnEndDrag(PointerEventData data)
    {
        if (Input.touchCount == 0)
        {
            prevPos = Input.mousePosition;
            curPos = Input.mousePosition;
            isDragging = false;
        }
        else
        {
            Touch touch = Input.GetTouch(0);
            prevPos = touch.position;
            curPos = touch.position;
            isDragging = false;
        }
    }

    public void OnDrag(PointerEventData data)
    {
        if (Input.touchCount == 0)
        {
            curPos = Input.mousePosition;
        }
        else
        {
            Touch touch = Input.GetTouch(0);
            curPos = touch.position;
        }
    }

    public void OnPointerDown(PointerEventData data)
    {
        // Also resets curPos, so a click with no drag in between measures zero movement.
        if (Input.touchCount == 0)
        {
            downPos = Input.mousePosition;
            curPos = Input.mousePosition;
        }
        else
        {
            Touch touch = Input.GetTouch(0);
            downPos = touch.position;
            curPos = touch.position;
        }
    }

    public void OnPointerClick(PointerEventData data)
    {
        // Movement of more than 10 pixels between the down point and the latest position drops the
        // click: down at (100,100) and latest at (108,106) is exactly 10 and still clicks.
        if ((curPos - downPos).magnitude > 10)
        {
            return;
        }
        onClick.Invoke(data);
    }

    private void Update()
    {
        // While dragging, a delta is sent every frame, zero if the pointer did not move, and
        // prevPos then catches up so each movement is reported once.
        if (!isDragging)
        {
            return;
        }
        onPan.Invoke(curPos - prevPos);
        prevPos = curPos;
    }
}
