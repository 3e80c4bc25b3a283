using System;
using System.Collections.Generic;

namespace Ixberex
{
    /// <summary>
    /// In-game message bus reached as TSingleton&lt;EventSystem&gt;.S: handlers are registered per key
    /// (an enum value such as eUILevelMapMessage.SHOW_UI, kept by its int value) and Send calls
    /// every handler of that key with the extra parameters.
    /// </summary>
    public class EventSystem : TSingleton<EventSystem>
    {
        Dictionary<int, OnEvent> handlers = new Dictionary<int, OnEvent>();

        public void Register<T>(T key, OnEvent handler) where T : IConvertible
        {
            int id = key.ToInt32(null);
            OnEvent current;
            handlers.TryGetValue(id, out current);
            handlers[id] = current + handler;
        }

        public void UnRegister<T>(T key, OnEvent handler) where T : IConvertible
        {
            int id = key.ToInt32(null);
            OnEvent current;
            if (handlers.TryGetValue(id, out current))
            {
                current -= handler;
                if (current == null)
                {
                    handlers.Remove(id);
                }
                else
                {
                    handlers[id] = current;
                }
            }
        }

        /// <summary>
        /// Returns false when nobody listens to key.
        /// </summary>
        public bool Send<T>(T key, params object[] param) where T : IConvertible
        {
            int id = key.ToInt32(null);
            OnEvent current;
            if (handlers.TryGetValue(id, out current) && current != null)
            {
                current(id, param);
                return true;
            }
            return false;
        }
    }
}
