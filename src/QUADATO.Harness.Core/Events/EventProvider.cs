using System.Collections.Generic;

namespace QUADATO.Harness.Core.Events
{
    /// <summary>
    /// Application-wide events by name: handlers register for a <see cref="NamedEvents"/> name and are
    /// called when the event is raised. "Before" handlers are called before an action and may cancel it.
    /// Used as <c>Singleton&lt;EventProvider&gt;.Instance</c>.
    /// </summary>
    public class EventProvider
    {
        private readonly Dictionary<NamedEvents, EPEventHandler> _handlers = new Dictionary<NamedEvents, EPEventHandler>();
        private readonly Dictionary<NamedEvents, EPCancelableEventHandler> _beforeHandlers = new Dictionary<NamedEvents, EPCancelableEventHandler>();
        private readonly object _lock = new object();

        /// <summary>
        /// Registers a handler of the event.
        /// </summary>
        public void Register(NamedEvents name, EPEventHandler handler)
        {
            lock (_lock)
            {
                EPEventHandler h;
                _handlers.TryGetValue(name, out h);
                _handlers[name] = h + handler;
            }
        }

        /// <summary>
        /// Removes a handler of the event.
        /// </summary>
        public void DeRegister(NamedEvents name, EPEventHandler handler)
        {
            lock (_lock)
            {
                EPEventHandler h;
                if (_handlers.TryGetValue(name, out h))
                    _handlers[name] = h - handler;
            }
        }

        /// <summary>
        /// Registers a handler called before the action of the event.
        /// </summary>
        public void RegisterBefore(NamedEvents name, EPCancelableEventHandler handler)
        {
            lock (_lock)
            {
                EPCancelableEventHandler h;
                _beforeHandlers.TryGetValue(name, out h);
                _beforeHandlers[name] = h + handler;
            }
        }

        /// <summary>
        /// Removes a handler called before the action of the event.
        /// </summary>
        public void DeRegisterBefore(NamedEvents name, EPCancelableEventHandler handler)
        {
            lock (_lock)
            {
                EPCancelableEventHandler h;
                if (_beforeHandlers.TryGetValue(name, out h))
                    _beforeHandlers[name] = h - handler;
            }
        }

        /// <summary>
        /// Raises the event: calls its handlers with the sender and no data.
        /// </summary>
        public void Invoke(NamedEvents name, object sender)
        {
            Invoke(name, sender, null);
        }

        /// <summary>
        /// Raises the event: calls its handlers with the sender and the data.
        /// </summary>
        public void Invoke(NamedEvents name, object sender, object data)
        {
            EPEventHandler h;
            lock (_lock)
            {
                _handlers.TryGetValue(name, out h);
            }
            h?.Invoke(sender, new EPEventArg(data));
        }

        /// <summary>
        /// Raises the event before its action: calls its before handlers with the sender and the data.
        /// </summary>
        /// <returns>True when a handler cancelled the action.</returns>
        public bool InvokeBefore(NamedEvents name, object sender, object data)
        {
            EPCancelableEventHandler h;
            lock (_lock)
            {
                _beforeHandlers.TryGetValue(name, out h);
            }
            EPCancelEventArg e = new EPCancelEventArg(data);
            h?.Invoke(sender, e);
            return e.Cancel;
        }
    }
}
