/*
 * A WinForms row showing one backup destination: its picture, consistency status image, text and a
 * licence hint, plus settings and remove buttons. Assigning Destination moves the PropertyChanged
 * and ConsistencyChanged subscriptions from the old destination to the new one and starts a
 * consistency check. Change events that arrive off the UI thread are marshalled before UpdateView
 * runs. The settings button edits a clone in a modal dialog and, on OK, raises ChangeDestination
 * and then ConfirmChangeDestination with a destination built from the clone. The remove button
 * only raises ClickRemoveDestination.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using DestinationsProvider.Resources;
using Net.Tortevik.Destination.CommonControls.Configuration;
using Net.Tortevik.Destination.Core;
using LicenseProvider = Net.Tortevik.Destination.License.LicenseProvider;

namespace DestinationsProvider.Controls
{
    /// <summary>
    /// One row of the destination list: the destination's picture, text and consistency status,
    /// with buttons to change its settings and to remove it.
    /// </summary>
    public class DestinationItemControl : UserControl
    {
        private readonly PictureBox _picture = new PictureBox { Name = "picture", Width = 24, Height = 24 };
        private readonly Label _textLabel = new Label { Name = "textLabel", AutoSize = true };
        private readonly Label _licenseLabel = new Label { Name = "licenseLabel", AutoSize = true, Visible = false };
        private readonly PictureBox _statusPicture = new PictureBox { Name = "statusPicture", Width = 24, Height = 24 };
        private readonly Button _settingsButton = new Button { Name = "settingsButton", Text = "...", Width = 30 };
        private readonly Button _removeButton = new Button { Name = "removeButton", Image = Images.ctrl_remove_destination_16, Width = 30 };
        private IBackupDestination _destination;
        private int _licenseLevel;

        public DestinationItemControl()
        {
            var layout = new FlowLayoutPanel { Dock = DockStyle.Fill, WrapContents = false };
            layout.Controls.AddRange(new Control[] { _picture, _statusPicture, _textLabel, _licenseLabel, _settingsButton, _removeButton });
            Controls.Add(layout);
            Height = 36;
            new ToolTip().SetToolTip(_settingsButton, Strings.SettingButtonTooltip);
            _settingsButton.Click += (sender, e) => EditConfiguration();
            // The Destination property is read when the click happens, so the event carries the
            // destination current at that moment.
            _removeButton.Click += (sender, e) => Raise(ClickRemoveDestination, new DestinationEventArgs(Destination));
        }

        public IBackupDestination Destination
        {
            get { return _destination; }
            set
            {
                // The old destination is unsubscribed first, so it can no longer refresh this row
                // once it has been replaced.
                if (_destination != null)
                {
                    _destination.PropertyChanged -= OnDestinationChanged;
                    _destination.Consistency.ConsistencyChanged -= OnDestinationChanged;
                }
                _destination = value;
                if (_destination != null)
                {
                    _destination.PropertyChanged += OnDestinationChanged;
                    _destination.Consistency.ConsistencyChanged += OnDestinationChanged;
                    // The handlers are hooked before the check starts, so its outcome cannot
                    // arrive unobserved.
                    _destination.Consistency.CheckConsistencyAsync();
                }
                // This also runs for null, where UpdateView returns at once and the row keeps its
                // old contents.
                UpdateView();
            }
        }

        public int LicenseLevel
        {
            get { return _licenseLevel; }
            set
            {
                _licenseLevel = value;
                // Refreshes the row so the licence hint shows or hides for the new level.
                UpdateView();
            }
        }

        public event EventHandler<DestinationEventArgs> ConfirmChangeDestination;

        public event EventHandler<DestinationChangedEventArgs> ChangeDestination;

        public event EventHandler<DestinationEventArgs> ClickRemoveDestination;

        private void OnDestinationChanged(object sender, EventArgs e)
        {
            // Handlers may fire on a worker thread. BeginInvoke queues UpdateView on the UI thread
            // without blocking the sender.
            if (InvokeRequired)
            {
                BeginInvoke((Action)UpdateView);
            }
            else
            {
                UpdateView();
            }
        }

        /// <summary>
        /// Picture, text, status image (warning with consistency messages, clear while not set,
        /// else ok) and, above the licence level, the version it needs.
        /// </summary>
        private void UpdateView()
        {
            if (_destination == null)
            {
                return;
            }
            _textLabel.Text = _destination.Text;
            // The warning image wins: any consistency message shows it, even when the
            // configuration is not set.
            _statusPicture.Image = _destination.Consistency.Messages.Any() ? Images.settings_warning_24
                : !_destination.Configuration.ConfigurationInfo.IsSet ? Images.settings_clear_24 : Images.settings_ok_24;
            var meta = global::DestinationsProvider.Destinations.FindMetaData(_destination.Configuration);
            _picture.Image = meta != null ? meta.GetPicture() : null;
            // Example: with a metadata LicenseLevel of 2 and a row level of 1, the label shows
            // "Professional". With a row level of 2 or more, it is hidden.
            _licenseLabel.Visible = meta != null && meta.LicenseLevel > _licenseLevel;
            _licenseLabel.Text = meta != null ? string.Format(Strings.AvailableVersion0Message, LicenseProvider.GetLicenseName(meta.LicenseLevel)) : string.Empty;
        }

        /// <summary>
        /// Edits a clone of the configuration; on OK the destination made from it replaces this
        /// one.
        /// </summary>
        private void EditConfiguration()
        {
            // Editing a clone leaves the live configuration and destination untouched when the
            // dialog is cancelled.
            var configuration = _destination.Configuration.Clone();
            using (var form = new Form { Text = configuration.Name, AutoSize = true, AutoSizeMode = AutoSizeMode.GrowAndShrink, StartPosition = FormStartPosition.CenterParent })
            {
                var control = new ConfigurationControl { Dock = DockStyle.Fill, AutoSize = true, LicenseLevel = LicenseLevel };
                var statusLabel = new Label { Name = "statusLabel", Dock = DockStyle.Bottom, AutoSize = true };
                control.TestSuccess += (sender, e) => statusLabel.Text = control.Destination.Test.Result.Message;
                control.TestException += (sender, e) => statusLabel.Text = control.Destination.Test.Result.Message;
                // Shows the message with the lowest Priority value, or empties the label when
                // there are no messages.
                control.ConsistencyChanged += (sender, e) => ShowStatus(statusLabel, ((IDestinationConsistency)sender).Messages.OrderBy(x => x.Priority).Select(x => x.Text).FirstOrDefault());
                control.Configuration = configuration;
                // Setting DialogResult on the modal form closes it and makes ShowDialog return OK.
                control.ConfirmConfiguration += (sender, e) => form.DialogResult = DialogResult.OK;
                form.Controls.Add(control);
                form.Controls.Add(statusLabel);
                form.AcceptButton = control.okButton;
                form.CancelButton = control.cancelButton;
                if (form.ShowDialog(this) != DialogResult.OK)
                {
                    return;
                }
            }
            var oldDestination = _destination;
            // The new destination is built after the form is disposed, from the clone that the
            // dialog edited.
            var newDestination = configuration.CreateDestination();
            var handler = ChangeDestination;
            // ChangeDestination goes first and carries both the old and new destinations.
            // ConfirmChangeDestination follows with the new one only. This row's own Destination
            // is not changed here.
            if (handler != null) handler(this, new DestinationChangedEventArgs(oldDestination, newDestination));
            Raise(ConfirmChangeDestination, new DestinationEventArgs(newDestination));
        }

        /// <summary>
        /// Consistency changes come from a worker thread; the label is set on its own.
        /// </summary>
        private static void ShowStatus(Label statusLabel, string text)
        {
            if (statusLabel.InvokeRequired)
            {
                statusLabel.BeginInvoke((Action)(() => statusLabel.Text = text));
            }
            else
            {
                statusLabel.Text = text;
            }
        }

        private void Raise(EventHandler<DestinationEventArgs> handler, DestinationEventArgs e)
        {
            if (handler != null) handler(this, e);
        }
    }
}
