/*
 * Hosts the settings view that a configuration creates, wires one destination to it, and forwards
 * that destination's consistency events. Assigning Configuration tears down the previous view and
 * destination, builds the new view, and takes the view's destination or creates one. It then
 * re-checks consistency on every configuration property change. OK and Test first have the view
 * copy its fields into the configuration. OK then raises ConfirmConfiguration, while Test runs the
 * destination's test on a BackgroundWorker and reports the outcome through one of three events.
 * Cancel only asks a running test to stop.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using Net.Tortevik.Destination.Core;

namespace Net.Tortevik.Destination.CommonControls.Configuration
{
    /// <summary>
    /// Shows one configuration's own settings view with Test, OK and Cancel buttons, and passes on
    /// the consistency of its destination.
    /// </summary>
    public class ConfigurationControl : UserControl
    {
        public Button okButton;
        public Button cancelButton;
        public Button testButton;
        private readonly Panel _viewPanel;
        private IDestinationConfiguration _configuration;
        private IBackupDestination _destination;
        private Control _view;
        /// <summary>
        /// Set only while a test runs, so Cancel has a worker to signal.
        /// </summary>
        private BackgroundWorker _testWorker;

        public ConfigurationControl()
        {
            var layout = new TableLayoutPanel { Dock = DockStyle.Fill, AutoSize = true, ColumnCount = 1 };
            _viewPanel = new Panel { Dock = DockStyle.Fill, AutoSize = true };
            var buttons = new FlowLayoutPanel { Dock = DockStyle.Fill, AutoSize = true, FlowDirection = FlowDirection.RightToLeft };
            // DialogResult Cancel lets a modal hosting form close on this button; OK carries none,
            // so closing after OK is left to ConfirmConfiguration handlers.
            cancelButton = new Button { Name = "cancelButton", Text = "Cancel", DialogResult = DialogResult.Cancel };
            okButton = new Button { Name = "okButton", Text = "OK" };
            testButton = new Button { Name = "testButton", Text = "Test" };
            buttons.Controls.AddRange(new Control[] { cancelButton, okButton, testButton });
            layout.Controls.Add(_viewPanel, 0, 0);
            layout.Controls.Add(buttons, 0, 1);
            Controls.Add(layout);
            okButton.Click += OnOkClick;
            cancelButton.Click += (sender, e) => { if (_testWorker != null) _testWorker.CancelAsync(); };
            testButton.Click += (sender, e) => RunTest();
        }

        public int LicenseLevel { get; set; }

        public IBackupDestination Destination
        {
            get { return _destination; }
        }

        /// <summary>
        /// Shows the configuration's own view, and checks the consistency now and at each change.
        /// </summary>
        public IDestinationConfiguration Configuration
        {
            get { return _configuration; }
            set
            {
                // Reference comparison; reassigning the same configuration keeps the current view
                // and destination.
                if (_configuration == value)
                {
                    return;
                }
                if (_configuration != null)
                {
                    _configuration.PropertyChanged -= OnConfigurationPropertyChanged;
                }
                // Detaches the old destination's consistency events first.
                SetDestination(null);
                _viewPanel.Controls.Clear();
                if (_view != null)
                {
                    _view.Dispose();
                }
                _view = null;
                _configuration = value;
                if (_configuration == null)
                {
                    return;
                }
                // Requires a DestinationConfigurationBase; any other IDestinationConfiguration
                // throws InvalidCastException here.
                _view = ((DestinationConfigurationBase)_configuration).CreateControl();
                var view = _view as IConfigurationControl;
                if (view != null)
                {
                    view.LicenseLevel = LicenseLevel;
                    view.Configuration = _configuration;
                }
                _viewPanel.Controls.Add(_view);
                // The view's destination is used when it has one, so the view and this control
                // share a destination; otherwise the configuration creates a separate one.
                SetDestination(view != null && view.Destination != null ? view.Destination : _configuration.CreateDestination());
                _configuration.PropertyChanged += OnConfigurationPropertyChanged;
                // This runs on a thread-pool thread, so ConsistencyChanged and
                // ConsistencyCheckComplete are forwarded from that thread, not from the UI thread.
                _destination.Consistency.CheckConsistencyAsync();
            }
        }

        private void SetDestination(IBackupDestination destination)
        {
            if (_destination != null)
            {
                _destination.Consistency.ConsistencyChanged -= OnConsistencyChanged;
                _destination.Consistency.ConsistencyCheckComplete -= OnConsistencyCheckComplete;
            }
            _destination = destination;
            if (_destination != null)
            {
                _destination.Consistency.ConsistencyChanged += OnConsistencyChanged;
                _destination.Consistency.ConsistencyCheckComplete += OnConsistencyCheckComplete;
                // Forwards one change at once, so listeners refresh against the new destination's
                // messages without waiting for a check.
                OnConsistencyChanged(_destination.Consistency, new ConsistencyChangedEventArgs());
            }
        }

        private void OnConfigurationPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Each property change starts another asynchronous check, so several checks can run at
            // the same time.
            _destination.Consistency.CheckConsistencyAsync();
        }

        private void OnConsistencyChanged(object sender, ConsistencyChangedEventArgs e)
        {
            var handler = ConsistencyChanged;
            if (handler != null) handler(sender, e);
        }

        private void OnConsistencyCheckComplete(object sender, EventArgs e)
        {
            var handler = ConsistencyCheckComplete;
            if (handler != null) handler(sender, e);
        }

        /// <summary>
        /// Has the configuration's own view write what it shows into the configuration.
        /// </summary>
        private void UpdateConfiguration()
        {
            var view = _view as IConfigurationControl;
            if (view != null)
            {
                view.UpdateConfiguration();
            }
        }

        private void OnOkClick(object sender, EventArgs e)
        {
            UpdateConfiguration();
            var handler = ConfirmConfiguration;
            if (handler != null) handler(this, EventArgs.Empty);
        }

        /// <summary>
        /// Runs the destination's test off the UI thread; the result comes back as TestSuccess,
        /// TestException (sent by the test) or TestCancelled.
        /// </summary>
        public void RunTest()
        {
            // The test sees the view's current fields, not only what was last confirmed with OK.
            UpdateConfiguration();
            // Requires an assigned Configuration; with none, _destination is null and this throws.
            var test = _destination.Test;
            var worker = new BackgroundWorker { WorkerSupportsCancellation = true };
            worker.DoWork += (sender, e) =>
            {
                test.Run();
                // Cancellation is checked only after Run returns, so Cancel does not stop the test
                // itself; it only turns a finished run into TestCancelled.
                e.Cancel = worker.CancellationPending;
            };
            worker.RunWorkerCompleted += (sender, e) =>
            {
                // When the worker is started from the UI thread this runs there, which lets it
                // touch the button.
                _testWorker = null;
                testButton.Enabled = true;
                if (e.Cancelled)
                {
                    var handler = TestCancelled;
                    if (handler != null) handler(this, EventArgs.Empty);
                }
                else if (e.Error != null)
                {
                    var handler = TestException;
                    // The test object is the sender, and the exception thrown by Run is wrapped in
                    // the event arguments.
                    if (handler != null) handler(test, new DestinationExceptionEventArgs(e.Error));
                }
                else
                {
                    var handler = TestSuccess;
                    if (handler != null) handler(this, EventArgs.Empty);
                }
            };
            // Disabled until completion, so a second test cannot be started from the button while
            // one runs.
            testButton.Enabled = false;
            _testWorker = worker;
            worker.RunWorkerAsync();
        }

        public event EventHandler<EventArgs> ConfirmConfiguration;

        public event EventHandler<EventArgs> TestSuccess;

        public event EventHandler<DestinationExceptionEventArgs> TestException;

        public event EventHandler<EventArgs> TestCancelled;

        public event EventHandler<ConsistencyChangedEventArgs> ConsistencyChanged;

        public event EventHandler<EventArgs> ConsistencyCheckComplete;
    }
}
