using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

using DG.Tweening;

using Zalvivo;
using Zalvivo.Data;
using Zalvivo.Interfaces;
using Zalvivo.Managers;
using Zalvivo.Behaviours.Entities;

using SollaVik;


using Zalvivo.UI;

using Random = UnityEngine.Random;

public class NotificationWindow : UIBehaviour, ISelectHandler, IPointerClickHandler {

    private const float flashOnTime = 0.1f;
    private float flashOffTime = 1f;

    private const float _offscreenLimitTop = 50f; //text height
    private const float _offscreenLimitBottom = 25; //text height

    [HideInInspector]
    public IGameEntityBehaviour owner;

    public System.Action<NotificationWindow> OnHide;

    public Text textField;
    public Image icon;
    public Image coloredImage;
    public CanvasScaler canvasScaler;
    public RectTransform Rotation;
    public RectTransform Content;
    public RectOffset Padding;
    public EntityNotificationType notificationType;
    public CanvasGroup iconContainer;

    public RectTransform DefaultIcon;
    public RectTransform ProducerIcon;
    public RectTransform producerArrow;
    public RectTransform producerTextContainer;

    [SerializeField]
    private Text mainValueText;

    [SerializeField]
    private Text decimalValueText;

    [SerializeField]
    private Text noDecimalValueText;

    private IconVisualization currentIconViz;
    public IconVisualization iconOnly;
    public IconVisualization Progress;
    public IconVisualization ProgressWithIcon;

    public SelectBtn selectButton;


    //producer notification
    private float _hz = 50f;

    [SerializeField]
    private Image hzDisplay;

    private IGameEntityBehaviour producer;
    private bool isFlashing;
    private float nextOffTime;
    private float nextOnTime;
    private bool currentFlashState;

    private bool isProducing
    {
        get
        {
            if (owner.Data.Type.HasTag(EntityType.SWEDEN))
            {
                return (owner as SwedenBehaviour).Data.Production > 0;
            }
            return (owner as IProducer).Data.Production > 0;
        }
    }


    private CanvasGroup[] alphaGroups;

    private string[] powerOffTexts;

    protected override void Awake()
    {
        powerOffTexts = new string[9];
        Loc.Get(2017, (string str) => {
            powerOffTexts[0] = str;
        });
        Loc.Get(2018, (string str) =>
        {
            powerOffTexts[1] = str;
        });
        Loc.Get(2019, (string str) =>
        {
            powerOffTexts[2] = str;
        });
        Loc.Get(2020, (string str) =>
        {
            powerOffTexts[3] = str;
        });
        Loc.Get(2021, (string str) =>
        {
            powerOffTexts[4] = str;
        });
        Loc.Get(2022, (string str) =>
        {
            powerOffTexts[5] = str;
        });
        Loc.Get(2023, (string str) =>
        {
            powerOffTexts[6] = str;
        });
        Loc.Get(2024, (string str) =>
        {
            powerOffTexts[7] = str;
        });
        Loc.Get(2025, (string str) =>
        {
            powerOffTexts[8] = str;
        });
    }

    public void ReShow()
    {
        Messenger.Dispatch(new NNotificationShow() { entity=owner, type=notificationType, window=this});
    }

