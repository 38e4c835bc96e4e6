using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Security.Policy;
using System.Windows.Forms;
using DestinationsProvider.Resources;
using Net.Tortevik.Destination.Core;

// ReSharper disable RedundantNameQualifier
namespace DestinationsProvider.Controls
{
    /// <summary>
    /// The component for viewing and editing a list of destinations.
    /// </summary>
    public partial class DestinationListControl : UserControl
    {
        /// <summary>
        /// The destination list.
        /// </summary>
        private BindingList<IBackupDestination> _destinations;

        #region Public

        /// <summary>
        /// Initializes a new instance of the <see cref="DestinationListControl"/> class.
        /// </summary>
        public DestinationListControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Handles the Load event of the DestinationListControl control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        void DestinationListControlLoad(object sender, EventArgs e)
        {
            // Skipped in the designer so that no destination list is created and no item controls
            // are built at design time.
            if (!DesignMode)
            {
                // Set before the rebuild, because CreateDestinationItemControl reads ChildrenWidth
                // when it builds each item control.
                ChildrenWidth = Width - Padding.Left - Padding.Right;

                OnResetDestinations();
            }
        }

        /// <summary>
        /// Gets the destination list.
        /// </summary>
        /// <value>The destination list.</value>
        public BindingList<IBackupDestination> Destinations
        {
            get
            {
                // Created on first access and subscribed once, so every change made through this
                // list is mirrored in the panel.
                if (_destinations == null)
                {
                    _destinations = new BindingList<IBackupDestination>();
                    _destinations.ListChanged += OnDestinationListChanged;
                }
                return _destinations;
            }
        }

        /// <summary>
        /// Called when the destination list changed.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.ComponentModel.ListChangedEventArgs"/> instance containing the event data.</param>
        private void OnDestinationListChanged(object sender, System.ComponentModel.ListChangedEventArgs e)
        {
            // The handlers rely on the panel holding one item control per destination, in list
            // order, so a list index is also a panel index. The placeholder is only in the panel
            // while the list is empty, so it never shifts those indices. Other change types are
            // ignored.
            switch (e.ListChangedType)
            {
                case ListChangedType.ItemDeleted:
                    OnDeleteDestination(e.NewIndex);
                    break;

                case ListChangedType.ItemMoved:
                    OnMoveDestination(e.OldIndex, e.NewIndex);
                    break;

                case ListChangedType.Reset:
                    OnResetDestinations();
                    break;

                case ListChangedType.ItemAdded:
                    OnAddDestination(e.NewIndex);
                    break;

                case ListChangedType.ItemChanged:
                    OnChangedDestination(e.NewIndex);
                    break;
            }
        }

        /// <summary>
        /// Called when a destination has been added.
        /// </summary>
        /// <param name="index">The index.</param>
        private void OnAddDestination(int index)
        {
            SuspendLayout();
            try
            {
                destinationsPanel.Visible = true;

                var destination = Destinations[index];
                var control = CreateDestinationItemControl(destination);

                // Removing a control that is not in the collection does nothing, so this is
                // harmless when the placeholder is absent. It must go before the Add so the new
                // control does not land behind it.
                destinationsPanel.Controls.Remove(EmptyDestination);
                // Appends at the end of the panel. This matches the list index when the item was
                // appended to the list, as Add and LoadFromConfigurations do.
                destinationsPanel.Controls.Add(control);

                RaiseAddDestination(new DestinationEventArgs(destination));
            }
            finally
            {
                ResumeLayout();
            }
        }

        /// <summary>
        /// Called when a destination has been deleted.
        /// </summary>
        /// <param name="index">The index.</param>
        private void OnDeleteDestination(int index)
        {
            SuspendLayout();
            try
            {
                var controls = destinationsPanel.Controls;
                // Read before removal because the list has already dropped the item, so
                // Destinations[index] cannot give the removed destination.
                var control = controls[index] as DestinationItemControl;
                controls.RemoveAt(index);

                // Shows the placeholder when the last item has just gone.
                UpdateEmptyControl();

                // DeleteDestination is raised only when the control at that index was an item
                // control.
                if (control != null)
                {
                    var destination = control.Destination;
                    RaiseDeleteDestination(new DestinationEventArgs(destination));
                    control.Dispose();
                }
            }
            finally
            {
                ResumeLayout();
            }
        }

        /// <summary>
        /// Called when a destination has been moved.
        /// </summary>
        /// <param name="oldIndex">The old index.</param>
        /// <param name="newIndex">The new index.</param>
        private void OnMoveDestination(int oldIndex, int newIndex)
        {
            var controls = destinationsPanel.Controls;
            var control = controls[oldIndex];
            controls.SetChildIndex(control, newIndex);
        }

