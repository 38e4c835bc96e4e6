/*
 * A placeholder view for an empty destination list, made of a label and an "Add a destination"
 * link. Clicking the link only raises ClickAddDestination with empty arguments, and the adding
 * itself is left to the handler.
 */
using System;
using System.Windows.Forms;

namespace DestinationsProvider.Controls
{
    /// <summary>
    /// Shown while the destination list is empty; its link asks for a destination to be added.
    /// </summary>
    public class EmptyDestinationListControl : UserControl
    {
        public EmptyDestinationListControl()
        {
            var addLinkLabel = new LinkLabel { Name = "addLinkLabel", Text = "Add a destination", AutoSize = true };
            addLinkLabel.LinkClicked += (sender, e) =>
            {
                // The handler is copied to a local first, so one removed on another thread between
                // the null check and the call cannot cause a NullReferenceException.
                var handler = ClickAddDestination;
                if (handler != null) handler(this, EventArgs.Empty);
            };
            var layout = new FlowLayoutPanel { Dock = DockStyle.Fill, FlowDirection = FlowDirection.TopDown };
            layout.Controls.Add(new Label { Text = "No destinations yet.", AutoSize = true });
            layout.Controls.Add(addLinkLabel);
            Controls.Add(layout);
            MinimumSize = new System.Drawing.Size(250, 50);
        }

        public event EventHandler<EventArgs> ClickAddDestination;
    }
}
