/*
 * Describes one consistency problem. Its code groups messages for removal, its type and priority
 * are fixed, and its text can be replaced after creation.
 */
namespace Net.Tortevik.Destination.Core
{
    /// <summary>
    /// One thing wrong with a destination's settings; a lower Priority is shown first.
    /// </summary>
    public interface IConsistencyMessage
    {
        string Code { get; }

        ConsistencyType Type { get; }

        string Text { get; set; }

        int Priority { get; }
    }

    public enum ConsistencyType
    {
        /// <summary>
        /// Error is the only type defined.
        /// </summary>
        Error
    }

    public class DefaultConsistencyMessage : IConsistencyMessage
    {
        public DefaultConsistencyMessage(string code, ConsistencyType type, string text, int priority)
        {
            Code = code;
            Type = type;
            Text = text;
            Priority = priority;
        }

        public string Code { get; private set; }

        public ConsistencyType Type { get; private set; }

        /// <summary>
        /// The only writable property, so the text can change without replacing the message in a
        /// list.
        /// </summary>
        public string Text { get; set; }

        public int Priority { get; private set; }
    }
}