    public void Show(NotificationManager.NotificationSettings settings)
    {

        iconOnly.gameObject.SetActive(true);
        Progress.gameObject.SetActive(false);
        ProgressWithIcon.gameObject.SetActive(false);
        iconOnly.entity = null;
        Progress.entity = null;
        ProgressWithIcon.entity = null;

        notificationType = settings.type;


        selectButton.entity = owner;

        setupIconNotifiction(settings);

		if(notificationType == EntityNotificationType.PRODUCER) {
			DefaultIcon.gameObject.SetActive(false);
            ProducerIcon.gameObject.SetActive(true);
            Rotation.gameObject.SetActive(false);

			Messenger.AddListener<NHzUpdated>(OnUpdatedHz);
            Messenger.AddListener<NCircuitChanged>(OnCircuitChanged);
            Messenger.AddListener<NProductionChanged>(OnProductionChanged);

            iconOnly.icon.gameObject.SetActive(false);
            UpdateProducerDisplay();

            transform.SetAsLastSibling();
        }
        else {
            Messenger.AddListener<NDeselectedEntity>(OnDeSelect);
            Messenger.AddListener<NSelectedEntity>(OnSelectEntity);

            iconOnly.icon.gameObject.SetActive(true);
            DefaultIcon.gameObject.SetActive(true);

            ProducerIcon.gameObject.SetActive(false);
        }

        textField.text = settings.text;
        if(settings.type == EntityNotificationType.POWER_SHORTAGE) {
            textField.text = SelectPowerOffText();
        }

        Canvas.ForceUpdateCanvases();
        UpdatePosition();
        if (!open)
        {
            (transform as RectTransform).sizeDelta = Vector2.zero;
        }
        else
        {
            (transform as RectTransform).DOSizeDelta(Content.sizeDelta + new Vector2(Padding.horizontal, Padding.vertical), flashOnTime);
        }

        transform.localScale = Vector3.one;

		if(!gameObject.activeSelf) {

            Messenger.Dispatch(new NNotificationAppear() { entity=owner, type=notificationType, window=this});
            gameObject.SetActive(true);
        }

        alphaGroups = gameObject.GetComponentsInChildren<CanvasGroup>(true);
        Messenger.AddListener<NFocusedEntityChanged>(OnFocusChange);
        Messenger.AddListener<CSetNotificationIconAlpha>(OnSetIconAlpha);

        Messenger.AddListener<NDeletedEntity>(OnEntityDeleted);
    }

    public void Hide()
    {
        if (notificationType == EntityNotificationType.PRODUCER)
        {
            Messenger.RemoveListener<NHzUpdated>(OnUpdatedHz);
            Messenger.RemoveListener<NProductionChanged>(OnProductionChanged);
            Messenger.RemoveListener<NCircuitChanged>(OnCircuitChanged);
        }
        else
        {
            Messenger.RemoveListener<NSelectedEntity>(OnSelectEntity);
            Messenger.RemoveListener<NDeselectedEntity>(OnDeSelect);
        }
        Close();

        Messenger.RemoveListener<NFocusedEntityChanged>(OnFocusChange);
        Messenger.RemoveListener<CSetNotificationIconAlpha>(OnSetIconAlpha);

        Messenger.RemoveListener<NDeletedEntity>(OnEntityDeleted);
    }

    private void setupIconNotifiction(NotificationManager.NotificationSettings settings)
    {
        switch (settings.type)
        {
            case EntityNotificationType.BREAKDOWN:
            case EntityNotificationType.UNDER_CONSTRUCTION:
                currentIconViz = ProgressWithIcon;
                currentIconViz.Color = MonoSingleton<ColorManager>.instance.red;
                break;
            case EntityNotificationType.POWER_SHORTAGE:
                currentIconViz = Progress;
                currentIconViz.Color = MonoSingleton<ColorManager>.instance.blue;
                break;
            case EntityNotificationType.NOT_CONNECTED:
                currentIconViz = iconOnly;
                currentIconViz.Color = MonoSingleton<ColorManager>.instance.black;
                break;
            default:
                currentIconViz = iconOnly;
                currentIconViz.Color = settings.color;
                break;
        }

        

        currentIconViz.type = settings.type;

        currentIconViz.entity = owner;

        Rotation.gameObject.SetActive(true);

        iconOnly.gameObject.SetActive(false);
        Progress.gameObject.SetActive(false);
        ProgressWithIcon.gameObject.SetActive(false);
        currentIconViz.gameObject.SetActive(true);

        icon.sprite = settings.icon;
    }

