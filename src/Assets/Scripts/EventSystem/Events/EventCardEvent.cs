/*
 * Timeline event that announces an event card when initialized and triggers it when activated, in
 * both cases through messenger messages that carry this object and its timeline entry. Init must
 * run before Activate, because Activate reuses the entry that Init stored.
 */
using UnityEngine;
using Zalvivo.Events;
using SollaVik;
using Zalvivo;
using FullSerializer;
using Zalvivo.Interfaces;

namespace Assets.Scripts.EventSystem.Events
{
    [fsObject(MemberSerialization = fsMemberSerialization.OptIn)]
    public class EventCardEvent : EventBase
    {
        [UnityEngine.SerializeField]
        public int localizedTitle;

        [fsIgnore, HideInInspector]
        public string title;

        [UnityEngine.SerializeField]
        public string iconRef;

        [UnityEngine.SerializeField]
        public int localizedText;

        [fsIgnore, HideInInspector]
        public string text;

        private TimeLineEntry _entry;

        private IGameEntityBehaviour entity;

        public override void Init(ModuleRefs modules, TimeLineEntry entry)
        {
            base.Init(modules, entry);
            _entry = entry;

            CAddTimelineEventcard msg = new CAddTimelineEventcard();
            msg.evt = this;
            msg.entry = entry;
            Messenger.Dispatch(msg);

            // Title and text are set through callbacks from the localized ids instead of being
            // stored, which is why both are excluded from serialization.
            Loc.Get(localizedTitle, (string str) => { title = str; });

            Loc.Get(localizedText, (string str) => { text = str; });
        }

        public override void Activate()
        {
            CTriggerEventcard msg = new CTriggerEventcard();
            msg.evt = this;
            msg.entry = _entry;

            Messenger.Dispatch(msg);
        }
    }
}
