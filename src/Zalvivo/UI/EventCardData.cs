/*
 * Bundles one timeline event card's event, its timeline entry and its on-screen mini card.
 */
using UnityEngine;
using Zalvivo.Events;
using Assets.Scripts.EventSystem.Events;


namespace Zalvivo.UI
{
	public class EventCardData {
		public EventCardEvent evt;
		public TimeLineEntry entry;
		public RectTransform miniCard;
		
		public EventCardData() {}
	}
}
