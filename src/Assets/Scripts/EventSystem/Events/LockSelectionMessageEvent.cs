/*
 * Message-driven form of LockSelectionEvent: it dispatches a CLimitEntitySelect listing only the
 * entity carried by the triggering message. A message that is not an IEntityMessage logs an error
 * and does nothing, and a null entity is ignored silently.
 */
using Zalvivo;
using Zalvivo.Data;
using Zalvivo.Events;
using SollaVik;
using FullSerializer;
using System.Collections.Generic;
using Zalvivo.Interfaces;

namespace Assets.Scripts.EventSystem.Events
{
    [fsObject(MemberSerialization = fsMemberSerialization.OptIn)]
    public class LockSelectionMessageEvent : MessageEventBase
    {
        public override void Activate(Message msg)
        {
            if (!(msg is IEntityMessage))
            {
                D.Err("TextboxAtEntityEvent.Activate: Message is not of type IEntityMessage");
                return;
            }
            var entity = ((IEntityMessage)msg).entity;
            if (entity == null)
            {
                return;
            }
            Messenger.Dispatch(new CLimitEntitySelect()
            {
                entities = new List<IGameEntityBehaviour>{ entity }
            });
        }
    }
}
