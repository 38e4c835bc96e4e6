/*
 * Represents a Dropbox backup target whose display Text is refreshed in the background from the
 * signed-in account's name and the target path. Attaching a configuration subscribes to its token
 * changes and starts a refresh. A later non-empty AccessToken or AccessSecret starts another
 * refresh, while clearing both resets Text to Name. The refresh blocks a BackgroundWorker thread
 * on the account request, adds or removes TextErrorMessage on the consistency object, and hands
 * the text or error back in RunWorkerCompleted.
 */
using System.ComponentModel;
using System.Windows.Forms;
using Net.Tortevik.Destination.Core;
using Dropbox.Api;
using Net.Tortevik.Destination.Utils;

namespace Net.Tortevik.Destination.Dropbox
{
    public sealed class DropboxDestination : BackupDestinationBase
    {
        #region ctor

        public DropboxDestination()
        {
            InitializeInstance(this);
            // One message instance per destination is reused: each refresh rewrites its Text and
            // either adds or removes it.
            TextErrorMessage = new DefaultConsistencyMessage("text:error:local-dst", ConsistencyType.Error, string.Empty, 1);
        }

        private static void InitializeInstance(DropboxDestination destination)
        {
            destination.Name = "Dropbox";
        }

        #endregion

        #region Destination implementation

        private string _text;
        public override string Text
        {
            get
            {
                return _text;
            }
            protected set
            {
                if (_text != value)
                {
                    _text = value;
                    RaisePropertyChanged("Text");
                }
            }
        }

        internal IConsistencyMessage TextErrorMessage;

        private string EvaluateText()
        {
            string text;
            // Without credentials no request is made and the not-set text is returned.
            if (!this.Configuration.ConfigurationInfo.IsSet)
            {
                text = Resources.LocalStrings.DropboxConfigurationNotSetText;
                return text;
            }

            var configurationInfo = this.Configuration.ConfigurationInfo as DropboxConfigurationInfo;
            // Both casts expect the Dropbox types; the path comes from the files object built by
            // CreateDestinationFiles.
            var files = this.Files as DropboxDestinationFiles;
            try
            {
                // Wait rethrows a failed request as an AggregateException, which the catch below
                // handles. The client is released when the account has been read.
                using (var client = new DropboxClient(configurationInfo.Configuration.AccessToken))
                {
                    var tAccount = client.Users.GetCurrentAccountAsync();
                    tAccount.Wait();
                    // A null account result gives an empty display name in the formatted text.
                    var displayName = tAccount?.Result != null ? tAccount.Result.Name.DisplayName : string.Empty;
                    var path = files.GetFullPath();
                    text = string.Format(Resources.LocalStrings.DropboxText01, displayName, path);

                    // A successful read clears the error text and withdraws the message.
                    TextErrorMessage.Text = string.Empty;
                    this.Consistency.PostRemoveConsistencyMessage(TextErrorMessage);
                }
            }
            catch (System.Exception x)
            {
                // Any failure shows the error hint and posts the message carrying the full
                // exception text.
                text = Resources.LocalStrings.ErrorHint;
                TextErrorMessage.Text = ExceptionTool.GetFullMessage(x);

                this.Consistency.PostAddConsistencyMessage(TextErrorMessage);
            }

            return text;
        }

        /// <summary>
        /// Sets IsBusy and a progress text on the calling thread, then evaluates the text on a
        /// worker thread; IsBusy is cleared only in RunWorkerCompleted.
        /// </summary>
        private void UpdateTextAsync()
        {
            IsBusy = true;

            var operation = new System.ComponentModel.BackgroundWorker()
            {
                WorkerSupportsCancellation = true
            };
            operation.DoWork += (object sender, DoWorkEventArgs args) =>
            {
                try
                {
                    args.Result = EvaluateText();
                }
                catch (System.Exception x)
                {
                    // An exception escaping EvaluateText is stored as the result instead of being
                    // thrown, so the completion handler finds it in args.Result rather than
                    // args.Error.
                    args.Result = x;
                }
            };
            operation.RunWorkerCompleted += (object sender, RunWorkerCompletedEventArgs args) =>
            {
                // The result is either an exception or the text. An exception sets the error hint
                // and ErrorText, while a string clears ErrorText and becomes Text.
                var error = args.Result as System.Exception;
                if (error != null)
                {
                    this.Text = Resources.LocalStrings.ErrorHint;
                    this.ErrorText = ExceptionTool.GetFullMessage(error);
                }
                else
                {
                    this.ErrorText = string.Empty;
                    var text = args.Result as string;
                    this.Text = text;
                }
                IsBusy = false;
            };

            // Set before the worker starts, so the progress text shows until the completion
            // handler replaces it.
            Text = Resources.LocalStrings.ConnectProgressMessage;
            operation.RunWorkerAsync();
        }

        public override string Name
        {
            get;
            protected set;
        }

        protected override IDestinationConnection CreateConnection()
        {
            return new DropboxDestinationConnection(this);
        }

        protected override IDestinationConsistency CreateConsistency()
        {
            return new DropboxDestinationConsistency(this);
        }

        protected override IDestinationFiles CreateDestinationFiles()
        {
            return new DropboxDestinationFiles(this);
        }

        protected override IDestinationTest CreateTest()
        {
            return new DropboxDestinationTest(this);
        }

        protected override void OnConfigurationChanging(IDestinationConfiguration configuration)
        {
            base.OnConfigurationChanging(configuration);
            // The handler is detached from the configuration passed in, so that configuration no
            // longer triggers refreshes.
            if (configuration != null)
            {
                configuration.PropertyChanged -= OnConfigurationPropertyChanged;
            }
        }

        protected override void OnConfigurationChanged(IDestinationConfiguration configuration)
        {
            base.OnConfigurationChanged(configuration);

            if (configuration != null)
            {
                configuration.PropertyChanged += OnConfigurationPropertyChanged;

                // Every attach starts a refresh, even without credentials; EvaluateText then
                // returns the not-set text.
                UpdateTextAsync();
            }
        }
        #endregion

        #region Implementation

        private void OnConfigurationPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "AccessToken" || e.PropertyName == "AccessSecret")
            {

                var configuration = sender as DropboxDestinationConfiguration;
                if (configuration != null)
                {
                    // Refreshes when either value is set, as IsSet counts them; otherwise the plain
                    // name is shown.
                    if (!string.IsNullOrEmpty(configuration.AccessToken) || !string.IsNullOrEmpty(configuration.AccessSecret))
                    {
                        UpdateTextAsync();
                    }
                    else
                    {
                        // With both values empty the destination shows its plain Name instead of
                        // querying the account.
                        this.Text = this.Name;
                    }
                }
                else
                {
                    this.Text = this.Name;
                }
            }
        }
        #endregion

        #region ErrorText

        private string _errorText;
        /// <summary>
        /// Holds the full message of an exception that escaped EvaluateText, or is empty after a
        /// successful refresh; a change raises an ErrorText property change.
        /// </summary>
        public string ErrorText
        {
            get
            {
                return _errorText;
            }
            private set
            {
                if (_errorText != value)
                {
                    _errorText = value;
                    RaisePropertyChanged("ErrorText");
                }
            }
        }

        #endregion
    }
}
