/*
 * A tutorial callout box that points an arrow at a target, which can be a world transform, a fixed
 * world position or a UI element. A CShowTextBox message picks a position calculator for the
 * target and activates the box. While selected, Update calls SetPosition every frame, which flips
 * the arrow, pivot and button when the target leaves the central 40% of the screen. Each show
 * raises count and each CAdvanceTutorial lowers it, and the box hides when count reaches zero.
 * World targets use modules, which must arrive through NSetupComplete first.
 */
using SollaVik;
using Zalvivo;
using Zalvivo.Data;
using Zalvivo.Grids;
using Zalvivo.Sim;
using UnityEngine;
using UnityEngine.UI;

namespace Zalvivo.UI
{
  [AddComponentMenu("Zalvivo/UI/Textbox")]
  public class Textbox : MonoBehaviour
  {
    public CanvasScaler scaler;
    public RectTransform square;
    public RectTransform arrow;
    public Text text;
    public Button button;

    private Transform targetWorld;
    private Vector3 targetWorldVector;
    private RectTransform targetUIElement;
    private bool selected;
    private RectTransform rt;
    private Rect bounds;
    private System.Func<Vector2> calculator;
    private Vector2 targetSize;
    private Text buttonLabel;
    private Canvas canvas;
    /// <summary>
    /// Outstanding show requests; the box stays visible until advances bring this back to zero.
    /// </summary>
    private int count;
    private ModuleRefs modules;
    private Vector2 screenOffset;

    void Awake()
    {
      rt = GetComponent<RectTransform>();
      selected = false;
      // Lets SetPosition run before any target has been chosen.
      calculator = NullCalculator;
      targetSize = Vector2.one;
      button.onClick.AddListener(OnButtonClick);
      foreach(Transform child in button.transform)
      {
        buttonLabel = child.GetComponent<Text>();

        if (buttonLabel != null)
          break;
      }
      Messenger.AddListener<CShowTextBox>(OnShowTextBox);
      Messenger.AddListener<CAdvanceTutorial>(OnAdvance);
      Messenger.AddListener<NLevelLoading>(OnLevelLoading);
      Messenger.AddListener<NSetupComplete>(OnSetupComplete);
      Messenger.AddListener<NLevelUnloading>(OnLevelUnloading);

      canvas = transform.parent.GetComponent<Canvas>();
      gameObject.SetActive(false);
    }

    void Start()
    {
      // Central band from 30% to 70% of the screen on each axis, in pixels; on a 1920-wide screen
      // x runs from 576 to 1344.
      bounds = new Rect(
          Screen.width * 0.3f,
          Screen.height * 0.3f,
          Screen.width * 0.4f,
          Screen.height * 0.4f);
    }

    void OnLevelUnloading(NLevelUnloading msg)
    {
      gameObject.SetActive(false);
    }

    void OnSetupComplete(NSetupComplete msg)
    {
      modules = msg.modules;
    }

    void OnLevelLoading(NLevelLoading msg)
    {
      selected = false;
      calculator = NullCalculator;
      gameObject.SetActive(false);
      count = 0;
    }

    void OnAdvance(CAdvanceTutorial msg) 
    {
      // With two shows pending, one advance takes count from 2 to 1 and the box stays visible.
      count -= 1;
      if (count > 0)
        return;
      count = 0;
      selected = false;
      calculator = NullCalculator;
      gameObject.SetActive(false);
    }

    void OnButtonClick()
    {
      Messenger.Dispatch(new NGUIButtonClick());
      Messenger.Dispatch(new CAdvanceTutorial());
    }

    void OnShowTextBox(CShowTextBox msg)
    {
      targetSize.x = 32;
      targetSize.y = 32;
      
      Point coord = Point.zero;
      screenOffset = msg.screenOffset;
      if (msg.uiElement != null)
      {
        targetUIElement = msg.uiElement;
        targetSize.x = targetUIElement.rect.width;
        targetSize.y = targetUIElement.rect.height;
        // Converts pixel size to reference canvas units, the same units the calculators return.
        targetSize = targetSize / scaler.scaleFactor;
        calculator = CalcTargetUIElementPos;
      }
      else
      {
        if (msg.entity != null)
        {
          targetWorld = msg.entity.GetGameObject().transform;
          calculator = CalcTargetWorldPos;
          // Grid coordinate of the target's x and z, used for the camera zoom message below.
          modules.level.Grid.ConvertWorldSpaceToReal(targetWorld.position.x, targetWorld.position.z, ref coord);
        }
        else
        {
          targetWorldVector = msg.targetVector;
          calculator = CalcTargetWorldVectorPos;
          modules.level.Grid.ConvertWorldSpaceToReal(targetWorldVector.x, targetWorldVector.z, ref coord);
        }

        CZoomToCoord zoomMsg = new CZoomToCoord();
        zoomMsg.coord = coord;
        zoomMsg.zoomLevel = CameraZoomLevel.NONE;
        Messenger.Dispatch(zoomMsg);
      }

      gameObject.SetActive(true);
      selected = true;
      SetPosition();
      text.text = msg.text;
      button.gameObject.SetActive(msg.showButton);
      buttonLabel.text = msg.buttonLabel;

      count += 1;

      Canvas.ForceUpdateCanvases();
    }

    private Vector2 CalcTargetWorldPos()
    {
      // Screen pixels divided by the scale factor give canvas units that match
      // rt.anchoredPosition.
      return (Vector2)Camera.main.WorldToScreenPoint(targetWorld.position) / scaler.scaleFactor;
    }

    private Vector2 CalcTargetWorldVectorPos()
    {
      return (Vector2)Camera.main.WorldToScreenPoint(targetWorldVector) / scaler.scaleFactor;
    }

