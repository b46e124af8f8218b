/*
 * Shows timeline event cards. Each added card gets a mini card placed across the screen by its
 * entry time, inside a container rebuilt on every level load. Triggering a card hides its mini
 * card, pauses HyperTime, and tweens a big card out from that spot while a dimming close button
 * fades in. Closing tweens the big card back toward the mini card, off below it, or to the last
 * broken-down entity with a camera zoom, and HyperTime restarts only when that move ends.
 * currentEventCard links trigger and close, so closing expects a card to have been triggered.
 */
using UnityEngine;
using System.Collections.Generic;
using Zalvivo.Events;
using SollaVik;
using UnityEngine.UI;
using DG.Tweening;

using Zalvivo.Data;
using Zalvivo.Interfaces;
using Assets.Scripts.EventSystem.Events;
namespace Zalvivo.UI
{
    public class EventCardWindow : MonoBehaviour {
	
	  /// <summary>
	  /// These message instances are reused for every dispatch.
	  /// </summary>
	  private NEventCardOpen eventCardOpen = new NEventCardOpen();
	  private NEventCardClose eventCardClose = new NEventCardClose();
	  private NEventCardClosed eventCardClosed = new NEventCardClosed();
	
		public LevelProgressBar progressBar;
		public GameObject minicardPrefab;
		public CanvasScaler canvasScaler;
		public RectTransform bigCard;
		public Button closeButton;
		public Image icon;
		public Text title;
		public Text body;
		/// <summary>
		/// Set when the triggered card has no icon; it selects the repair icon and the breakdown
		/// close path.
		/// </summary>
		private bool isBreakdownEvent = false;
		private EventCardData currentEventCard = null;
		public Image colorBackground;
		private List<EventCardData> eventCards;
		private GameObject miniContainer;
		private IGameEntityBehaviour lastBreakdownEntity;

		void  Start ()
        {
			closeButton.gameObject.SetActive(false);
            bigCard.gameObject.SetActive(false);

			Messenger.AddListener<NLevelUnloading>(OnLevelUnloading);
            Messenger.AddListener<NLevelBeforeLoading>(OnLevelLoading);
            Messenger.AddListener<CAddTimelineEventcard>(OnAddEventCard);
			Messenger.AddListener<CTriggerEventcard>(OnEventCardTrigger);
			Messenger.AddListener<NBreakDownEntity>(OnBreakDownEntity);
			Messenger.AddListener<CCloseEventCard>(OnCloseEventCard);
			// The container is built here too, so cards can be added before any level load.
			setupContainer();
	    }

		private void OnCloseEventCard(CCloseEventCard msg)
		{
			CloseEventTrigger ();
		}

        private void OnLevelLoading(NLevelBeforeLoading msg)
        {
            bigCard.gameObject.SetActive(false);
            closeButton.gameObject.SetActive(false);
            setupContainer();
        }

        private void OnLevelUnloading(NLevelUnloading msg)
        {
            bigCard.gameObject.SetActive(false);
            closeButton.gameObject.SetActive(false);
            if (miniContainer != null)
                GameObject.Destroy(miniContainer);
        }

        private void setupContainer(){
            
            // The list is replaced, so cards from the previous level are dropped along with their
            // container.
            eventCards = new List<EventCardData>();
            if (miniContainer != null)
                GameObject.Destroy(miniContainer);
            
            miniContainer = new GameObject();
            miniContainer.transform.SetParent(transform);
            miniContainer.name = "MiniCards";
            RectTransform containerRect = miniContainer.AddComponent<RectTransform>();
            containerRect.anchorMin = new Vector2(0.0f, 0.0f);
            containerRect.anchorMax = new Vector2(1.0f, 1.0f);
            containerRect.localScale = Vector3.one;
            containerRect.localPosition = Vector3.zero;
            containerRect.offsetMax = new Vector2(0.0f, 0.0f);
            containerRect.offsetMin = new Vector2(0.0f, 0.0f);
            containerRect.pivot = new Vector2(0.0f, 1.0f);
            // Moves the container two places earlier among the window's children, so later
            // siblings draw over the mini cards.
            containerRect.SetSiblingIndex(containerRect.GetSiblingIndex() - 2);
        }

		private void OnAddEventCard(CAddTimelineEventcard msg)
		{

			EventCardData card = new EventCardData ();
			card.evt = msg.evt;
			card.entry = msg.entry;
			GameObject go = Instantiate(minicardPrefab, Vector3.zero, Quaternion.identity);
			card.miniCard = go.GetComponent<RectTransform>();
			card.miniCard.SetParent(miniContainer.transform );
            card.miniCard.gameObject.SetActive(true);

            // Size and scale are copied from the prefab because SetParent keeps world placement
            // and can alter the local values.
            Vector2 deltaSize = minicardPrefab.GetComponent<RectTransform>().sizeDelta;
            card.miniCard.sizeDelta = deltaSize;

			card.miniCard.localScale = minicardPrefab.GetComponent<RectTransform>().localScale;


			// entry.time is read as a percentage of screen width: 50 places the card halfway
			// across.
			float scaledX = card.entry.time / 100.0f;
			
			// Screen pixels divided by scaleFactor give canvas units. Example: 1920 px wide,
			// scaleFactor 2 and time 25 give x = 960*0.25 - 6 = 234, with y at the full canvas
			// height.
			card.miniCard.anchoredPosition = new Vector2(Camera.main.pixelWidth / canvasScaler.scaleFactor * scaledX - (12 / canvasScaler.scaleFactor),   (Camera.main.pixelHeight / canvasScaler.scaleFactor));
			
			eventCards.Add(card);
		}

