/*
 * Represents an S3 backup target. It names itself and builds the S3-specific connection,
 * consistency checker, file view and test objects on request. It keeps a display Text current by
 * recomputing it whenever a configuration is attached or any of its properties change, using the
 * configuration info's IsSet flag, Bucket and Path. Before a job runs, DoCheckExecution waits for
 * the job's active requests to drain and then checks the license level.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using Net.Tortevik.Destination.Core;
using Net.Tortevik.Destination.License;
using LicenseProvider = Net.Tortevik.Destination.License.LicenseProvider;
using S3Resources = Net.Tortevik.Destination.S3.Resources.LocalStrings;

namespace Net.Tortevik.Destination.S3
{
    public class S3Destination : BackupDestinationBase
    {
        private string _text;

        /// <summary>
        /// Minimum license level this destination needs. Both DoCheckExecution and the consistency
        /// checker compare the job's level against it.
        /// </summary>
        internal const int LicenseLevel = 2;

        /// <summary>
        /// Initializes a new instance of the <see cref="S3Destination"/> class.
        /// </summary>
        public S3Destination()
        {
            InitializeInstance(this);
        }

        private static void InitializeInstance(S3Destination destination)
        {
            destination.Name = "Amazon S3";
        }

        /// <summary>
        /// Gets a destination representation text
        /// </summary>
        public override string Text
        {
            get { return _text; }
            protected set
            {
                // Only a real change raises the notification, so recomputing the same text on
                // every property edit does not flood listeners.
                if (_text != value)
                {
                    _text = value;
                    RaisePropertyChanged("Text");
                }
            }
        }

        private string EvaluateText()
        {
            var configuration = Configuration as S3DestinationConfiguration;
            if (configuration != null)
            {
                // There are three outcomes. An unset configuration shows the localized not-set
                // message. Bucket "b" with Path "p" gives "S3: b: p". Bucket "b" with an empty
                // Path gives "S3: b".
                return !configuration.ConfigurationInfo.IsSet ? S3Resources.ConfigurationNotSetMessage
                      : !String.IsNullOrEmpty(configuration.Path) ? String.Format("S3: {0}: {1}", configuration.Bucket, configuration.Path)
                      : String.Format("S3: {0}", configuration.Bucket);
            }
            // A configuration of another type, or no configuration, gives an empty text.
            return String.Empty;
        }

        /// <summary>
        /// Gets a name of the destination
        /// </summary>
        public override string Name{get; protected set;}

        /// <summary>
        /// Creates a new destination connection
        /// </summary>
        protected override IDestinationConnection CreateConnection()
        {
            return new S3DestinationConnection(this);
        }

        /// <summary>
        /// Creates a destination consistency checker
        /// </summary>
        protected override IDestinationConsistency CreateConsistency()
        {
            return new S3DestinationConsistency(this);
        }

        /// <summary>
        /// Creates a destination files information
        /// </summary>
        protected override IDestinationFiles CreateDestinationFiles()
        {
            return new S3DestinationFiles(this);
        }

        /// <summary>
        /// Creates a destination test mechanism
        /// </summary>
        protected override IDestinationTest CreateTest()
        {
            return new S3DestinationTest(this);
        }

        /// <summary>
        /// Validates payment level
        /// </summary>
        protected override bool DoCheckExecution(out string message)
        {
            var jobDescription = Configuration.JobDescription;
            // Blocks the calling thread, polling every 250 ms, until the job has no active
            // requests; there is no upper bound on the wait.
            while (jobDescription.ActiveRequests.Any())
            {
                Thread.Sleep(250);
            }
            // The level is compared only in the mode that requires a license; in any other
            // execution mode the check passes.
            if (jobDescription.ExecutionMode == ApplicationExecutionMode.RequireLicense && jobDescription.LicenseLevel < LicenseLevel)
            {
                // The message names the required license level and the job's upgrade link, so the
                // user can see what is needed.
                message = string.Format(S3Resources.LicenseErrorMessage0Upgrade1, LicenseProvider.GetLicenseName(LicenseLevel), jobDescription.UpgradeUrl);
                return false;
            }

            message = string.Empty;
            return true;
        }

        /// <summary>
        /// Called when the configuration is about to be changed by destination
        /// </summary>
        protected override void OnConfigurationChanging(IDestinationConfiguration configuration)
        {
            base.OnConfigurationChanging(configuration);
            // The handler added in OnConfigurationChanged is removed here from the configuration
            // passed in, so each subscription made on attach is matched by one removal.
            if (configuration != null)
            {
                ((INotifyPropertyChanged)configuration).PropertyChanged -= OnConfigurationPropertyChanged;
            }
        }

        /// <summary>
        /// Called when the configuration is changed by destination
        /// </summary>
        protected override void OnConfigurationChanged(IDestinationConfiguration configuration)
        {
            base.OnConfigurationChanged(configuration);
            if (configuration != null)
            {
                ((INotifyPropertyChanged)configuration).PropertyChanged += OnConfigurationPropertyChanged;
                // Text is computed once right away, because no property change fires until the
                // next edit.
                Text = EvaluateText();
            }
        }

        private void OnConfigurationPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Any property change recomputes Text; the setter suppresses the notification when the
            // result is unchanged.
            Text = EvaluateText();
        }
    }
}
