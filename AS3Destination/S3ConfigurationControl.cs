/*
 * Binds an S3 destination configuration to a form of text boxes, a storage-class list and check
 * boxes, plus the shared keep-count editor. Setting Configuration fills the controls from an
 * S3DestinationConfiguration and builds a destination from it. UpdateConfiguration later copies
 * the controls back into that configuration. The keep count works differently: the cleanup editor
 * holds the configuration's own KeepInfo and writes into it as soon as the number changes, not
 * when UpdateConfiguration runs. Any other configuration type still gets a destination and keep
 * info, but its S3 fields are left untouched.
 */
using System.Windows.Forms;
using Amazon.S3;
using Net.Tortevik.Destination.CommonControls.Configuration;
using Net.Tortevik.Destination.Core;

namespace Net.Tortevik.Destination.S3
{
    /// <summary>
    /// The S3 settings view: keys, bucket, path, storage class, SSL and server-side encryption,
    /// and the cleanup settings.
    /// </summary>
    public class S3ConfigurationControl : UserControl, IConfigurationControl
    {
        private readonly TextBox _accessKeyTextBox = new TextBox { Name = "accessKeyTextBox", Width = 220 };
        /// <summary>
        /// Masked with the system password character; the typed text is stored unchanged in
        /// SecretKey.
        /// </summary>
        private readonly TextBox _secretKeyTextBox = new TextBox { Name = "secretKeyTextBox", Width = 220, UseSystemPasswordChar = true };
        private readonly TextBox _bucketTextBox = new TextBox { Name = "bucketTextBox", Width = 220 };
        private readonly TextBox _pathTextBox = new TextBox { Name = "pathTextBox", Width = 220 };
        private readonly ComboBox _storageClassComboBox = new ComboBox { Name = "storageClassComboBox", Width = 220, DropDownStyle = ComboBoxStyle.DropDownList };
        private readonly CheckBox _useSslCheckBox = new CheckBox { Name = "useSslCheckBox", Text = "Use SSL", AutoSize = true };
        private readonly CheckBox _encryptionCheckBox = new CheckBox { Name = "encryptionCheckBox", Text = "Server-side encryption", AutoSize = true };
        private readonly CleanupConfigControl _cleanupConfigControl = new CleanupConfigControl { Name = "cleanupConfigControl", Width = 275, Height = 27 };
        private IDestinationConfiguration _configuration;

        public S3ConfigurationControl()
        {
            // AddRow adds a label and then a control, so with two columns each call fills one row:
            // the label in column 0 and the control in column 1. Rows with an empty label keep the
            // check boxes and the keep editor in the control column.
            var layout = new TableLayoutPanel { Dock = DockStyle.Fill, AutoSize = true, ColumnCount = 2 };
            AddRow(layout, "Access key", _accessKeyTextBox);
            AddRow(layout, "Secret key", _secretKeyTextBox);
            AddRow(layout, "Bucket", _bucketTextBox);
            AddRow(layout, "Path", _pathTextBox);
            AddRow(layout, "Storage class", _storageClassComboBox);
            AddRow(layout, string.Empty, _useSslCheckBox);
            AddRow(layout, string.Empty, _encryptionCheckBox);
            AddRow(layout, string.Empty, _cleanupConfigControl);
            // The list items are shown by their Value and selected by their Key, so SelectedValue
            // reads and writes the storage class itself.
            _storageClassComboBox.DataSource = new S3StorageClasses().StorageClasses;
            _storageClassComboBox.DisplayMember = "Value";
            _storageClassComboBox.ValueMember = "Key";
            Controls.Add(layout);
            AutoSize = true;
        }

        private static void AddRow(TableLayoutPanel layout, string label, Control control)
        {
            layout.Controls.Add(new Label { Text = label, AutoSize = true, Anchor = AnchorStyles.Left });
            layout.Controls.Add(control);
        }

        public IDestinationConfiguration Configuration
        {
            get { return _configuration; }
            set
            {
                _configuration = value;
                var configuration = value as S3DestinationConfiguration;
                _cleanupConfigControl.KeepInfo = value != null ? value.KeepInfo : null;
                // A fresh destination is made on every assignment; ConfigurationControl uses this
                // one in preference to creating its own.
                Destination = value != null ? value.CreateDestination() : null;
                if (configuration != null)
                {
                    _accessKeyTextBox.Text = configuration.AccessKey;
                    _secretKeyTextBox.Text = configuration.SecretKey;
                    _bucketTextBox.Text = configuration.Bucket;
                    _pathTextBox.Text = configuration.Path;
                    _storageClassComboBox.SelectedValue = configuration.StorageClass;
                    _useSslCheckBox.Checked = configuration.UseSsl;
                    _encryptionCheckBox.Checked = configuration.ServerSideEncryption;
                }
            }
        }

        public IBackupDestination Destination { get; private set; }

        /// <summary>
        /// Writes what the view shows into the configuration.
        /// </summary>
        public void UpdateConfiguration()
        {
            var configuration = _configuration as S3DestinationConfiguration;
            if (configuration != null)
            {
                configuration.AccessKey = _accessKeyTextBox.Text;
                configuration.SecretKey = _secretKeyTextBox.Text;
                configuration.Bucket = _bucketTextBox.Text;
                configuration.Path = _pathTextBox.Text;
                // When nothing is selected, SelectedValue is null, the cast yields null and
                // Standard is stored instead.
                configuration.StorageClass = (S3StorageClass)_storageClassComboBox.SelectedValue ?? S3StorageClass.Standard;
                configuration.UseSsl = _useSslCheckBox.Checked;
                configuration.ServerSideEncryption = _encryptionCheckBox.Checked;
            }
        }

        public int LicenseLevel { get; set; }
    }
}