    private float _offscreenLimitLeft
    {
        get {
            visibleAdjusterQuery.value = false;
            Messenger.Dispatch(visibleAdjusterQuery);
            return visibleAdjusterQuery.value ? 100 : 25;
        }
    }
    private float _offscreenLimitRight
    {
        get {
            visibleCableButtonsQuery.value = false;
            Messenger.Dispatch(visibleCableButtonsQuery);
            return visibleCableButtonsQuery.value ? 100 :25;
        }
    }
    private Rect offscreenLimit
    {
        get
        {
            return new Rect(
                _offscreenLimitLeft, _offscreenLimitBottom,
                Screen.width / canvasScaler.scaleFactor - _offscreenLimitLeft - _offscreenLimitRight, 
                Screen.height / canvasScaler.scaleFactor - _offscreenLimitBottom - _offscreenLimitTop
            );
        }
    }

    QVisibleCableButtons visibleCableButtonsQuery = new QVisibleCableButtons();
    QVisibleAdjuster visibleAdjusterQuery = new QVisibleAdjuster();

    private void UpdatePosition()
    {
        if (owner == null)
            return;

        Vector2 screenPos = (owner.NotificationAnchor == null ? Camera.main.WorldToScreenPoint(owner.GetGameObject().transform.position + (Vector3.up * 0.8f)) / canvasScaler.scaleFactor : Camera.main.WorldToScreenPoint(owner.NotificationAnchor.position) / canvasScaler.scaleFactor);
        screenPos += Vector2.up * _offscreenLimitBottom;
        Vector2 worldPos = Camera.main.WorldToScreenPoint(owner.GetGameObject().transform.position) / canvasScaler.scaleFactor;

        float angle = 0;

        bool isOutside = !offscreenLimit.Contains(screenPos);

		if (notificationType == EntityNotificationType.PRODUCER) {
			if(isOutside) {
                DefaultIcon.gameObject.SetActive(true);
                ProducerIcon.gameObject.SetActive(false);
                Rotation.gameObject.SetActive(true);
            }
            else {
                DefaultIcon.gameObject.SetActive(false);
                ProducerIcon.gameObject.SetActive(true);
                Rotation.gameObject.SetActive(false);
            }
        }

		if (isOutside)
        {
            Close();

            Vector2 arrowFocal = Rect.PointToNormalized(offscreenLimit, screenPos) * 2 - Vector2.one;
            Vector2 arrowPos = Rect.NormalizedToPoint(offscreenLimit, (arrowFocal + Vector2.one) / 2);

            Vector2 delta = worldPos - arrowPos;
            if (delta != Vector2.zero)
            {
                angle = Mathf.Atan2(delta.x, -delta.y);
            }

            screenPos = arrowPos;
            transform.localScale = Vector3.one * .6f;
			selectButton.enabled = false;
        }
        else
        {
            transform.localScale = Vector3.one;
            selectButton.enabled = true;
        }

        if (Rotation != null)
            Rotation.localRotation = Quaternion.Euler(0, 0, angle * Mathf.Rad2Deg);

        (transform as RectTransform).anchoredPosition = screenPos;
    }

    private void DoHide()
    {
        producer = null;
        gameObject.SetActive(false);
        Messenger.Dispatch(new NNotificationDisappear() { entity = owner, type = notificationType });

        iconOnly.entity = null;
        Progress.entity = null;
        ProgressWithIcon.entity = null;
        iconOnly.gameObject.SetActive(false);
        Progress.gameObject.SetActive(false);
        ProgressWithIcon.gameObject.SetActive(false);

    }

    void OnEntityDeleted(NDeletedEntity msg)
    {
        if (msg.entity == owner)
            Close();
    }


    void OnUpdatedHz(NHzUpdated msg)
    {
        UpdateProducerDisplay();
    }

    void OnProductionChanged(NProductionChanged msg)
    {
        UpdateProducerDisplay();
    }

    void OnCircuitChanged(NCircuitChanged msg)
    {
        UpdateProducerDisplay();
    }

    void UpdateProducerDisplay()
    {
        if (owner == null || !owner.Data.Type.HasTag(EntityType.PRODUCER))
        {
            return;
        }

        SetValueText();
        
        if (owner.Data.Type.HasTag(EntityType.SWEDEN))
        {
            Hz = (owner as SwedenBehaviour).Hz;
        }
        else
        {
            Hz = (owner as IProducer).Hz;
        }
    }