		private EventCardData findCard(EventCardEvent evt)
		{
			// Returns the first card whose event compares equal with ==, or null if none does.
			foreach (EventCardData card in eventCards) {
				if(card.evt == evt){
					return card;
				}
			}
			return null;
		}

		private void OnEventCardTrigger(CTriggerEventcard msg)
		{
			EventCardData card = findCard (msg.evt);
			if (card == null) {
				D.Err("Triggering a card that was not inited");
				return;
			}
			
			currentEventCard = card;
			card.miniCard.gameObject.SetActive(false);
			HyperTime.Pause();
			bigCard.gameObject.SetActive(true);
			title.text = card.evt.title;
			body.text = card.evt.text;

			// A card with a null or empty iconRef is treated as a breakdown card.
			isBreakdownEvent = card.evt.iconRef == null || card.evt.iconRef == string.Empty;
	
			if(isBreakdownEvent){
				icon.sprite = SpriteCacher.GetSprite("EventRepair");
			}else{
				icon.sprite = SpriteCacher.GetSprite(card.evt.iconRef);
			}

			// The card starts flipped, tilted and at 1/15 scale over its mini card, then tweens to
			// face front at full size. The rotation starts only after a 0.5 s delay.
			bigCard.localRotation = Quaternion.Euler (new Vector3 (0.0f, 180.0f, 30.0f));
			bigCard.localScale = Vector3.one / 15.0f;

			bigCard.position = currentEventCard.miniCard.position + new Vector3(12,15,0) / canvasScaler.scaleFactor;

			closeButton.gameObject.SetActive (true);
			closeButton.image.color = new Color (0.0f, 0.0f, 0.0f, 0.0f);

			bigCard.DOLocalRotate (Vector3.zero, 1.0f, RotateMode.Fast).SetEase (Ease.OutCirc).SetDelay (0.5f);
			bigCard.DOAnchorPos (Vector3.zero, 1.0f).SetEase (Ease.OutCirc);
			bigCard.DOScale (Vector3.one, 1.0f).SetEase (Ease.InOutSine);

			closeButton.interactable = false;
			// The button becomes clickable only when its 1.5 s fade ends, after the opening tweens
			// have finished.
			closeButton.image.DOColor (new Color (0.0f, 0.0f, 0.0f, 0.7f), 1.5f).OnComplete(MakeButtonInteractable);
			Messenger.Dispatch (eventCardOpen);
		}
		
		public void MakeButtonInteractable(){
			closeButton.interactable = true;
		}
		
		public void CloseEventTrigger ()
		{
			closeButton.interactable = false;
			
			closeButton.gameObject.SetActive (false);
			
			closeButton.image.DOColor (new Color (0.0f, 0.0f, 0.0f, 0.0f), 1.0f);
			
			// The default target is the mini card's spot, shrinking to zero scale.
			Vector3 tweenPos = currentEventCard.miniCard.position + new Vector3(12,15,0) / canvasScaler.scaleFactor;
			Vector3 tweenScale = Vector3.zero;
			// For a breakdown with a known entity, the card flies to the entity's screen point and
			// the camera is asked to zoom to its coordinate.
			if (isBreakdownEvent && lastBreakdownEntity != null) {
				tweenPos = Camera.main.WorldToScreenPoint(lastBreakdownEntity.GetGameObject().transform.position);
				CZoomToCoord zoomMsg = new CZoomToCoord();
				zoomMsg.coord = lastBreakdownEntity.Data.Coord;
				zoomMsg.zoomLevel = CameraZoomLevel.NONE;
				Messenger.Dispatch(zoomMsg);
			} else {


				// A repeating entry shrinks back to mini-card size and its mini card reappears in
				// StartTime; a non-repeating one shrinks to nothing while dropping 20 units.
				if(currentEventCard.entry.repeat){
					tweenScale = Vector3.one / 15.0f;
				}else{
					tweenPos += new Vector3 (0.0f, -20.0f, 0.0f);
				}
			}
			
			bigCard.DOLocalRotate(new Vector3 (0.0f, 180.0f, 30.0f), 1.0f, RotateMode.Fast).SetEase (Ease.InQuad);
			bigCard.DOScale (tweenScale, 1.0f).SetEase (Ease.InQuad);
			// StartTime runs only when the move completes, so time stays paused through the
			// closing animation.
			bigCard.DOMove (tweenPos, 1.0f).SetEase (Ease.InQuad).OnComplete (StartTime);
			Messenger.Dispatch (eventCardClose);
		}
		
		private void StartTime ()
		{
			if(currentEventCard.entry.repeat){
				currentEventCard.miniCard.gameObject.SetActive (true);
			}
			bigCard.gameObject.SetActive (false);
			
			HyperTime.Start ();
			Messenger.Dispatch (eventCardClosed);
		}

		private void OnBreakDownEntity(NBreakDownEntity msg)
		{
			// Remembers the most recent broken-down entity, which is used when a breakdown card
			// closes.
			lastBreakdownEntity = msg.entity;
		}
	}
}
