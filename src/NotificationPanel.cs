/*
 * Creates a NotificationManager from this panel's transform, window prefab and canvas scaler;
 * hiding does nothing.
 */
using UnityEngine;
using Zalvivo.Managers;

public class NotificationPanel : Zalvivo.UI.UIPanel
{
    public NotificationManager notMan;
    public GameObject windowPrefab;

    public override void Init()
    {
        notMan = new NotificationManager(transform, windowPrefab, gameObject.GetComponent<UnityEngine.UI.CanvasScaler>());
    }

    public override void Hide()
    {
    }
}