    void OnSetIconAlpha(CSetNotificationIconAlpha msg)
    {
        if (!msg.updateAll && msg.entity != owner)
        {
            return;
        }

        if (!msg.reset && msg.alpha > iconContainer.alpha)
        {
            return;
        }
        SetAlpha(msg.alpha);

#if UNITY_IOS || UNITY_ANDROID
        if (msg.alpha < 1)
        {
            iconContainer.blocksRaycasts = false;
            iconContainer.interactable = false;
            selectButton.GetComponent<Button>().interactable = false;
        }
        else
        {
            iconContainer.blocksRaycasts = true;
            iconContainer.interactable = true;
            selectButton.GetComponent<Button>().interactable = true;
        }
#endif
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        iconContainer.alpha = 1;
        iconContainer.blocksRaycasts = true;
        iconContainer.interactable = true;
#if UNITY_IOS || UNITY_ANDROID
        selectButton.GetComponent<Button>().interactable = true;
#endif
    }

    private void SetValueText()
    {
        float production = owner.Data.Type.HasTag(EntityType.SWEDEN) ? (owner as SwedenBehaviour).Data.PotentialProduction : (owner as IProducer).Data.PotentialProduction;
        string valuestring = (production / 10).ToString("0.0", System.Globalization.CultureInfo.InvariantCulture);
        string[] valuestringparts = valuestring.Split('.');
        string topValue = valuestringparts[0];
        string decimalValue = valuestringparts.Length > 1 ? valuestringparts[1] : "0";

        if ((topValue == "0" && decimalValue == "0") || topValue.Length > 1)
        { // Vis ikkje desimal
            decimalValueText.enabled = false;
            mainValueText.enabled = false;
            noDecimalValueText.enabled = true;
            noDecimalValueText.text = topValue;
        }
        else
        { // Vis desimal 
            noDecimalValueText.enabled = false;
            mainValueText.enabled = true;
            decimalValueText.enabled = true;
            mainValueText.text = topValue;
            decimalValueText.text = "," + decimalValue;
        }
    }

    public void SetAlpha(float alpha)
    {
        foreach (CanvasGroup group in alphaGroups)
        {
            group.alpha = alpha;
        }
    }

    void Update()
    {
        if (notificationType != EntityNotificationType.PRODUCER)
        {
            return;
        }

        if (producer == null)
        {
            producer = owner;
        }

        Color displayColor = HzMonitor.GetHzColor(_hz);
        bool producerOn = false;
        bool userEditable = false;
        if (owner.Data.Type.HasTag(EntityType.SWEDEN))
        {
            SwedenBehaviour swedenProducer = owner as SwedenBehaviour;
            producerOn = swedenProducer.Data.On;
            userEditable = swedenProducer.Data.UserEditable;
        }
        else
        {
            IProducer p = owner as IProducer;
            producerOn = p.Data.On;
            userEditable = p.Data.UserEditable;
        }

        if ((!isProducing || !producerOn) && !userEditable || displayColor == MonoSingleton<ColorManager>.instance.black)
        {
            hzDisplay.color = MonoSingleton<ColorManager>.instance.black;
            iconOnly.Color = MonoSingleton<ColorManager>.instance.black;
            isFlashing = false;

            return;
        }

        if (!isFlashing)
        {
            currentFlashState = false;
        }
        else if (nextOnTime < HyperTime.time)
        {
            currentFlashState = true;
            nextOnTime = HyperTime.time + flashOnTime + flashOffTime;
            nextOffTime = HyperTime.time + flashOnTime;

            Messenger.Dispatch(new NFlashingWarning() { owner = owner.GetGameObject() });
        }
        else if (nextOffTime < HyperTime.time)
        {
            currentFlashState = false;
            nextOnTime = HyperTime.time + flashOffTime;
            nextOffTime = HyperTime.time + flashOnTime + flashOffTime;
        }

        Color flashColor = currentFlashState ? MonoSingleton<ColorManager>.instance.redFlash : displayColor;
        hzDisplay.color = flashColor;
        iconOnly.Color = flashColor;
    }

