// Replacement for GameFramework's event pool, written from its callers.
using System;
using System.Collections.Generic;

namespace GameFramework.Event
{
    public abstract class GameEventArgs : IReference
    {
        public abstract int Id { get; }

        public abstract void Clear();
    }

    public sealed class EventManager : GameFrameworkModule
    {
        private readonly Dictionary<int, List<EventHandler<GameEventArgs>>> m_Handlers = new Dictionary<int, List<EventHandler<GameEventArgs>>>();
        private readonly Queue<KeyValuePair<object, GameEventArgs>> m_Events = new Queue<KeyValuePair<object, GameEventArgs>>();

        // Dispatches before the other modules, so what they fire waits for the next frame.
        internal override int Priority
        {
            get { return 1; }
        }

        public bool Check(int id, EventHandler<GameEventArgs> handler)
        {
            return m_Handlers.TryGetValue(id, out List<EventHandler<GameEventArgs>> handlers) && handlers.Contains(handler);
        }

        /// <summary>
        /// Subscribing the same handler twice adds it twice in this stub; GameFramework's default
        /// event pool throws on a duplicate handler.
        /// </summary>
        public void Subscribe(int id, EventHandler<GameEventArgs> handler)
        {
            if (!m_Handlers.TryGetValue(id, out List<EventHandler<GameEventArgs>> handlers))
            {
                handlers = new List<EventHandler<GameEventArgs>>();
                m_Handlers.Add(id, handlers);
            }

            handlers.Add(handler);
        }

        public void Unsubscribe(int id, EventHandler<GameEventArgs> handler)
        {
            if (m_Handlers.TryGetValue(id, out List<EventHandler<GameEventArgs>> handlers))
            {
                handlers.Remove(handler);
            }
        }

        public void Fire(object sender, GameEventArgs e)
        {
            // Enqueues without a lock in this stub, while GameFramework locks its queue so events
            // can be fired from other threads.
            m_Events.Enqueue(new KeyValuePair<object, GameEventArgs>(sender, e));
        }

        internal override void Update(float elapseSeconds, float realElapseSeconds)
        {
            // Only events queued before this update; a throwing handler leaves the rest queued.
            for (int count = m_Events.Count; count > 0; count--)
            {
                KeyValuePair<object, GameEventArgs> item = m_Events.Dequeue();
                try
                {
                    if (m_Handlers.TryGetValue(item.Value.Id, out List<EventHandler<GameEventArgs>> handlers))
                    {
                        foreach (EventHandler<GameEventArgs> handler in handlers.ToArray())
                        {
                            handler(item.Key, item.Value);
                        }
                    }
                }
                finally
                {
                    ReferencePool.Release(item.Value);
                }
            }
        }

        internal override void Shutdown()
        {
            m_Handlers.Clear();
            m_Events.Clear();
        }
    }
}
