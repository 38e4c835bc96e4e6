/*
 * Gives a destination its parts on demand: the connection, consistency checker, file access, test
 * and logger are each made on first read and reused afterwards. Changing Configuration calls
 * OnConfigurationChanging with the old value, stores the new one, calls OnConfigurationChanged
 * with it, then raises PropertyChanged. Assigning the same reference does nothing. Name and Text
 * are left to subclasses.
 */
using System.ComponentModel;

namespace Net.Tortevik.Destination.Core
{
    /// <summary>
    /// Base of every destination: makes each part once and follows configuration changes.
    /// </summary>
    public abstract class BackupDestinationBase : IBackupDestination
    {
        private IDestinationConfiguration _configuration;
        private IDestinationConnection _connection;
        private IDestinationConsistency _consistency;
        private IDestinationFiles _files;
        private IDestinationTest _test;
        private DestinationLogger _logger;
        private bool _isBusy;

        public event PropertyChangedEventHandler PropertyChanged;

        public abstract string Name { get; protected set; }

        public abstract string Text { get; protected set; }

        public bool IsBusy
        {
            get { return _isBusy; }
            protected set
            {
                // Only a real change raises PropertyChanged, so setting IsBusy to its current
                // value is silent.
                if (_isBusy != value)
                {
                    _isBusy = value;
                    RaisePropertyChanged("IsBusy");
                }
            }
        }

        public IDestinationConfiguration Configuration
        {
            get { return _configuration; }
            set
            {
                if (_configuration != value)
                {
                    OnConfigurationChanging(_configuration);
                    _configuration = value;
                    OnConfigurationChanged(_configuration);
                    RaisePropertyChanged("Configuration");
                }
            }
        }

        public IDestinationConnection Connection
        {
            // The factory runs once per destination; later reads return the same instance, so
            // state kept in it lasts as long as the destination.
            get { return _connection ?? (_connection = CreateConnection()); }
        }

        public IDestinationConsistency Consistency
        {
            get { return _consistency ?? (_consistency = CreateConsistency()); }
        }

        public IDestinationFiles Files
        {
            get { return _files ?? (_files = CreateDestinationFiles()); }
        }

        public IDestinationTest Test
        {
            get { return _test ?? (_test = CreateTest()); }
        }

        public DestinationLogger Logger
        {
            // Unlike the other parts, the logger has no factory to override: it is always a
            // DestinationLogger built around this destination.
            get { return _logger ?? (_logger = new DestinationLogger(this)); }
        }

        public bool CheckExecution(out string message)
        {
            // Delegates to DoCheckExecution, which by default allows execution and returns an
            // empty message.
            return DoCheckExecution(out message);
        }

        protected virtual bool DoCheckExecution(out string message)
        {
            message = string.Empty;
            return true;
        }

        protected abstract IDestinationConnection CreateConnection();

        protected abstract IDestinationConsistency CreateConsistency();

        protected abstract IDestinationFiles CreateDestinationFiles();

        protected abstract IDestinationTest CreateTest();

        /// <summary>
        /// Receives the outgoing configuration, possibly null, while Configuration still returns
        /// it.
        /// </summary>
        protected virtual void OnConfigurationChanging(IDestinationConfiguration configuration)
        {
        }

        /// <summary>
        /// Receives the incoming configuration, possibly null, after it is stored but before
        /// PropertyChanged is raised.
        /// </summary>
        protected virtual void OnConfigurationChanged(IDestinationConfiguration configuration)
        {
        }

        protected void RaisePropertyChanged(string propertyName)
        {
            var handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