        /// <summary>
        /// Called when the destination list has changed.
        /// </summary>
        private void OnResetDestinations()
        {
            var controls = destinationsPanel.Controls;
            var tempBin = new List<Control>();
            // Collected first and removed afterwards, because removing while walking the
            // collection by index would skip the control that slides into the freed slot. The
            // placeholder is left in place for UpdateEmptyControl to handle.
            for (int i = 0; i < controls.Count; i++)
            {
                var control = controls[i];
                if (control is DestinationItemControl)
                {
                    tempBin.Add(control);
                }
            }

            foreach (var control in tempBin)
            {
                controls.Remove(control);
                control.Dispose();
            }

            // Rebuilt in list order, which restores the index correspondence the other handlers
            // rely on.
            foreach (var destination in Destinations)
            {
                var control = CreateDestinationItemControl(destination);
                controls.Add(control);
            }

            UpdateEmptyControl();
        }

        /// <summary>
        /// Called when a destination has been changed.
        /// </summary>
        /// <param name="index">The index.</param>
        private void OnChangedDestination(int index)
        {
            var controls = destinationsPanel.Controls;

            // Guards against an index with no matching control; such a change is silently ignored.
            if (controls.Count > index)
            {
                var control = controls[index] as DestinationItemControl;
                if (control != null)
                {
                    var newDestination = Destinations[index];
                    // The existing control is reused, so it keeps its position and event handlers.
                    control.Destination = newDestination;
                }
            }
        }

        /// <summary>
        /// Updates the empty control.
        /// </summary>
        private void UpdateEmptyControl()
        {
            // Called after every removal and reset so the placeholder is present exactly when the
            // list is empty.
            if (Destinations.Count == 0)
            {
                destinationsPanel.Controls.Add(EmptyDestination);
            }
            else
            {
                destinationsPanel.Controls.Remove(EmptyDestination);
            }
        }

        #endregion

        #region Private

        /// <summary>
        /// Gets message displayed when the destination list is empty.
        /// </summary>
        /// <value>The empty destination.</value>
        protected EmptyDestinationListControl EmptyDestination
        {
            get
            {
                if (_emptyDestination == null)
                {
                    // Created once, so the click handler is attached only once, however often the
                    // placeholder is added and removed.
                    _emptyDestination = new EmptyDestinationListControl
                    {
                        Dock = DockStyle.Fill
                    };
                    _emptyDestination.ClickAddDestination += OnClickAddDestination;
                }

                return _emptyDestination;
            }
        }

        /// <summary>
        /// Occurs when the add destination event is clicked.
        /// </summary>
        public event EventHandler<EventArgs> ClickAddDestination;

