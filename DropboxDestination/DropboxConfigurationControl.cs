/*
 * Hosts the Dropbox settings page. Assigning Configuration binds the cleanup control to the
 * configuration's KeepInfo, listens for token changes and creates a destination. Setting that
 * destination then picks which authorization view fills the panel beside the status image. The
 * auth views are built lazily on first access and swapped in through CurrentAuthControl.
 * AuthorizeControl is shown while no access token is stored, and ProfileControl once one is.
 * Entering an authorization code exchanges it for an access token off the UI thread, writes the
 * token into the configuration and reruns the consistency check.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using Dropbox.Api;
using Net.Tortevik.Destination.Core;
using Net.Tortevik.Destination.CommonControls.Configuration;
using Net.Tortevik.Destination.Dropbox.Business;
using Net.Tortevik.Destination.Dropbox.Controls;

namespace Net.Tortevik.Destination.Dropbox
{
    /// <summary>
    /// Implements IConfigurationControl so the host drives it through Configuration;
    /// OnWaitAuthorization calls Invoke, so the control's handle must exist before a code is
    /// entered.
    /// </summary>
    public class DropboxConfigurationControl : UserControl, IConfigurationControl
    {
        #region ctor

        public DropboxConfigurationControl()
        {
            InitializeComponent();
        }

        #endregion

        #region IConfigurationControl implementation

        private IDestinationConfiguration _configuration;
        public IDestinationConfiguration Configuration
        {
            get
            {
                return _configuration;
            }
            set
            {
                // Reassigning the same instance does nothing, so a configuration never gets the
                // handler attached twice.
                if (_configuration != value)
                {
                    // The outgoing configuration loses its handler and the cleanup control drops
                    // its KeepInfo before the new one is attached.
                    if (_configuration != null)
                    {
                        _configuration.PropertyChanged -= OnConfigurationPropertyChanged;
                        UnbindConfiguration();
                    }
                    _configuration = value;
                    if (_configuration != null)
                    {
                        _configuration.PropertyChanged += OnConfigurationPropertyChanged;
                        // The cast yields null for any other configuration type, and
                        // BindConfiguration would then fail reading KeepInfo, so a
                        // DropboxDestinationConfiguration is required here.
                        var configuration = _configuration as DropboxDestinationConfiguration;
                        BindConfiguration(configuration);
                        // Each assignment creates a fresh destination through the configuration,
                        // and the Destination setter then refreshes the auth view for it.
                        this.Destination = _configuration.CreateDestination();
                        return;
                    }
                    // Clearing the configuration clears the destination; the Destination setter
                    // does nothing further for null.
                    this.Destination = null;
                }
            }
        }

        private IBackupDestination _destination;
        public IBackupDestination Destination
        {
            get
            {
                return _destination;
            }
            // Private, so the destination only changes as a consequence of assigning
            // Configuration.
            private set
            {
                if (_destination != value)
                {
                    if (_destination != null)
                    {
                        DropDestination();
                    }
                    _destination = value;
                    if (_destination != null)
                    {
                        SetDestination(_destination);
                    }
                }
            }
        }

        public void UpdateConfiguration()
        {
        }

        public int LicenseLevel
        {
            get;
            set;
        }

        #endregion

        #region Implementation

        /// <summary>
        /// Chooses the auth view for the new destination first, then updates the other views
        /// through their fields, so views that have not been created are not built by these lines.
        /// </summary>
        private void SetDestination(IBackupDestination destination)
        {
            var dropboxDestination = destination as DropboxDestination;
            InitializeDestinationView(dropboxDestination);
            if (_profileControl != null) _profileControl.Destination = dropboxDestination;
            _authorizeControl?.UpdateData();
            _waitingAuthorizationControl?.UpdateData();
        }

        private void DropDestination()
        {
        }

        private void InitializeDestinationView(DropboxDestination destination)
        {
            // Any message with code "auth:error:local" is removed first, so showing the view again
            // starts without it.
            var errorMessage = destination.Consistency.Messages.FirstOrDefault(x => x.Code == "auth:error:local");
            if (errorMessage != null)
            {
                destination.Consistency.PostRemoveConsistencyMessage(errorMessage);
            }

            var connection = destination.Connection;
            var configuration = destination.Configuration as DropboxDestinationConfiguration;
            // A missing or empty access token, or a configuration of another type, leads to the
            // authorize view; any stored token shows the profile view.
            if (configuration == null || string.IsNullOrEmpty(configuration.AccessToken))
            {
                CurrentAuthControl = AuthorizeControl;
            }
            else
            {
                CurrentAuthControl = ProfileControl;
            }
            // The check is started but not awaited here, so consistency messages may update after
            // this method returns.
            destination.Consistency.CheckConsistencyAsync();
        }

        private void BindConfiguration(DropboxDestinationConfiguration configuration)
        {
            // UnbindConfiguration sets KeepInfo back to null when the configuration is replaced.
            cleanupConfigControl1.KeepInfo = configuration.KeepInfo;
        }

        private void UnbindConfiguration()
        {
            cleanupConfigControl1.KeepInfo = null;
        }

        private void OnConfigurationPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only token changes start a new consistency check on the current destination; every
            // other property change is ignored here.
            if (e.PropertyName == "AccessToken" || e.PropertyName == "AccessSecret")
            {
                this.Destination.Consistency.CheckConsistencyAsync();
            }
        }

        #endregion

        #region Auth controls

        private Control _currentAuthControl;
        protected Control CurrentAuthControl
        {
            get
            {
                return _currentAuthControl;
            }
            set
            {
                // The old view is removed from authPanel and the new one goes into column 1, row
                // 0, beside the status image in column 0; layout is suspended so the panel reflows
                // only once.
                if (_currentAuthControl != value)
                {
                    this.SuspendLayout();
                    if (_currentAuthControl != null)
                    {
                        authPanel.Controls.Remove(_currentAuthControl);
                    }
                    _currentAuthControl = value;
                    if (_currentAuthControl != null)
                    {
                        authPanel.Controls.Add(_currentAuthControl, 1, 0);
                        _currentAuthControl.Dock = DockStyle.Fill;
                    }
                    this.ResumeLayout();
                }
                // Runs even when the value is unchanged, so assigning the same view still
                // refreshes the image.
                UpdateStatusImage();
            }
        }

        private void UpdateStatusImage()
        {
            var control = CurrentAuthControl;
            // Reading these properties can build views that do not exist yet, because each getter
            // creates its control on first access. A match sets the Dropbox image; any other
            // control, null included, leaves the image as it was.
            if (control == AuthorizeControl || control == ProfileControl || control == WaitingAuthorizationControl)
            {
                statusPictureBox.Image = Properties.Resources.dropbox_100;
            }
        }

        private AuthorizeControl _authorizeControl;
        protected AuthorizeControl AuthorizeControl
        {
            get
            {
                // Created once. Its job-description callback reads the current destination on
                // every call, so it follows later destination changes and yields null before a
                // destination exists.
                if (_authorizeControl == null)
                {
                    var control = new AuthorizeControl()
                    {
                        OnGetJobDescription = () =>
                        {
                            var destination = this.Destination;
                            if (destination == null)
                            {
                                return null;
                            }
                            return destination.Configuration.JobDescription;
                        }
                    };
                    // AppAuthorization switches straight to the profile view, while
                    // WaitAuthorization asks the user to enter a code.
                    control.AppAuthorization += OnAppAuthorization;
                    control.WaitAuthorization += OnWaitAuthorization;
                    _authorizeControl = control;
                }
                return _authorizeControl;
            }
        }

        /// <summary>
        /// Asks for the authorization code in a modal dialog; any result other than OK does
        /// nothing. On OK the control shows a progress image, disables itself and exchanges the
        /// code for a token, then restores the saved image, cursor and enabled state.
        /// </summary>
        private void OnWaitAuthorization(object sender, AppAuthorizationEventArgs e)
        {
            var form = new AuthCodeForm();
            if (form.ShowDialog() == DialogResult.OK)
            {
                var authCode = form.AuthCode;
                // The current image and cursor are captured so the finally block can put back
                // exactly what was shown.
                var image = statusPictureBox.Image;
                var cursor = this.Cursor;
                Action showProgress = () =>
                {
                    statusPictureBox.Image = Properties.Resources.progress_transparent;
                    this.Cursor = Cursors.WaitCursor;
                    this.Enabled = false;
                };
                // Invoke runs the delegate on the control's own thread.
                this.Invoke(showProgress);
                try
                {
                    // Started off the UI thread, so the wait below cannot hold up a continuation that
                    // would resume on it.
                    var tResponse = Task.Run(() => DropboxOAuth2Helper.ProcessCodeFlowAsync(authCode, AppData.GetAppKey(), AppData.GetAppSecret(), null, null));
                    // Wait blocks until the exchange ends. A failed exchange surfaces here as an
                    // AggregateException; it leaves the handler after the finally block and skips
                    // the token assignment and the consistency check.
                    tResponse.Wait();
                    // The token goes both to the event args, for the sender, and into the
                    // configuration. The configuration setter raises an AccessToken change, which
                    // OnConfigurationPropertyChanged above reacts to.
                    e.Token = tResponse.Result.AccessToken;
                    (this.Destination.Configuration as DropboxDestinationConfiguration).AccessToken = tResponse.Result.AccessToken;
                }
                finally
                {
                    // Runs whether the exchange succeeds or throws, so the control is re-enabled
                    // and its cursor restored in both cases.
                    Action restoreView = () =>
                    {
                        this.Cursor = cursor;
                        statusPictureBox.Image = image;
                        this.Enabled = true;
                    };
                    this.Invoke(restoreView);
                }
                // Only reached when the exchange succeeded.
                this.Destination.Consistency.CheckConsistencyAsync();
            }
        }

        private void OnAppAuthorization(object sender, AppAuthorizationEventArgs e)
        {
            // The profile view replaces whichever auth view raised the event.
            CurrentAuthControl = ProfileControl;
        }

        private WaitingAuthorizationControl _waitingAuthorizationControl;
        protected WaitingAuthorizationControl WaitingAuthorizationControl
        {
            get
            {
                // Built once on first access; besides completion, it wires the child control's
                // cancel link to OnAuthorizationCancelled.
                if (_waitingAuthorizationControl == null)
                {
                    var control = new WaitingAuthorizationControl()
                    {
                        OnGetJobDescription = () =>
                        {
                            var destination = this.Destination;
                            if (destination == null)
                            {
                                return null;
                            }
                            return destination.Configuration.JobDescription;
                        }
                    };
                    control.AuthorizationCompleted += OnAuthorizationCompleted;
                    control.cancelLinkLabel.LinkClicked += OnAuthorizationCancelled;
                    _waitingAuthorizationControl = control;
                }
                return _waitingAuthorizationControl;
            }
        }

        private void OnAuthorizationCompleted(object sender, EventArgs e)
        {
            // Switches to the profile view first, then starts the profile refresh on it.
            CurrentAuthControl = ProfileControl;
            ProfileControl.UpdateProfileAsync();
        }

        private void OnAuthorizationCancelled(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // Cancelling runs the view choice again. It removes the "auth:error:local" message,
            // shows the authorize view if no token is stored and the profile view otherwise, and
            // restarts the consistency check.
            var destination = this.Destination as DropboxDestination;
            InitializeDestinationView(destination);
        }

        private ProfileControl _profileControl;
        protected ProfileControl ProfileControl
        {
            get
            {
                if (_profileControl == null)
                {
                    // Bound to the destination present when first created; SetDestination hands
                    // it each later one.
                    var control = new ProfileControl()
                    {
                        Destination = this.Destination as DropboxDestination
                    };
                    // Authorization requested from the profile view also goes to
                    // OnAppAuthorization, which keeps the profile view shown.
                    control.AppAuthorization += OnAppAuthorization;
                    _profileControl = control;
                }
                return _profileControl;
            }
        }

        #endregion

        #region Component Designer generated code

        private IContainer components;
        private TableLayoutPanel tableLayoutPanel1;
        private CleanupConfigControl cleanupConfigControl1;
        private TableLayoutPanel authPanel;
        private PictureBox statusPictureBox;

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// authPanel sits above the cleanup control and has two columns. The status image is in
        /// column 0, and column 1 is left empty for whatever CurrentAuthControl places there.
        /// </summary>
        private void InitializeComponent()
        {
            this.tableLayoutPanel1 = new TableLayoutPanel();
            this.authPanel = new TableLayoutPanel();
            this.statusPictureBox = new PictureBox();
            this.cleanupConfigControl1 = new CleanupConfigControl();
            this.tableLayoutPanel1.SuspendLayout();
            this.authPanel.SuspendLayout();
            ((ISupportInitialize)(this.statusPictureBox)).BeginInit();
            this.SuspendLayout();
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.AutoSize = true;
            this.tableLayoutPanel1.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.tableLayoutPanel1.ColumnCount = 1;
            this.tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle());
            this.tableLayoutPanel1.Controls.Add(this.authPanel, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.cleanupConfigControl1, 0, 1);
            this.tableLayoutPanel1.Location = new Point(0, 0);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 2;
            this.tableLayoutPanel1.RowStyles.Add(new RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Absolute, 20F));
            this.tableLayoutPanel1.Size = new Size(317, 149);
            this.tableLayoutPanel1.TabIndex = 0;
            // 
            // authPanel
            // 
            this.authPanel.AutoSize = true;
            this.authPanel.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.authPanel.ColumnCount = 2;
            this.authPanel.ColumnStyles.Add(new ColumnStyle());
            this.authPanel.ColumnStyles.Add(new ColumnStyle());
            this.authPanel.Controls.Add(this.statusPictureBox, 0, 0);
            this.authPanel.Dock = DockStyle.Fill;
            this.authPanel.Location = new Point(3, 3);
            this.authPanel.Name = "authPanel";
            this.authPanel.RowCount = 1;
            this.authPanel.RowStyles.Add(new RowStyle());
            this.authPanel.Size = new Size(311, 110);
            this.authPanel.TabIndex = 1;
            // 
            // statusPictureBox
            // 
            this.statusPictureBox.Dock = DockStyle.Fill;
            this.statusPictureBox.Location = new Point(12, 3);
            this.statusPictureBox.Margin = new Padding(12, 3, 12, 3);
            this.statusPictureBox.Name = "statusPictureBox";
            this.statusPictureBox.Size = new Size(104, 104);
            this.statusPictureBox.SizeMode = PictureBoxSizeMode.CenterImage;
            this.statusPictureBox.TabIndex = 0;
            this.statusPictureBox.TabStop = false;
            // 
            // cleanupConfigControl1
            // 
            this.cleanupConfigControl1.KeepInfo = null;
            this.cleanupConfigControl1.Location = new Point(39, 119);
            this.cleanupConfigControl1.Margin = new Padding(39, 3, 3, 3);
            this.cleanupConfigControl1.Name = "cleanupConfigControl1";
            this.cleanupConfigControl1.Size = new Size(275, 27);
            this.cleanupConfigControl1.TabIndex = 0;
            // 
            // DropboxConfigurationControl
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.AutoSize = true;
            this.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.Controls.Add(this.tableLayoutPanel1);
            this.Name = "DropboxConfigurationControl";
            this.Size = new Size(320, 152);
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.authPanel.ResumeLayout(false);
            ((ISupportInitialize)(this.statusPictureBox)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}
