namespace JalveVio.Core.Events
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Hands each sent event to every registered responder and remembers the last event of each
    /// type. The newest instance is the one reached through Instance.
    /// </summary>
    public class EventsManager
    {
        public static EventsManager Instance { get; private set; }

        private readonly List<IEventResponder> responders = new List<IEventResponder>();
        private readonly Dictionary<Type, BaseEvent> lastSentEvents = new Dictionary<Type, BaseEvent>();

        public EventsManager()
        {
            Instance = this;
        }

        public void RegisterResponder(IEventResponder responder, bool register)
        {
            if (register)
            {
                if (!responders.Contains(responder))
                {
                    responders.Add(responder);
                }
            }
            else
            {
                responders.Remove(responder);
            }
        }

        public void SendEvent(BaseEvent baseEvent)
        {
            lastSentEvents[baseEvent.GetType()] = baseEvent;

            // A responder may register, deregister or send while handling, so a snapshot is
            // walked and responders removed meanwhile are skipped.
            foreach (IEventResponder responder in responders.ToArray())
            {
                if (responders.Contains(responder))
                {
                    responder.HandleEvent(baseEvent);
                }
            }
        }

        public T GetLastSentEvent<T>() where T : BaseEvent
        {
            lastSentEvents.TryGetValue(typeof(T), out BaseEvent lastEvent);
            return lastEvent as T;
        }
    }
}
