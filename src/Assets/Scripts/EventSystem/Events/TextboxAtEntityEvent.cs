/*
 * Two message-driven events act on the entity carried by the triggering message.
 * TextboxAtEntityEvent dispatches a CShowTextBox for that entity with the configured text and
 * optional button. NotificationAtEntityEvent dispatches a HAPPY entity notification with show set.
 * Both log an error when the message is not an IEntityMessage, and do nothing when its entity is
 * null.
 */
using Zalvivo;
using Zalvivo.Data;
using Zalvivo.Events;
using SollaVik;
using FullSerializer;
using FullInspector;

namespace Assets.Scripts.EventSystem.Events
{
    [fsObject(MemberSerialization = fsMemberSerialization.OptIn)]
    public class TextboxAtEntityEvent : MessageEventBase
    {
        [UnityEngine.SerializeField]
        [InspectorTextArea(50f)]
        public string text;

        [UnityEngine.SerializeField]
        public bool showButton;
        [UnityEngine.SerializeField]
        [InspectorShowIf("showButton")]
        public string buttonLabel;

        public override void Activate(Message msg)
        {
            if (!(msg is IEntityMessage))
            {
                D.Err("TextboxAtEntityEvent.Activate: Message is not of type IEntityMessage");
                return;
            }

            var entity = ((IEntityMessage) msg).entity;
            if (entity == null)
            {
                return;
            }

            // buttonLabel is sent even when showButton is false; the inspector only hides the
            // field in that case.
            SollaVik.Messenger.Dispatch(new CShowTextBox()
            {
                entity = entity,
                text = text,
                showButton = showButton,
                buttonLabel = buttonLabel
            });
        }
    }


    [fsObject(MemberSerialization = fsMemberSerialization.OptIn)]
    public class NotificationAtEntityEvent : MessageEventBase
    {
        public override void Activate(Message msg)
        {
            // Uses an as-cast in place of the is-check and cast above, giving the same outcome
            // with one type test.
            var entMsg = msg as IEntityMessage;
            if (entMsg == null)
            {
                D.Err("TextboxAtEntityEvent.Activate: Message is not of type IEntityMessage");
                return;
            }
            var entity = entMsg.entity;
            if (entity == null)
            {
                return;
            }
            Messenger.Dispatch(new NEntityNotification()
            {
                entity = entity,
                type = EntityNotificationType.HAPPY,
                show = true
            });
        }
    }
}
