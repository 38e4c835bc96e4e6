namespace Net.Tortevik.Destination.Core
{
    /// <summary>
    /// The connection to a destination: active while open.
    /// </summary>
    public interface IDestinationConnection
    {
        bool IsActive { get; set; }
    }

    public abstract class DestinationConnectionBase : IDestinationConnection
    {
        private bool _isActive;

        protected DestinationConnectionBase(IBackupDestination destination)
        {
            Destination = destination;
        }

        protected IBackupDestination Destination { get; private set; }

        /// <summary>
        /// Opens on true and closes on false, only when the value changes; a failed open leaves
        /// the connection inactive.
        /// </summary>
        public bool IsActive
        {
            get { return _isActive; }
            set
            {
                if (_isActive != value)
                {
                    if (value)
                    {
                        OpenConnection();
                    }
                    else
                    {
                        CloseConnection();
                    }
                    _isActive = value;
                }
            }
        }

        protected abstract void OpenConnection();

        protected abstract void CloseConnection();
    }
}