        /// <summary>
        /// Raises the <see cref="E:ClickAddDestination"/> event.
        /// </summary>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        protected void RaiseClickAddDestination(EventArgs e)
        {
            // Copied to a local so an unsubscription between the null check and the call cannot
            // leave a null handler.
            var handler = ClickAddDestination;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        /// <summary>
        /// Called when the add destination is clicked.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void OnClickAddDestination(object sender, EventArgs e)
        {
            RaiseClickAddDestination(e);
        }

        /// <summary>
        /// Converts destinations to configurations.
        /// </summary>
        /// <returns></returns>
        public List<IDestinationConfiguration> ToConfigurationList()
        {
            // Returns a new list in display order; changing it does not affect this control.
            return Destinations.Select(backupDestination => backupDestination.Configuration)
                .ToList();
        }

        /// <summary>
        /// Loads the destination list from specified configurations.
        /// </summary>
        /// <param name="configurations">The configurations.</param>
        public void LoadFromConfigurations(IEnumerable<IDestinationConfiguration> configurations)
        {
            // Clear raises Reset, which rebuilds the panel and shows the placeholder. Each Add
            // then raises ItemAdded, creating its control and an AddDestination event. A null
            // sequence throws only after the list has already been cleared. If CreateDestination
            // throws, the destinations added before it stay.
            SuspendLayout();
            try
            {
                var list = Destinations;
                list.Clear();

                foreach (var configuration in configurations)
                {
                    var destination = configuration.CreateDestination();
                    list.Add(destination);
                }
            }
            finally
            {
                ResumeLayout();
            }
        }
        
        /// <summary>
        /// Called when a user has clicked the remove destination button.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="DestinationEventArgs"/> instance containing the event data.</param>
        private void OnClickRemoveDestination(object sender, DestinationEventArgs e)
        {
            // Only an explicit No keeps the destination. Without confirmation it is removed at
            // once.
            if (IsConfirmationRemove)
            {
                var message = string.Format("Remove the destination {0} ({1})?", e.Destination.Name, e.Destination.Text);
                var button = MessageBoxButtons.YesNo;
                var icon = MessageBoxIcon.Question;
                var result = MessageBox.Show(message, Strings.ConfirmationDialogTitle,
                    button, icon);

                if (result == DialogResult.No)
                {
                    return;
                }
            }

            // Raises ItemDeleted, which removes the control and raises DeleteDestination. A
            // destination not in the list is left alone.
            Destinations.Remove(e.Destination);
        }

        /// <summary>
        /// Gets or sets a value indicating whether a user has to confirm removing a destination from the list.
        /// </summary>
        /// <value>
        /// <c>true</c> if the user has to confirm removing a destination from the list; otherwise, <c>false</c>.
        /// </value>
        public bool IsConfirmationRemove { get; set; }

        /// <summary>
        /// Creates the destination item control.
        /// </summary>
        /// <param name="destination">The destination.</param>
        /// <returns></returns>
        private DestinationItemControl CreateDestinationItemControl(
            IBackupDestination destination)
        {
            // The licence level is copied at creation. Later changes reach existing items through
            // the LicenseLevel setter.
            var control = new DestinationItemControl
            {
                Destination = destination,
                LicenseLevel = LicenseLevel
            };

            control.ConfirmChangeDestination += (sender, args) => RaiseChangeDestinationConfiguration(args);
            control.ChangeDestination += (sender, args) =>
            {
                var oldDestination = args.OldDestination;
                var newDestination = args.NewDestination;
                // If the old destination is no longer in the list, the replacement is dropped.
                // Otherwise the indexer raises ItemChanged, and OnChangedDestination hands the new
                // destination to the same control.
                var index = Destinations.IndexOf(oldDestination);
                if (index >= 0)
                {
                    Destinations[index] = newDestination;
                }
            };
            control.ClickRemoveDestination += OnClickRemoveDestination;

            UpdateDestinationItemControl(control);

            return control;
        }

        /// <summary>
        /// Updates the destination item control.
        /// </summary>
        /// <param name="control">The control.</param>
        private void UpdateDestinationItemControl(DestinationItemControl control)
        {
            control.Width = ChildrenWidth;
        }

        /// <summary>
        /// Gets or sets the width of the child controls.
        /// </summary>
        /// <value>The width of the child controls.</value>
        public int ChildrenWidth { get; set; }

        /// <summary>
        /// Occurs when the add destination is called.
        /// </summary>
        public event EventHandler<DestinationEventArgs> AddDestination;

        /// <summary>
        /// Raises the <see cref="E:AddDestination"/> event.
        /// </summary>
        /// <param name="e">The <see cref="Net.Tortevik.Destination.Core.DestinationEventArgs"/> instance containing the event data.</param>
        protected void RaiseAddDestination(DestinationEventArgs e)
        {
            var handler = AddDestination;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        /// <summary>
        /// Occurs when the delete destination is called.
        /// </summary>
        public event EventHandler<DestinationEventArgs> DeleteDestination;

        /// <summary>
        /// Raises the <see cref="E:DeleteDestination"/> event.
        /// </summary>
        /// <param name="e">The <see cref="DestinationEventArgs"/> instance containing the event data.</param>
        protected void RaiseDeleteDestination(DestinationEventArgs e)
        {
            var handler = DeleteDestination;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        /// <summary>
        /// Occurs when the change destination configuration is called.
        /// </summary>
        public event EventHandler<DestinationEventArgs> ChangeDestinationConfiguration;

        /// <summary>
        /// Raises the <see cref="E:ChangeDestinationConfiguration"/> event.
        /// </summary>
        /// <param name="e">The <see cref="DestinationEventArgs"/> instance containing the event data.</param>
        protected void RaiseChangeDestinationConfiguration(DestinationEventArgs e)
        {
            var handler = ChangeDestinationConfiguration;
            if (handler != null)
            {
                handler(this, e);
            }
        }
        #endregion

        private EmptyDestinationListControl _emptyDestination;

        /// <summary>
        /// Gets or sets the license level of the destination control.
        /// </summary>
        /// <value>The license level.</value>
        public int LicenseLevel
        {
            get { return _licenseLevel; }
            set
            {
                // Children are only touched when the value really changes. The type check skips
                // the placeholder.
                if (_licenseLevel != value)
                {
                    _licenseLevel = value;
                    foreach (var control in destinationsPanel.Controls)
                    {
                        if (control is DestinationItemControl)
                        {
                            ((DestinationItemControl)control).LicenseLevel = _licenseLevel;
                        }
                    }
                }
            }
        }

        private int _licenseLevel;

        /// <summary>
        /// Handles the SizeChanged event of the destinationsPanel control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void destinationsPanel_SizeChanged(object sender, EventArgs e)
        {
        }
    }
}
