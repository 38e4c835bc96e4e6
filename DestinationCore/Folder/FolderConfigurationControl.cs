/*
 * A WinForms view for the folder destination's settings, laid out as a two-column table holding a
 * path text box and the cleanup settings control. Setting Configuration loads the view from it and
 * builds a matching Destination. Edits in the text box reach the configuration only through
 * UpdateConfiguration.
 */
using System.Windows.Forms;
using Net.Tortevik.Destination.CommonControls.Configuration;
using Net.Tortevik.Destination.Core;

namespace Net.Tortevik.Destination.Folder
{
    /// <summary>
    /// The folder settings view: the folder's path and the cleanup settings.
    /// </summary>
    public class FolderConfigurationControl : UserControl, IConfigurationControl
    {
        private readonly TextBox _pathTextBox = new TextBox { Name = "pathTextBox", Width = 300 };
        private readonly CleanupConfigControl _cleanupConfigControl = new CleanupConfigControl { Name = "cleanupConfigControl", Width = 275, Height = 27 };
        private IDestinationConfiguration _configuration;

        public FolderConfigurationControl()
        {
            var layout = new TableLayoutPanel { Dock = DockStyle.Fill, AutoSize = true, ColumnCount = 2 };
            layout.Controls.Add(new Label { Text = "Folder", AutoSize = true, Anchor = AnchorStyles.Left });
            layout.Controls.Add(_pathTextBox);
            // The empty label fills the first column, so the cleanup control lands in the second
            // column under the text box, because the table fills its cells in order.
            layout.Controls.Add(new Label { AutoSize = true });
            layout.Controls.Add(_cleanupConfigControl);
            Controls.Add(layout);
            AutoSize = true;
        }

        public IDestinationConfiguration Configuration
        {
            get { return _configuration; }
            set
            {
                _configuration = value;
                _cleanupConfigControl.KeepInfo = value != null ? value.KeepInfo : null;
                Destination = value != null ? value.CreateDestination() : null;
                // Other configuration types leave the text box as it was, though the cleanup
                // control and Destination above are still updated.
                var configuration = value as FolderDestinationConfiguration;
                if (configuration != null)
                {
                    _pathTextBox.Text = configuration.Path;
                }
            }
        }

        public IBackupDestination Destination { get; private set; }

        /// <summary>
        /// Writes what the view shows into the configuration.
        /// </summary>
        public void UpdateConfiguration()
        {
            // A null or non-folder configuration is skipped, and nothing is written.
            var configuration = _configuration as FolderDestinationConfiguration;
            if (configuration != null)
            {
                configuration.Path = _pathTextBox.Text;
            }
        }

        public int LicenseLevel { get; set; }
    }
}