    public float Hz
    {
        set
        {

            _hz = value;

            var status = HzMonitor.GetStatus(_hz);
            if (status != HzMonitor.HzBalanceStatus.Balanced)
            {
                isFlashing = true;

                float closeNessToBalanced = Mathf.Abs(_hz - HzMonitor.perfectHz) / (HzMonitor.maxHz - HzMonitor.perfectHz);

                flashOffTime = Mathf.Clamp((1-closeNessToBalanced) * PowerAdjuster.maxFlashOffTime, PowerAdjuster.minFlashOffTime, PowerAdjuster.maxFlashOffTime);
            }
            else
            {
                isFlashing = false;
            }

            if (_hz == 100)
            {
                producerArrow.gameObject.SetActive(false);
                producerTextContainer.anchoredPosition = new Vector2(0f, 0f);
            }
            else if (status == HzMonitor.HzBalanceStatus.Under)
            {
                producerArrow.gameObject.SetActive(true);
                producerTextContainer.anchoredPosition = new Vector2(-3.5f, 0f);
                producerArrow.localRotation = Quaternion.Euler(new Vector3(0, 0, 0));
            }
            else if (status == HzMonitor.HzBalanceStatus.Over)
            {
                producerTextContainer.anchoredPosition = new Vector2(-3.5f, 0f);
                producerArrow.gameObject.SetActive(true);
                producerArrow.localRotation = Quaternion.Euler(new Vector3(0, 0, 180f));
            }
            else
            {
                producerArrow.gameObject.SetActive(false);
                producerTextContainer.anchoredPosition = new Vector2(0f, 0f);
            }
        }
    }

    void OnSelectEntity(NSelectedEntity msg)
    {
        if (msg.entity != owner || msg.entity.Data.Type.GetBaseType() != EntityType.CONSUMER)
        {
            Close();
            return;
        }

        Open();
    }

    void OnDeSelect(NDeselectedEntity msg)
    {
        Close();
    }

    void OnFocusChange(NFocusedEntityChanged msg)
    {
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        EventSystem.current.SetSelectedGameObject(gameObject, eventData);
    }

    bool open;
    public void Open(System.Action onComplete=null)
    {
        (transform as RectTransform).DOSizeDelta(Content.sizeDelta + new Vector2(Padding.horizontal, Padding.vertical), .2f).OnComplete(() =>
        {
            if (onComplete != null)
                onComplete();
        });
        if (open)
        {
            return;
        }

        transform.SetAsLastSibling();
        Messenger.Dispatch(new NNotificationOpen() { entity = owner, type = notificationType });
        open = true;
    }
    public void Close()
    {
        if (!open)
        {
            if (OnHide != null)
            {
                OnHide(this);
                DoHide();
            }
            return;
        }
        Messenger.Dispatch(new NNotificationClose() { entity = owner, type = notificationType });
        (transform as RectTransform).DOSizeDelta(Vector2.zero, .2f).OnComplete(TweenComplete);
        open = false;
    }

    void TweenComplete()
    {
        if (OnHide != null)
        {
            OnHide(this);
            DoHide();
        }
    }

    public void OnSelect(BaseEventData eventData)
    {
    }

    void LateUpdate()
    {
        iconContainer.gameObject.SetActive(!EntityConstruction.HasConnectedIcon.Contains(owner));
        UpdatePosition();

        if (!open)
            return;

        if (EventSystem.current.currentSelectedGameObject == null
        || !EventSystem.current.currentSelectedGameObject.transform.IsChildOf(transform))
        {
            return;
        }

        EventSystem.current.SetSelectedGameObject(gameObject);
    }

    string SelectPowerOffText() {
        int textNb = Random.Range(0, powerOffTexts.Length);

        return powerOffTexts[textNb];
    }
}
