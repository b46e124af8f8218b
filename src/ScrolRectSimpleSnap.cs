/*
 * Snaps a ScrollRect's vertical position to evenly spaced stops when the pointer is released; the
 * static Instance points to whichever instance woke last.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

[RequireComponent(typeof(ScrollRect))]
public class ScrolRectSimpleSnap : MonoBehaviour, IPointerUpHandler, IPointerDownHandler
{
    public int snapSteps = -1;

    private ScrollRect scrollRect;

    private static ScrolRectSimpleSnap self;

    /// <summary>
    /// True between pointer down and pointer up on this object.
    /// </summary>
    public bool isDragging;

    public static ScrolRectSimpleSnap Instance
    {
        get
        {
            return self;
        }
    }

    private void Awake()
    {
        scrollRect = GetComponent<ScrollRect>();
        self = this;
    }

    private void Snap()
    {
        // A step count of 0 or less turns snapping off; 0 would divide by zero.
        if (snapSteps <= 0)
        {
            return;
        }
        // Rounds to the nearest of snapSteps + 1 stops from 0 to 1: with 4 steps, 0.6 becomes
        // Round(2.4) / 4 = 0.5.
        float target = Mathf.Round(scrollRect.verticalNormalizedPosition * snapSteps) / snapSteps;
        scrollRect.verticalNormalizedPosition = target;
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        isDragging = true;
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        isDragging = false;
        Snap();
    }
}
