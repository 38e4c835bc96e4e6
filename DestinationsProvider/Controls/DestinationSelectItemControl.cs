/*
 * Shows one selectable destination: the inner DestinationMetaControl fills the item, and four
 * 1-pixel labels docked around it act as a border. Clicks on the item or its inner parts raise
 * SelectDestinationMeta only in Trial mode or when the destination's license level is no higher
 * than LicenseLevel, while the upgrade and trial links raise their own events unconditionally.
 * Hover highlighting is driven by an application-wide message filter, installed on the first mouse
 * enter once a parent form exists and removed when that form closes. DestinationMeta and
 * LicenseLevel are both stored on the inner control.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Windows.Forms;
using Net.Tortevik.Destination.Core;

namespace DestinationsProvider.Controls
{
    public partial class DestinationSelectItemControl : UserControl
    {
        /// <summary>
        /// Stays null until the first mouse enter that finds a parent form.
        /// </summary>
        private MouseMoveMessageFilter _mouseFilter;
        /// <summary>
        /// Ensures the filter and the form's Closed handler are added at most once per control.
        /// </summary>
        private bool _isParentSet;

        public DestinationSelectItemControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Click is raised by the child actually clicked, not its parent, so each inner part is
        /// wired here to the same selection and upgrade handlers.
        /// </summary>
        private void DestinationSelectItemControlLoad(object sender, EventArgs e)
        {
            destinationMetaControl.DescriptionLabel.LinkClicked +=
                DestinationLinkClicked;

            destinationMetaControl.FullDescriptionLabel.Click += DestinationMetaControlClick;
            destinationMetaControl.DestinationPicture.Click += DestinationMetaControlClick;
            destinationMetaControl.ContentPanel.Click += DestinationMetaControlClick;
            destinationMetaControl.ItemPanel.Click += DestinationMetaControlClick;
            destinationMetaControl.UpgradeLinkLabel.LinkClicked += UpgradeProductControlLinkClick;
            destinationMetaControl.UpgradeLinkBox.Click += UpgradeProductControlClick;
            destinationMetaControl.SetTrialLinkLabel.LinkClicked += SetTrialModeLinkClicked;
        }

        public DestinationMetaData DestinationMeta
        {
            get { return destinationMetaControl.DestinationMeta; }
            set { destinationMetaControl.DestinationMeta = value; }
        }

        public void UpdateMetaData()
        {
            destinationMetaControl.UpdateMetaData();
        }

        /// <summary>
        /// Raised only after the license check in the click handlers passes.
        /// </summary>
        public event EventHandler<DestinationMetaEventArgs> SelectDestinationMeta;

        protected void RaiseSelectDestinationMeta(DestinationMetaEventArgs e)
        {
            // Copying the delegate first means a handler removed between the null check and the
            // call cannot cause a null invocation.
            var handler = SelectDestinationMeta;
            if (handler != null)
                handler(this, e);
        }

        public event EventHandler<DestinationMetaEventArgs> UpgradeProductClick;

        protected void RaiseUpgradeProductClick(DestinationMetaEventArgs e)
        {
            var handler = UpgradeProductClick;
            if (handler != null)
                handler(this, e);
        }

        /// <summary>
        /// The four border labels take the highlight color, drawing a 1-pixel frame, and the
        /// background turns lighter.
        /// </summary>
        private void DoEnterItem()
        {
            leftLabel.BackColor = SystemPens.Highlight.Color;
            topLabel.BackColor = SystemPens.Highlight.Color;
            rightLabel.BackColor = SystemPens.Highlight.Color;
            bottomLabel.BackColor = SystemPens.Highlight.Color;
            BackColor = SystemPens.ControlLight.Color;
        }

        private void DoLeaveItem()
        {
            leftLabel.BackColor = SystemPens.Control.Color;
            topLabel.BackColor = SystemPens.Control.Color;
            rightLabel.BackColor = SystemPens.Control.Color;
            bottomLabel.BackColor = SystemPens.Control.Color;
            BackColor = SystemPens.Control.Color;
        }

        /// <summary>
        /// Wired to the inner control's MainPanelMouseEnter. If ParentForm is still null, the flag
        /// stays false, so a later enter tries again.
        /// </summary>
        private void DestinationSelectItemControlMouseEnter(object sender, EventArgs e)
        {
            if (!_isParentSet)
            {
                var form = ParentForm;
                if (form == null)
                    return;

                _mouseFilter = new MouseMoveMessageFilter {TargetControl = this};
                Application.AddMessageFilter(_mouseFilter);

                form.Closed += OnParentFormClosed;

                _isParentSet = true;
            }
        }

        /// <summary>
        /// _isParentSet is not reset here, so the filter is not reinstalled by later mouse enters.
        /// </summary>
        private void OnParentFormClosed(object sender, EventArgs e)
        {
            Application.RemoveMessageFilter(_mouseFilter);

            var form = sender as Form;
            if (form != null)
            {
                form.Closed -= OnParentFormClosed;
            }
        }

        private void DestinationMetaControlClick(
            object sender, EventArgs e)
        {
            // Example: with LicenseLevel 2 outside Trial mode, a destination at level 3 raises
            // nothing, while one at level 2 or lower is selected. Because of short-circuiting,
            // DestinationMeta is only read when the mode is not Trial.
            if (GetExecutionMode() == ApplicationExecutionMode.Trial
                || DestinationMeta.LicenseLevel <= LicenseLevel)
            {
                RaiseSelectDestinationMeta(
                    new DestinationMetaEventArgs(DestinationMeta));
            }
        }

        private void DestinationLinkClicked(
            object sender, LinkLabelLinkClickedEventArgs e)
        {
            // Same gate as a click, applied to the description link.
            if (GetExecutionMode() == ApplicationExecutionMode.Trial
                || DestinationMeta.LicenseLevel <= LicenseLevel)
            {
                RaiseSelectDestinationMeta(
                    new DestinationMetaEventArgs(DestinationMeta));
            }
        }

        /// <summary>
        /// Upgrade requests skip the license check and are raised for any destination.
        /// </summary>
        private void UpgradeProductControlClick(
               object sender, EventArgs e)
        {
            RaiseUpgradeProductClick(
                new DestinationMetaEventArgs(DestinationMeta));
        }

        private void UpgradeProductControlLinkClick(
            object sender, LinkLabelLinkClickedEventArgs e)
        {
            RaiseUpgradeProductClick(
                new DestinationMetaEventArgs(DestinationMeta));
        }

        private void SetTrialModeLinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            RaiseRequestTrialMode(new DestinationMetaEventArgs(DestinationMeta));
        }

        /// <summary>
        /// Clicks on this control's own surface follow the same license-gated path as clicks on its
        /// inner parts.
        /// </summary>
        private void DestinationSelectItemControlClick(object sender, EventArgs e)
        {
            DestinationMetaControlClick(sender, e);
        }

        /// <summary>
        /// Compared against DestinationMeta.LicenseLevel in both selection handlers.
        /// </summary>
        internal int LicenseLevel
        {
            get { return destinationMetaControl.LicenseLevel; }
            set { destinationMetaControl.LicenseLevel = value; }
        }

        public event EventHandler<DestinationMetaEventArgs> RequestTrialMode;

        protected void RaiseRequestTrialMode(DestinationMetaEventArgs e)
        {
            var handler = RequestTrialMode;
            if (handler != null)
                handler(this, e);
        }

        #region MouseMoveMessageFilter internal class

        [SuppressMessage(
            "Microsoft.Performance", "CA1812:AvoidUninstantiatedInternalClasses")]
        internal class MouseMoveMessageFilter : IMessageFilter
        {
            internal DestinationSelectItemControl TargetControl { get; set; }

            /// <summary>
            /// Sees every mouse move posted in the application, so the item can un-highlight even
            /// when the cursor leaves through a child control. The screen cursor position is
            /// converted to client coordinates and tested against ClientRectangle.
            /// </summary>
            public bool PreFilterMessage(ref Message m)
            {
                // MouseMove
                if (m.Msg == 0x0200)
                {
                    // Control ClientRectangle
                    Rectangle rectangle = TargetControl.ClientRectangle;

                    // Mouse PointToClient
                    Point position = TargetControl.PointToClient(Control.MousePosition);

                    // MouseMove within the client rectangle
                    if (rectangle.Contains(position))
                    {
                        // Runs on every move inside the item, reapplying the same colors each
                        // time.
                        TargetControl.DoEnterItem();
                    }
                    else
                    {
                        TargetControl.DoLeaveItem();
                    }
                }

                // Returning false lets every message continue to normal dispatch.
                return false;
            }
        }

        #endregion

        /// <summary>
        /// Returns null when Destinations.GetJobDescription holds no delegate.
        /// </summary>
        private static IJobDescription GetGlobalJobDescription()
        {
            Func<IJobDescription> getJobDescription = Destinations.GetJobDescription;
            return getJobDescription == null ? null : getJobDescription.Invoke();
        }

        /// <summary>
        /// With no job description the mode is DemoMode, which is not Trial, so clicks then depend
        /// on the license comparison.
        /// </summary>
        private static ApplicationExecutionMode GetExecutionMode()
        {
            IJobDescription job = GetGlobalJobDescription();
            return job == null ?
                ApplicationExecutionMode.DemoMode
                : job.ExecutionMode;
        }
    }
}
