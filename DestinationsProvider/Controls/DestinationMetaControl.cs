using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Net.Tortevik.Destination.Core;
using Net.Tortevik.Destination.License;
using LicenseProvider = Net.Tortevik.Destination.License.LicenseProvider;

namespace DestinationsProvider.Controls
{
    /// <summary>
    /// The destination meta data view control.
    /// </summary>
    public partial class DestinationMetaControl : UserControl
    {
        /// <summary>
        /// Destination meta data.
        /// </summary>
        private DestinationMetaData _destinationMeta;

        /// <summary>
        /// Creates instance of the <see cref="DestinationMetaControl"/> class.
        /// </summary>
        public DestinationMetaControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Gets or sets destination meta data.
        /// </summary>
        /// <value>The destination meta data.</value>
        public DestinationMetaData DestinationMeta
        {
            get { return _destinationMeta; }
            set
            {
                // Compared by reference, so assigning the same object again does not refresh.
                // After changing that object, call UpdateMetaData() instead.
                if (!ReferenceEquals(_destinationMeta, value))
                {
                    _destinationMeta = value;
                    UpdateMetaData(_destinationMeta);
                }
            }
        }

        /// <summary>
        /// Updates the meta data.
        /// </summary>
        /// <param name="metaData">The meta data.</param>
        private void UpdateMetaData(DestinationMetaData metaData)
        {
            SuspendLayout();
            try
            {
                // With null meta data the picture, texts and description are cleared. The
                // licence-dependent controls below keep whatever state they had.
                var image = metaData != null ? metaData.GetPicture() : null;
                destinationPictureBox.Image = image;

                var shortDescription = metaData != null ? metaData.ShortDescription : null;
                destinationShortDescriptionLabel.Text = shortDescription;
                destinationDescriptionLabel.Text = metaData != null ? metaData.Description : null;
                // Hidden for both null and empty text so the description row takes no space.
                destinationDescriptionLabel.Visible = !String.IsNullOrEmpty(destinationDescriptionLabel.Text);
                if (metaData != null)
                {
                    var jobDescription = GetJobDescription();
                    // In backup execution mode every destination is shown as available, with no
                    // upgrade or trial links. A missing job description counts as not backup.
                    var isBackup = jobDescription != null && jobDescription.ExecutionMode == ApplicationExecutionMode.Backup;
                    // A trial is offered only to a user at level 0 for a destination above 0.
                    // Example: user 0, destination 2 shows upgrade and trial; user 1, destination
                    // 2 shows upgrade only; user 2, destination 2 shows neither.
                    var isTrial = !isBackup && LicenseLevel == 0 && metaData.LicenseLevel > 0;

                    destinationShortDescriptionLabel.Enabled = (isBackup || metaData.LicenseLevel <= LicenseLevel);
                    upgradeLinkBox.Visible = !isBackup && metaData.LicenseLevel > LicenseLevel;
                    upgradeLinkLabel.Visible = !isBackup && metaData.LicenseLevel > LicenseLevel;
                    // The text is set even when the link is hidden, so it is ready if the licence
                    // level changes.
                    upgradeLinkLabel.Text = String.Format("{0} version or above", LicenseProvider.GetLicenseName(metaData.LicenseLevel));
                    setTrialLinkLabel.Visible = isTrial;
                }
            }
            finally
            {
                ResumeLayout();
            }
        }

        /// <summary>
        /// Updates the meta data.
        /// </summary>
        public void UpdateMetaData()
        {
            UpdateMetaData(DestinationMeta);
        }

        /// <summary>
        /// Gets the description label.
        /// </summary>
        /// <value>The description label.</value>
        public LinkLabel DescriptionLabel
        {
            get { return destinationShortDescriptionLabel; }
        }

        /// <summary>
        /// Gets the full description label.
        /// </summary>
        /// <value>The full description label.</value>
        public Label FullDescriptionLabel
        {
            get { return destinationDescriptionLabel; }
        }

        /// <summary>
        /// Gets the destination picture box.
        /// </summary>
        /// <value>The destination picture box.</value>
        public PictureBox DestinationPicture
        {
            get { return destinationPictureBox; }
        }

        /// <summary>
        /// Gets the content panel.
        /// </summary>
        /// <value>The content panel.</value>
        public Control ContentPanel
        {
            get { return mainLayoutPanel; }
        }

        /// <summary>
        /// Gets the item panel.
        /// </summary>
        /// <value>The item panel.</value>
        public Control ItemPanel
        {
            get { return itemLayoutPanel; }
        }

        /// <summary>
        /// Gets the upgrade link label.
        /// </summary>
        /// <value>The upgrade link label.</value>
        public LinkLabel UpgradeLinkLabel
        {
            get { return upgradeLinkLabel; }
        }

        /// <summary>
        /// Gets the upgrade link box.
        /// </summary>
        /// <value>The upgrade link box.</value>
        public PictureBox UpgradeLinkBox
        {
            get { return upgradeLinkBox; }
        }

        /// <summary>
        /// Gets the set trial link box.
        /// </summary>
        /// <value>The set trial link box.</value>
        public LinkLabel SetTrialLinkLabel
        {
            get { return setTrialLinkLabel; }
        }

        /// <summary>
        /// Gets or sets the license level of the destination control.
        /// </summary>
        /// <value>The license level.</value>
        internal int LicenseLevel
        {
            get { return _licenseLevel; }
            set
            {
                // Unlike DestinationMeta, this always refreshes, even for an unchanged value.
                // Without meta data only the value is stored.
                _licenseLevel = value;
                if (_destinationMeta != null)
                {
                    UpdateMetaData(_destinationMeta);
                }
            }
        }

        private static IJobDescription GetJobDescription()
        {
            // A null delegate means no job description is available, which callers treat as not
            // backup.
            var getJobDescription = Destinations.GetJobDescription;
            return getJobDescription != null ? getJobDescription() : null;
        }

        private int _licenseLevel;

        /// <summary>
        /// Handles the MouseEnter event of the mainLayoutPanel control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void MainLayoutPanelMouseEnter(object sender, EventArgs e)
        {
            RaiseMainPanelMouseEnter(e);
        }

        /// <summary>
        /// Occurs when the main panel mouse entered.
        /// </summary>
        public event EventHandler<EventArgs> MainPanelMouseEnter;

        /// <summary>
        /// Raises the <see cref="E:MainPanelMouseEnter"/> event.
        /// </summary>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        protected void RaiseMainPanelMouseEnter(EventArgs e)
        {
            // Copied to a local so an unsubscription between the null check and the call cannot
            // leave a null handler.
            var handler = MainPanelMouseEnter;
            if (handler != null)
            {
                handler(this, e);
            }
        }
    }
}
