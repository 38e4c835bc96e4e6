/*
 * Lets the user pick a destination from a list and then reuses the same window to configure it,
 * returning the confirmed configuration through DialogResult.OK. Two child controls are created
 * lazily and swapped in and out of mainPanel, and Mode records which one is showing. Choosing a
 * list item creates a configuration, raises CreateConfiguration and switches to the configuration
 * view; upgrade requests open UpgradeUrl and trial requests are passed on to this form's
 * subscribers. Test and consistency events from the configuration control switch the status strip
 * between the warning label and the confirmed label. While the form is shown it listens to the
 * global job description and refreshes the list items when ExecutionMode changes.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Net.Tortevik.Destination.CommonControls.Configuration;
using Net.Tortevik.Destination.Core;

namespace DestinationsProvider.Controls
{
    public partial class DestinationSelectForm : Form
    {
        #region Private fields

        /// <summary>
        /// Designer title captured on load, so returning to the list can restore it after the
        /// configuration view has replaced Text.
        /// </summary>
        string _destinationsFormTitle;
        /// <summary>
        /// Backing field for the lazily built list control; it is created once and reused, so its
        /// event handlers are attached only once.
        /// </summary>
        DestinationSelectControl _destinationSelectControl;
        /// <summary>
        /// Backing field for the lazily built configuration control; it is reused across views, so
        /// its six handlers are attached only once.
        /// </summary>
        ConfigurationControl _configurationControl;
        /// <summary>
        /// Current job description; it is changed only through the JobDescription setter, which
        /// keeps the PropertyChanged subscription balanced.
        /// </summary>
        IJobDescription _jobDescription;

        #endregion Private fields

        #region Constructor
        /// <summary>
        /// Initializes a new instance of the <see cref="DestinationSelectForm"/> class.
        /// </summary>
        public DestinationSelectForm()
        {
            InitializeComponent();
        }
        #endregion Constructor

        #region Eventhandlers
        
        /// <summary>
        /// Text is read before anything changes it, then the list view is shown.
        /// </summary>
        private void DestinationSelectFormLoad(object sender, EventArgs e)
        {
            _destinationsFormTitle = this.Text;
            UpdateToDestinationList();
        }

        /// <summary>
        /// With no owner the form is centred on the working area of its screen. With an owner it is
        /// centred over the owner and moved down and right by 38 pixels for each owned form, so
        /// stacked dialogs cascade. Example: owner Left 100, Width 800, form Width 300, two owned
        /// forms gives Left 100 + 400 - 150 + 76 = 426.
        /// </summary>
        private static void SetToCenter(Form form)
        {
            if (form.Owner == null)
            {
                var rect = System.Windows.Forms.Screen.GetWorkingArea(form);
                form.Top = rect.Top + (rect.Height / 2) - (form.Height / 2);
                form.Left = rect.Left + (rect.Width / 2) - (form.Width / 2);
                return;
            }

            int delta = form.Owner.OwnedForms.Length * 38;
            var location = new Point(
                (form.Owner.Left + (form.Owner.Width / 2)) - (form.Width / 2) + delta,
                (form.Owner.Top + (form.Owner.Height / 2)) - (form.Height / 2) + delta);
            form.Location = location;
        }
        #endregion Eventhandlers

        #region Controls

        #region DestinationSelectControl

        /// <summary>
        /// Built on first access with the LicenseLevel value at that moment; later changes to
        /// LicenseLevel do not reach an already built control.
        /// </summary>
        protected DestinationSelectControl DestinationSelectControl
        {
            get
            {
                if (_destinationSelectControl == null)
                {
                    _destinationSelectControl = new DestinationSelectControl()
                    {
                        AutoSize = true,
                        AutoSizeMode = AutoSizeMode.GrowAndShrink,
                        Dock = DockStyle.Fill,
                        LicenseLevel = this.LicenseLevel
                    };
                    _destinationSelectControl.SelectDestinationMeta += new EventHandler<DestinationMetaEventArgs>(OnSelectDestinationMeta);
                    _destinationSelectControl.UpgradeProductMeta += new EventHandler<DestinationMetaEventArgs>(OnUpgradeProductMeta);
                    _destinationSelectControl.RequestTrialMode += new EventHandler<DestinationMetaEventArgs>(OnRequestTrialMode);
                }
                return _destinationSelectControl;
            }
        }
        /// <summary>
        /// The new configuration goes to CreateConfiguration subscribers before it is bound to
        /// ConfigurationControl and shown, and it also becomes the form's Configuration.
        /// </summary>
        private void OnSelectDestinationMeta(object sender, DestinationMetaEventArgs e)
        {
            var configuration = e.DestinationMeta.CreateConfiguration();
            RaiseCreateConfiguration(new DestinationConfigurationEventArgs(configuration));
            UpdateToDestinationConfiguration(configuration);
        }

        /// <summary>
        /// Opens UpgradeUrl through Process.Start; any exception, such as one from an unset URL, is
        /// shown as an error box titled with the form's current Text.
        /// </summary>
        private void OnUpgradeProductMeta(object sender, DestinationMetaEventArgs e)
        {
            try
            {
                Process.Start(this.UpgradeUrl);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Refreshes every list item; calling this builds the list control if it does not exist
        /// yet.
        /// </summary>
        public void UpdateMetaDatas()
        {
            this.DestinationSelectControl.UpdateMetaDatas();
        }
        #endregion DestinationSelectControl

        #region ConfigurationControl

        /// <summary>
        /// Gets the result configuration.
        /// </summary>
        /// <value>The configuration.</value>
        public IDestinationConfiguration Configuration
        {
            // Set when the configuration view opens and again when the user confirms, so it can
            // hold an unconfirmed configuration if the dialog is cancelled.
            get; private set;
        }

        /// <summary>
        /// Lazily built like the list control, reading LicenseLevel at first access, and wired to
        /// the confirm, test and consistency events.
        /// </summary>
        protected Net.Tortevik.Destination.CommonControls.Configuration.ConfigurationControl ConfigurationControl
        {
            get
            {
                if (_configurationControl == null)
                {
                    var control = new Net.Tortevik.Destination.CommonControls.Configuration.ConfigurationControl()
                    {
                        AutoSize = true,
                        AutoSizeMode = AutoSizeMode.GrowAndShrink,
                        Dock = DockStyle.Fill,
                        LicenseLevel = this.LicenseLevel
                    };
                    control.ConfirmConfiguration += new EventHandler<EventArgs>(OnConfirmConfiguration);
                    control.TestSuccess += new EventHandler<EventArgs>(OnTestSuccess);
                    control.TestException += new EventHandler<DestinationExceptionEventArgs>(OnTestException);
                    control.TestCancelled += new EventHandler<EventArgs>(OnTestCancelled);
                    control.ConsistencyChanged += new EventHandler<ConsistencyChangedEventArgs>(OnConsistencyChanged);
                    control.ConsistencyCheckComplete += new EventHandler<EventArgs>(OnConsistencyCheckComplete);
                    _configurationControl = control;
                }
                return _configurationControl;
            }
        }
        /// <summary>
        /// Setting DialogResult to OK closes a modal dialog, so the result is copied before that
        /// happens.
        /// </summary>
        private void OnConfirmConfiguration(object sender, EventArgs e)
        {
            this.Configuration = this.ConfigurationControl.Configuration;
            DialogResult = DialogResult.OK;
        }

        /// <summary>
        /// Clears the warning text, tooltip and Tag and shows only the confirmed label.
        /// </summary>
        private void OnTestSuccess(object sender, EventArgs e)
        {
            this.warningStatusLabel.Visible = false;
            this.warningStatusLabel.Text = string.Empty;
            this.warningStatusLabel.ToolTipText = this.warningStatusLabel.Text;
            this.warningStatusLabel.Tag = null;
            confirmedStatusLabel.Visible = true;
        }

        /// <summary>
        /// The message is filled in only when the sender implements IDestinationTest; otherwise the
        /// warning label shows whatever text it held before.
        /// </summary>
        private void OnTestException(object sender, DestinationExceptionEventArgs e)
        {
            this.confirmedStatusLabel.Visible = false;
            this.warningStatusLabel.Visible = true;
            var testSender = sender as IDestinationTest;
            if (testSender != null)
            {
                this.warningStatusLabel.Text = testSender.Result.Message;
                this.warningStatusLabel.ToolTipText = this.warningStatusLabel.Text;
                this.warningStatusLabel.Tag = string.Empty;
            }
        }

        private void OnTestCancelled(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Picks the message with the lowest Priority value; on a tie the earlier one stays.
        /// Example: priorities 2, 1, 1 select the first message with priority 1. No messages hides
        /// the warning, and a sender that is not an IDestinationConsistency is ignored.
        /// </summary>
        private void OnConsistencyChanged(object sender, ConsistencyChangedEventArgs e)
        {
            var consistency = sender as IDestinationConsistency;

            if (consistency != null)
            {
                IConsistencyMessage findMessage = null;
                foreach (var message in consistency.Messages)
                {
                    if (findMessage == null)
                    {
                        findMessage = message;
                        continue;
                    }

                    if (findMessage.Priority > message.Priority)
                    {
                        findMessage = message;
                    }
                }

                if (findMessage != null)
                {
                    ShowConsistencyMessage(findMessage);
                }
                else
                {
                    HideConsistencyMessage();
                }
            }
        }

        /// <summary>
        /// Invoke runs the update on the thread that owns the form's handle; the guard skips it
        /// once the form is disposed or being disposed, or before its handle exists, and any
        /// exception from Invoke is discarded.
        /// </summary>
        private void ShowConsistencyMessage(IConsistencyMessage message)
        {
            Action action = () =>
            {
                this.confirmedStatusLabel.Visible = false;
                this.warningStatusLabel.Visible = true;
                this.warningStatusLabel.Text = message.Text;
                this.warningStatusLabel.ToolTipText = message.Text;
            };
            try
            {
                if (!IsDisposed && !Disposing && IsHandleCreated)
                {
                    this.Invoke(action);
                }
            }
            catch (Exception)
            { }
        }

        /// <summary>
        /// Same guarded Invoke pattern as ShowConsistencyMessage, restoring the confirmed state.
        /// </summary>
        private void HideConsistencyMessage()
        {
            Action action = () =>
            {
                warningStatusLabel.Visible = false;
                warningStatusLabel.Text = string.Empty;
                warningStatusLabel.ToolTipText = string.Empty;
                confirmedStatusLabel.Visible = true;
            };
            try
            {
                if (!IsDisposed && !Disposing && IsHandleCreated)
                {
                    this.Invoke(action);
                }
            }
            catch (Exception)
            { }
        }

        /// <summary>
        /// Only clears the warning when the check ends with no messages; any remaining warning is
        /// left as OnConsistencyChanged set it.
        /// </summary>
        private void OnConsistencyCheckComplete(object sender, EventArgs e)
        {
            var consistency = sender as IDestinationConsistency;

            if (!consistency.Messages.Any())
            {
                HideConsistencyMessage();
            }
        }
        #endregion ConfigurationControl

        #endregion Controls

        #region Properties
        /// <summary>
        /// Gets the current selection mode of the form.
        /// </summary>
        protected SelectionMode Mode
        {
            get; private set;
        }
        #endregion Properties


        #region Procedures
        /// <summary>
        /// Updates to destination list.
        /// </summary>
        protected void UpdateToDestinationList()
        {
            // List mode hides the status strip, and it unbinds Accept and Cancel buttons so Enter
            // and Escape no longer reach configuration buttons. Clearing mainPanel removes the
            // configuration control but keeps the instance for reuse.
            SuspendLayout();
            statusStrip1.Visible = false;
            Cursor.Current = Cursors.WaitCursor;
            try
            {
                Mode = SelectionMode.DestinationList;
                mainPanel.Controls.Clear();
                mainPanel.Controls.Add(this.DestinationSelectControl);
                Text = _destinationsFormTitle;
                AcceptButton = null;
                CancelButton = null;
            }
            finally
            {
                ResumeLayout();
            }
        }

        /// <summary>
        /// The window title uses the configuration Title and falls back to Name when Title is null
        /// or empty. Enter and Escape are routed to the control's OK and Cancel buttons.
        /// </summary>
        protected void UpdateToDestinationConfiguration(IDestinationConfiguration configuration)
        {
            statusStrip1.Visible = true;
            SuspendLayout();
            try
            {
                mainPanel.Controls.Clear();
                Mode = SelectionMode.DestinationConfiguration;
                var c = this.ConfigurationControl;
                c.Configuration = configuration;
                this.Text = String.IsNullOrEmpty(configuration.Title) ? configuration.Name : configuration.Title;
                mainPanel.Controls.Add(c);
                c.Focus();
                this.AcceptButton = c.okButton;
                this.CancelButton =  c.cancelButton;
            }
            finally
            {
                ResumeLayout();
            }
            this.Configuration = configuration;
        }

        /// <summary>
        /// Occurs when the config for a destination is created.
        /// </summary>
        public event EventHandler<DestinationConfigurationEventArgs> CreateConfiguration;
        /// <summary>
        /// Raises the <see cref="CreateConfiguration"/> event.
        /// </summary>
        /// <param name="e">
        /// The <see cref="Net.Tortevik.Destination.Core.DestinationConfigurationEventArgs"/> instance to raise the event with.
        /// </param>
        protected void RaiseCreateConfiguration(DestinationConfigurationEventArgs e)
        {
            EventHandler<DestinationConfigurationEventArgs> handler = CreateConfiguration;

            if (handler != null) { handler(this, e); }
        }
        #endregion Procedures

        #region Events

        /// <summary>
        /// KeyPreview lets the form see Escape first, and Escape closes the form in either mode.
        /// </summary>
        private void DestinationSelectFormKeyUp(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Escape)
            {
                Close();
            }
        }

        /// <summary>
        /// Positioning happens on Shown, when size and owner are final; assigning JobDescription
        /// then subscribes to it and refreshes the list items.
        /// </summary>
        private void DestinationSelectFormShown(object sender, EventArgs e)
        {
            SetToCenter(this);
            JobDescription = GetGlobalJobDescription();
        }

        /// <summary>
        /// Setting null removes the PropertyChanged subscription from the job description when the
        /// form closes.
        /// </summary>
        private void DestinationSelectFormFormClosed(object sender, FormClosedEventArgs e)
        {
            JobDescription = null;
        }
        #endregion Events

        /// <summary>
        /// Passed to child controls only when they are first built, so set it before the form
        /// loads.
        /// </summary>
        public int LicenseLevel
        {
            get; set;
        }

        /// <summary>
        /// Target passed to Process.Start when an upgrade is requested.
        /// </summary>
        public string UpgradeUrl
        {
            get; set;
        }

        /// <summary>
        /// Passes the list control's trial request on to this form's own subscribers.
        /// </summary>
        private void OnRequestTrialMode(object sender, DestinationMetaEventArgs e)
        {
            RaiseRequestTrialMode(e);
        }

        /// <summary>
        /// Occurs when trial mode is requested for a destination.
        /// </summary>
        public event EventHandler<DestinationMetaEventArgs> RequestTrialMode;
        /// <summary>
        /// Raises the <see cref="RequestTrialMode"/> event.
        /// </summary>
        /// <param name="e">
        /// The <see cref="DestinationsProvider.Controls.DestinationMetaEventArgs"/> instance to raise the event with.
        /// </param>
        protected void RaiseRequestTrialMode(DestinationMetaEventArgs e)
        {
            EventHandler<DestinationMetaEventArgs> handler = RequestTrialMode;

            if (handler != null) { handler(this, e); }
        }

        /// <summary>
        /// The setter moves the PropertyChanged handler from the old instance to the new one and
        /// refreshes metadata only when the reference actually changes; assigning the same instance
        /// does nothing.
        /// </summary>
        protected IJobDescription JobDescription
        {
            get { return _jobDescription; }
            set
            {
                if (_jobDescription != value)
                {
                    if (_jobDescription != null)
                    {
                        _jobDescription.PropertyChanged -= new System.ComponentModel.PropertyChangedEventHandler(OnJobDescriptionPropertyChanged);
                    }
                    _jobDescription = value;
                    if (_jobDescription != null)
                    {
                        _jobDescription.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(OnJobDescriptionPropertyChanged);
                    }
                    UpdateMetaDatas();
                }
            }
        }

        /// <summary>
        /// Only ExecutionMode changes trigger a refresh; other property names are ignored.
        /// </summary>
        private void OnJobDescriptionPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "ExecutionMode")
            {
                UpdateMetaDatas();
            }
        }

        /// <summary>
        /// Returns null when no job description provider delegate is set on Destinations.
        /// </summary>
        private static IJobDescription GetGlobalJobDescription()
        {
            Func<IJobDescription> getJobDescription = Destinations.GetJobDescription;
            if (getJobDescription == null) return null;
            return getJobDescription();
        }

        #region Nested Types
        /// <summary>
        /// Defines the supported selection modes.
        /// </summary>
        protected enum SelectionMode
        {
            /// <summary>
            /// The list of available destinations is showing.
            /// </summary>
            DestinationList,
            /// <summary>
            /// ConfigurationControl is showing for the selected destination.
            /// </summary>
            DestinationConfiguration
        }
        #endregion Nested Types

    }
}
