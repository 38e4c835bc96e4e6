using System;
using System.Windows.Forms;
using Net.Tortevik.Destination.Core;

namespace DestinationsProvider.Controls
{
    public partial class DestinationSelectControl : UserControl
    {
        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="DestinationSelectControl"/> class.
        /// </summary>
        public DestinationSelectControl()
        {
            // Call this first so the designer-created destinationsPanel exists before Load fills
            // it.
            InitializeComponent();
        }
        #endregion Constructor

        #region Eventhandlers

        private void DestinationSelectControlLoad(object sender, EventArgs e)
        {
            // Skipped in the designer so Destinations.Items is not enumerated there.
            if (!DesignMode)
            {
                InitializeData();
            }
        }
        #endregion Eventhandlers

        #region Procedures

        private void InitializeData()
        {
            // Both panels stay suspended while rows are rebuilt, so layout runs once; the finally
            // block resumes them in reverse order even if building an item throws.
            this.SuspendLayout();
            destinationsPanel.SuspendLayout();
            try
            {
                // Reset to a single auto-sized row so a reload replaces the list instead of
                // appending to it.
                destinationsPanel.Controls.Clear();
                destinationsPanel.RowStyles.Clear();
                destinationsPanel.RowCount = 1;
                destinationsPanel.RowStyles.Add(new RowStyle() { SizeType = SizeType.AutoSize });
                foreach (var item in Destinations.Items)
                {
                    // LicenseLevel is copied when the item is created; later changes reach items
                    // only if the list is rebuilt.
                    var control = new DestinationSelectItemControl()
                    {
                        LicenseLevel = this.LicenseLevel,
                        DestinationMeta = item,
                        AutoSize = true,
                        AutoSizeMode = AutoSizeMode.GrowAndShrink,
                        Dock = DockStyle.Fill
                    };
                    destinationsPanel.Controls.Add(control);
                    // After the increment, RowCount-1 is the row just added, so each item gets its
                    // own auto-sized row in Destinations.Items order.
                    destinationsPanel.RowCount++;
                    destinationsPanel.RowStyles.Add(new RowStyle() { SizeType = SizeType.AutoSize });
                    // Item events are re-raised as this control's events, so the form subscribes
                    // once instead of once per item.
                    control.SelectDestinationMeta += new EventHandler<DestinationMetaEventArgs>(OnSelectDestinationMeta);
                    control.UpgradeProductClick += new EventHandler<DestinationMetaEventArgs>(OnUpgradeProductMeta);
                    control.RequestTrialMode += new EventHandler<DestinationMetaEventArgs>(OnRequestTrialMode);
                    destinationsPanel.Controls.Add(control, 0, destinationsPanel.RowCount-1);
                }
            }
            finally
            {
                destinationsPanel.ResumeLayout();
                this.ResumeLayout();
            }
        }
        #endregion Procedures


        #region Events
        /// <summary>
        /// Occurs when a destination is selected.
        /// </summary>
        public event EventHandler<DestinationMetaEventArgs> SelectDestinationMeta;
        /// <summary>
        /// Raises the <see cref="SelectDestinationMeta"/> event.
        /// </summary>
        /// <param name="e">
        /// The <see cref="DestinationsProvider.Controls.DestinationMetaEventArgs"/> instance to raise the event with.
        /// </param>
        protected void RaiseSelectDestinationMeta(DestinationMetaEventArgs e)
        {
            // Copy the delegate to a local so a handler removed after the null check cannot cause
            // a null call.
            EventHandler<DestinationMetaEventArgs> handler = SelectDestinationMeta;

            if (handler != null) { handler(this, e); }
        }

        /// <summary>
        /// Occurs when a product upgrade is requested for a destination.
        /// </summary>
        public event EventHandler<DestinationMetaEventArgs> UpgradeProductMeta;
        /// <summary>
        /// Raises the <see cref="UpgradeProductMeta"/> event.
        /// </summary>
        /// <param name="e">
        /// The <see cref="DestinationsProvider.Controls.DestinationMetaEventArgs"/> instance to raise the event with.
        /// </param>
        protected void RaiseUpgradeProductMeta(DestinationMetaEventArgs e)
        {
            EventHandler<DestinationMetaEventArgs> handler = UpgradeProductMeta;

            if (handler != null) { handler(this, e); }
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
        #endregion Events

        #region Callbacks

        private void OnSelectDestinationMeta(object sender, DestinationMetaEventArgs e)
        {
            RaiseSelectDestinationMeta(e);
        }

        private void OnUpgradeProductMeta(object sender, DestinationMetaEventArgs e)
        {
            RaiseUpgradeProductMeta(e);
        }

        private void OnRequestTrialMode(object sender, DestinationMetaEventArgs e)
        {
            RaiseRequestTrialMode(e);
        }

        #endregion Callbacks

        #region Properties

        /// <summary>
        /// Read only when items are built on Load, so set it before the control is shown.
        /// </summary>
        internal int LicenseLevel
        {
            get; set;
        }
        #endregion Properties

        #region Methods
        /// <summary>
        /// Updates the meta datas.
        /// </summary>
        public void UpdateMetaDatas()
        {
            // Items are refreshed in place without rebuilding rows; any control that is not an
            // item is skipped.
            foreach (var item in destinationsPanel.Controls)
            {
                var control = item as DestinationSelectItemControl;
                if (control != null)
                {
                    control.UpdateMetaData();
                }
            }
        }
        #endregion Methods
    }
}
