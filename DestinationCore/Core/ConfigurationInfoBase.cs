/*
 * Tracks one configuration on behalf of a subclass. Assigning a different configuration first lets
 * the subclass detach from the old one and then attach to the new one. The subclass reports
 * through IsSet whether the settings are complete. IsSet raises PropertyChanged only on a real
 * change, and MaxFileSize is asked of the subclass on every read.
 */
using System.ComponentModel;

namespace Net.Tortevik.Destination.Core
{
    /// <summary>
    /// What a configuration tells of itself: whether it is set, and the largest file it takes.
    /// </summary>
    public interface IConfigurationInfo<out T> : INotifyPropertyChanged where T : IDestinationConfiguration
    {
        T Configuration { get; }

        bool IsSet { get; }

        long? MaxFileSize { get; }
    }

    public abstract class ConfigurationInfoBase<T> : IConfigurationInfo<T> where T : class, IDestinationConfiguration
    {
        private T _configuration;
        private bool _isSet;

        protected ConfigurationInfoBase(T configuration)
        {
            // SetConfiguration runs here, from the base constructor, before the derived
            // constructor body, so fields assigned in that body are not yet set when it is called.
            Configuration = configuration;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public T Configuration
        {
            get { return _configuration; }
            protected set
            {
                if (_configuration != value)
                {
                    // Null is neither dropped nor set, so neither hook ever receives null.
                    if (_configuration != null)
                    {
                        DropConfiguration(_configuration);
                    }
                    _configuration = value;
                    if (_configuration != null)
                    {
                        SetConfiguration(_configuration);
                    }
                }
            }
        }

        public bool IsSet
        {
            get { return _isSet; }
            protected set
            {
                if (_isSet != value)
                {
                    _isSet = value;
                    var handler = PropertyChanged;
                    if (handler != null)
                    {
                        handler(this, new PropertyChangedEventArgs("IsSet"));
                    }
                }
            }
        }

        public long? MaxFileSize
        {
            get { return DoGetMaxFileSize(); }
        }

        protected abstract void SetConfiguration(IDestinationConfiguration configuration);

        protected abstract void DropConfiguration(IDestinationConfiguration configuration);

        protected virtual long? DoGetMaxFileSize()
        {
            return null;
        }
    }
}
