/*
 * A Windows Forms panel for editing FTP settings. Setting Configuration fills the fields and makes
 * a destination from the configuration, and UpdateConfiguration copies the fields back. These two
 * calls are the only link between the view and the settings, so typing changes nothing until
 * UpdateConfiguration runs. The cleanup settings go through the nested control, which receives the
 * configuration's KeepInfo.
 */
using System.Windows.Forms;
using Net.Tortevik.Destination.CommonControls.Configuration;
using Net.Tortevik.Destination.Core;

namespace Net.Tortevik.Destination.FTP
{
    /// <summary>
    /// The FTP settings view: server, port, user name, password, folder and the cleanup settings.
    /// </summary>
    public class FtpConfigurationControl : UserControl, IConfigurationControl
    {
        private readonly TextBox _serverTextBox = new TextBox { Name = "serverTextBox", Width = 220 };
        /// <summary>
        /// The range 1 to 65535 covers the TCP port numbers, and the configuration's default of 21
        /// lies inside it.
        /// </summary>
        private readonly NumericUpDown _portUpDown = new NumericUpDown { Name = "portUpDown", Width = 80, Minimum = 1, Maximum = 65535 };
        private readonly TextBox _userTextBox = new TextBox { Name = "userTextBox", Width = 220 };
        /// <summary>
        /// Only the on-screen display is masked; Text still holds the password as typed.
        /// </summary>
        private readonly TextBox _passwordTextBox = new TextBox { Name = "passwordTextBox", Width = 220, UseSystemPasswordChar = true };
        private readonly TextBox _pathTextBox = new TextBox { Name = "pathTextBox", Width = 220 };
        private readonly CleanupConfigControl _cleanupConfigControl = new CleanupConfigControl { Name = "cleanupConfigControl", Width = 275, Height = 27 };
        private IDestinationConfiguration _configuration;

        public FtpConfigurationControl()
        {
            // With two columns, each label sits left of its field, and the six rows below fill the
            // grid in order.
            var layout = new TableLayoutPanel { Dock = DockStyle.Fill, AutoSize = true, ColumnCount = 2 };
            AddRow(layout, "Server", _serverTextBox);
            AddRow(layout, "Port", _portUpDown);
            AddRow(layout, "User name", _userTextBox);
            AddRow(layout, "Password", _passwordTextBox);
            AddRow(layout, "Folder", _pathTextBox);
            // The empty label keeps the cleanup control in the field column, so it takes its own
            // full row.
            AddRow(layout, string.Empty, _cleanupConfigControl);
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
                // A null configuration clears the cleanup control and, on the next line, the
                // destination.
                _cleanupConfigControl.KeepInfo = value != null ? value.KeepInfo : null;
                // A fresh destination is made each time a configuration is set, and it is exposed
                // through Destination.
                Destination = value != null ? value.CreateDestination() : null;
                // Only an FTP configuration fills the text fields; any other type, or null, leaves
                // them showing their previous values.
                var configuration = value as FtpDestinationConfiguration;
                if (configuration != null)
                {
                    _serverTextBox.Text = configuration.Server;
                    _portUpDown.Value = configuration.Port;
                    _userTextBox.Text = configuration.User;
                    _passwordTextBox.Text = configuration.Password;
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
            var configuration = _configuration as FtpDestinationConfiguration;
            if (configuration != null)
            {
                configuration.Server = _serverTextBox.Text;
                // NumericUpDown holds a decimal, and its 1 to 65535 range keeps this cast within
                // int.
                configuration.Port = (int)_portUpDown.Value;
                configuration.User = _userTextBox.Text;
                configuration.Password = _passwordTextBox.Text;
                configuration.Path = _pathTextBox.Text;
            }
        }

        public int LicenseLevel { get; set; }
    }
}