    private Vector2 CalcTargetUIElementPos()
    {
      // Moves from the element's pivot to its centre; pivot (0,0) on a 100x40 rect gives an offset
      // of (50,20).
      Vector2 pivotOffset = new Vector2(0.5f - targetUIElement.pivot.x, 0.5f - targetUIElement.pivot.y);
      Vector2 pixelOffset = new Vector2(
          targetUIElement.rect.width * pivotOffset.x,
          targetUIElement.rect.height * pivotOffset.y);
      
      if(screenOffset != Vector2.zero)
      {
          // screenOffset is a fraction of the camera's pixel height.
          pixelOffset += screenOffset * Camera.main.pixelHeight;
      }
      return (Vector2)targetUIElement.position / scaler.scaleFactor + 
        pixelOffset;
    }

    void Update()
    {
      if (selected)
        SetPosition();
    }

    void SetPosition()
    {
      Vector2 targetScreenPos = calculator();
      Vector2 pivot = new Vector2(0.5f, 0);
      float angle = 0;
      Vector2 bounds = Vector2.zero;
      float arrowNormalizedWidth = arrow.rect.width / square.rect.width;
      float arrowWidthOffset = (1 - (arrowNormalizedWidth * 2 + 0.08f));

      // Converted back to pixels because the band rectangle is in pixels. Result is 1 when the
      // target is left or below the band and -1 when it is right or above.
      bounds = BoundsOffset(targetScreenPos * scaler.scaleFactor);
      // Target above the band (y=-1) gives 180 degrees the other way; beside it, x=1 gives -90 and
      // x=-1 gives 90.
      angle = Mathf.Clamp(bounds.y, -1, 0) * 180;
      if (bounds.y == 0)
        angle = bounds.x * -90;
      if (bounds.x != 0 && bounds.y == 0)
      {
        // Target left (x=1) gives pivot.x 0, target right gives 1, with the box vertically
        // centred.
        pivot.x = 1 - Mathf.Clamp(bounds.x, 0, 1);
        pivot.y = 0.5f;
      }
      else
      {
        if (bounds.x != 0)
          pivot.x = arrowWidthOffset - (bounds.x + 1) * 0.5f * (arrowWidthOffset) + arrowNormalizedWidth;
        // Target below (y=1) gives pivot.y 0; target above gives 1.04.
        if (bounds.y != 0)
          pivot.y = 1.04f - (bounds.y + 1) * 0.5f * 1.04f;
      }

      // A centred target is handled like one in the lower band, so the box is offset one target
      // height upward.
      if (bounds.y == 0 && bounds.x == 0)
        bounds.y = 1;

      if (button.gameObject.activeSelf)
      {
        RectTransform buttonRT = button.GetComponent<RectTransform>();
        float buttonYBounds = bounds.y;
        if (bounds.y == 0)
          buttonYBounds = bounds.x != 0 ? -0.5f : 1f;
        float buttonMul = Mathf.Sign(buttonYBounds);
        Vector3 buttonOffset = new Vector3(
          (0.5f - pivot.x) * square.rect.width,
          (buttonYBounds * square.rect.height + 5 * buttonMul + buttonRT.rect.height * buttonRT.pivot.y * buttonMul) * canvas.scaleFactor,
          0);
        // Scaled up by the parent canvas factor and down by the scaler factor.
        buttonOffset = buttonOffset / scaler.scaleFactor;
        button.transform.localPosition = buttonOffset;
      }
      arrow.rotation = Quaternion.Euler(0, 0, angle);
      arrow.localPosition = new Vector3(
        bounds.x * arrow.rect.size.x * -0.2f,
        bounds.y * arrow.rect.size.y * -0.3f,
        0);

      // Offsets the box by one target size in the chosen direction so it does not cover the
      // target.
      bounds.x *= targetSize.x;
      bounds.y *= targetSize.y;

      rt.anchoredPosition = targetScreenPos + bounds;
      square.pivot = pivot;
    }

    float XBoundsOffset(float x)
    {
      // Compares against the band rectangle field: -1 right of it, 1 left of or on its left edge,
      // 0 inside.
      if (x > bounds.x + bounds.width)
        return -1;
      if (x <= bounds.x)
        return 1;
      return 0;
    }

    float YBoundsOffset(float y)
    {
      if (y > bounds.y + bounds.height)
        return -1;
      if (y <= bounds.y)
        return 1;
      return 0;
    }

    Vector2 BoundsOffset(Vector2 coord)
    {
      Vector2 result;
      result.x = XBoundsOffset(coord.x);
      result.y = YBoundsOffset(coord.y);

      // When the target is outside on both axes, the axis with the smaller relative overshoot into
      // its margin is zeroed. On 1920x1080 at (1800,1000): x gives 456/576≈0.79 and y gives
      // 244/324≈0.75, so y is zeroed and the box goes beside the target.
      if (result.x != 0 && result.y != 0)
      {
        float xOvershoot =
          result.x < 0 ?
          (coord.x - (bounds.x + bounds.width)) / (Screen.width - (bounds.x + bounds.width)) :
          (bounds.x - coord.x) / (bounds.x);
        float yOvershoot =
          result.y < 0 ?
          (coord.y - (bounds.y + bounds.height)) / (Screen.height - (bounds.y + bounds.height)) :
          (bounds.y - coord.y) / (bounds.y);

        if (xOvershoot < yOvershoot)
          result.y = 0;
        else
          result.x = 0;
      }
      return result;
    }

    Vector2 NullCalculator()
    {
      return Vector2.zero;
    }
  }
}
