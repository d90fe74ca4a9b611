/*
 * Queues notification messages and spawns one prefab for each message, chosen by its type.
 * QueueMessage enqueues the message and starts the MessagePump coroutine if none is running. The
 * pump waits a frame before each dequeue, instantiates the entry of listPrefabs at the message's
 * eType value, and calls Init. Init stores the type and hands the payload to the subclass's
 * implInit.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace NotifyMessage
{
    public class BaseNotifyMessage : MonoBehaviour
    {
        public eType type;

        public void Init(Message message)
        {
            type = message.type;
            this.implInit(message.data);
        }

        public virtual void implInit(object data)
        {
        }
    }

    public class EventMissionNotifyMessage : BaseNotifyMessage
    {
        [System.Serializable]
        public class Info
        {
            public EventMission.eMissionType type;
            public string message;
            public int count;
            public int goal;

            public Info(EventMission.BaseMission mission)
            {
                type = mission.type;
                count = mission.CurrentCount;
                goal = mission.GoalCount;
            }
        }

        public override void implInit(object data)
        {
            var mission = (EventMission.BaseMission)data;
        }
    }

    public class Message
    {
        public eType type;
        public object data;
        public Message(eType _type, object _data)
        {
            type = _type;
            data = _data;
        }
    }

    public class NotifyMessageManager : Singleton<NotifyMessageManager>
    {
        [HideInInspector]
        public Transform pivot;

        bool showingMessage = false;

        public List<BaseNotifyMessage> listPrefabs = new List<BaseNotifyMessage>();
        Queue<Message> messageQueue = new Queue<Message>();

        protected NotifyMessageManager()
        {
        }

        public void QueueMessage(Message message)
        {
            messageQueue.Enqueue(message);

            if (coroutineMessagePump == null)
            {
                coroutineMessagePump = StartCoroutine(MessagePump());
            }
        }

        Coroutine coroutineMessagePump = null;

        IEnumerator MessagePump()
        {
            while (messageQueue.Count > 0)
            {
                yield return null;
                Message msg = messageQueue.Dequeue();
                // listPrefabs must be ordered to match the eType values, because the integer value
                // of the type is used as the index.
                BaseNotifyMessage notiyMessage = GameObject.Instantiate<BaseNotifyMessage>(listPrefabs[(int)msg.type]).GetComponent<BaseNotifyMessage>();
                notiyMessage.Init(msg);
            }

            // Clearing the handle lets the next QueueMessage start a new pump. Messages queued
            // while the pump is running are handled by the same loop.
            coroutineMessagePump = null;
        }
    }
}
