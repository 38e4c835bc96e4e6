/*
 * Edits the keep count of a DefaultBackupKeepInfo in place. Every change of the number box is
 * written straight into the assigned object, and the control stays disabled while no object is
 * assigned.
 */
using System;
using System.Windows.Forms;
using Net.Tortevik.Destination.Core;

namespace Net.Tortevik.Destination.CommonControls.Configuration
{
    /// <summary>
    /// Edits how many backups a destination keeps (0 keeps all).
    /// </summary>
    public class CleanupConfigControl : UserControl
    {
        private readonly NumericUpDown _keepCount;
        private DefaultBackupKeepInfo _keepInfo;

        public CleanupConfigControl()
        {
            var panel = new FlowLayoutPanel { Dock = DockStyle.Fill, AutoSize = true };
            // The range is 0 to 9999 in whole steps; assigning a KeepInfo whose KeepCount lies
            // outside it makes NumericUpDown throw.
            _keepCount = new NumericUpDown { Name = "keepCount", Maximum = 9999, Width = 60 };
            _keepCount.ValueChanged += OnKeepCountChanged;
            panel.Controls.Add(new Label { Text = "Keep last", AutoSize = true });
            panel.Controls.Add(_keepCount);
            panel.Controls.Add(new Label { Text = "backups (0 keeps all)", AutoSize = true });
            Controls.Add(panel);
            Enabled = false;
        }

        public DefaultBackupKeepInfo KeepInfo
        {
            get { return _keepInfo; }
            set
            {
                _keepInfo = value;
                Enabled = value != null;
                // Setting Value raises ValueChanged. Because _keepInfo already holds the new
                // object here, the handler writes that object's own count back rather than
                // touching the old one.
                _keepCount.Value = value != null ? value.KeepCount : 0;
            }
        }

        private void OnKeepCountChanged(object sender, EventArgs e)
        {
            if (_keepInfo != null)
            {
                _keepInfo.KeepCount = (int)_keepCount.Value;
            }
        }
    }
}
