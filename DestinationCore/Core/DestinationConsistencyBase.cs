/*
 * Keeps a locked list of consistency messages for one destination and raises ConsistencyChanged
 * whenever the list really changes. A subclass implements DoCheckConsistency and edits the list
 * through the protected helpers, which all go through ChangeMessages; outside code uses the Post
 * methods. CheckConsistency runs the check and then raises ConsistencyCheckComplete on the
 * caller's thread. CheckConsistencyAsync does the same on a thread-pool thread, so both events can
 * arrive from any thread.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Net.Tortevik.Destination.Core
{
    /// <summary>
    /// Checks a destination's settings and keeps the messages of what is wrong.
    /// </summary>
    public interface IDestinationConsistency
    {
        IEnumerable<IConsistencyMessage> Messages { get; }

        event EventHandler<ConsistencyChangedEventArgs> ConsistencyChanged;

        event EventHandler<EventArgs> ConsistencyCheckComplete;

        void CheckConsistency();

        void CheckConsistencyAsync();

        void PostAddConsistencyMessage(IConsistencyMessage message);

        void PostRemoveConsistencyMessage(IConsistencyMessage message);
    }

    public abstract class DestinationConsistencyBase : IDestinationConsistency
    {
        private readonly List<IConsistencyMessage> _messages = new List<IConsistencyMessage>();

        protected DestinationConsistencyBase(IBackupDestination destination)
        {
            Destination = destination;
        }

        public event EventHandler<ConsistencyChangedEventArgs> ConsistencyChanged;

        public event EventHandler<EventArgs> ConsistencyCheckComplete;

        protected IBackupDestination Destination { get; private set; }

        /// <summary>
        /// A copy, so it can be read while another thread changes the list.
        /// </summary>
        public IEnumerable<IConsistencyMessage> Messages
        {
            get
            {
                // The list itself is the lock object, both for readers and for ChangeMessages.
                lock (_messages)
                {
                    return _messages.ToArray();
                }
            }
        }

        public void CheckConsistency()
        {
            DoCheckConsistency();
            // Raised after every check, even when no message changed.
            var handler = ConsistencyCheckComplete;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        public void CheckConsistencyAsync()
        {
            // Returns at once with no task to wait on; overlapping calls run their checks
            // concurrently, serialized only at each list change.
            Task.Run(() => CheckConsistency());
        }

        public void PostAddConsistencyMessage(IConsistencyMessage message)
        {
            // Applied immediately on the calling thread.
            AddMessage(message);
        }

        public void PostRemoveConsistencyMessage(IConsistencyMessage message)
        {
            RemoveMessage(message);
        }

        protected abstract void DoCheckConsistency();

        protected void AddMessage(IConsistencyMessage message)
        {
            ChangeMessages(list =>
            {
                // Contains uses the message's Equals, so the same message added twice is stored
                // once and raises no second event.
                if (list.Contains(message))
                {
                    return false;
                }
                list.Add(message);
                return true;
            });
        }

        protected void RemoveMessage(IConsistencyMessage message)
        {
            ChangeMessages(list => list.Remove(message));
        }

        protected void RemoveMessages(string code)
        {
            // Removes every message with that code; the event fires only if at least one message
            // was removed.
            ChangeMessages(list => list.RemoveAll(x => x.Code == code) > 0);
        }

        protected void ClearMessages()
        {
            ChangeMessages(list =>
            {
                var any = list.Any();
                list.Clear();
                return any;
            });
        }

        /// <summary>
        /// Changes the list under its lock and raises ConsistencyChanged, outside the lock, only
        /// when the change did something.
        /// </summary>
        private void ChangeMessages(Func<List<IConsistencyMessage>, bool> change)
        {
            bool changed;
            lock (_messages)
            {
                changed = change(_messages);
            }
            // The handler runs after the lock is released, so listeners can read Messages or post
            // changes.
            var handler = ConsistencyChanged;
            if (changed && handler != null)
            {
                handler(this, new ConsistencyChangedEventArgs());
            }
        }
    }
}
