/*
 * A waiting view for the browser authorization step, made of a message label, a Finish button and
 * a Cancel link stacked top to bottom. Finish does nothing itself beyond raising the event. The
 * link is a public field, so the host attaches its own click handler. On Load the message is
 * filled from whatever job description OnGetJobDescription supplies.
 */
using System;
using System.Windows.Forms;
using Net.Tortevik.Destination.Core;
using Net.Tortevik.Destination.Dropbox.Resources;

namespace Net.Tortevik.Destination.Dropbox.Controls {
  /// <summary>
  /// Shown while the user allows access in the browser: Finish raises AuthorizationCompleted,
  /// the cancel link goes back.
  /// </summary>
  public class WaitingAuthorizationControl : UserControl {
    public Func<IJobDescription> OnGetJobDescription;
    public LinkLabel cancelLinkLabel;
    private readonly Label _messageLabel = new Label { Name = "messageLabel", AutoSize = true };

    public WaitingAuthorizationControl() {
      var finishButton = new Button { Name = "finishButton", Text = "Finish" };
      cancelLinkLabel = new LinkLabel { Name = "cancelLinkLabel", Text = "Cancel", AutoSize = true };
      // The handler is copied to a local so that a subscriber removed between the null check and
      // the call cannot cause a null invocation.
      finishButton.Click += (sender, e) => {
        var handler = AuthorizationCompleted;
        if (handler != null) handler(this, EventArgs.Empty);
      };
      var layout = new FlowLayoutPanel { Dock = DockStyle.Fill, FlowDirection = FlowDirection.TopDown, AutoSize = true };
      layout.Controls.AddRange(new Control[] { _messageLabel, finishButton, cancelLinkLabel });
      Controls.Add(layout);
      AutoSize = true;
      Load += (sender, e) => UpdateData();
    }

    public event EventHandler<EventArgs> AuthorizationCompleted;

    /// <summary>
    /// Fills the product name into the message.
    /// </summary>
    public void UpdateData() {
      var handler = OnGetJobDescription;
      // With no delegate, or a delegate that returns null, the product name in the message is left
      // empty instead of failing.
      var jobDescription = handler != null ? handler() : null;
      _messageLabel.Text = string.Format(LocalStrings.WaitingAuthorizationText0, jobDescription != null ? jobDescription.ProductName : string.Empty);
    }
  }
}
