/*
 * A user control that shows a prompt naming the product and, when its Authorize button is clicked,
 * hands off to OpenAuthorization, relaying its two callbacks as the WaitAuthorization and
 * AppAuthorization events. The host supplies the product through the OnGetJobDescription delegate.
 * The prompt is rebuilt from the designer text, captured once as a template, on load and on each
 * UpdateData call; with no delegate or a null description the text is left as it is.
 */
using System;
using System.Windows.Forms;
using Net.Tortevik.Destination.Core;

namespace Net.Tortevik.Destination.Dropbox.Controls {
  public partial class AuthorizeControl : UserControl {
    public Func<IJobDescription> OnGetJobDescription;

    public AuthorizeControl() {
      InitializeComponent();
      // Captured before any formatting so later UpdateData calls still find the {0} placeholder.
      MessageTemplate = textBox1.Text;
    }

    private void AuthorizeControlLoad(object sender, EventArgs e) {
      var jobDescription = GetJobDescription();
      textBox1.Text = jobDescription != null ? string.Format(MessageTemplate, jobDescription.ProductName) : textBox1.Text;
    }

    protected string MessageTemplate { get; private set; }

    public event EventHandler<AppAuthorizationEventArgs> WaitAuthorization;

    protected void RaiseWaitAuthorization(AppAuthorizationEventArgs e) {
      var handler = WaitAuthorization;
      if (handler != null) handler(this, e);
    }

    public event EventHandler<AppAuthorizationEventArgs> AppAuthorization;

    protected void RaiseAppAuthorization(AppAuthorizationEventArgs e) {
      var handler = AppAuthorization;
      if (handler != null) handler(this, e);
    }

    private void AuthorizeButtonClick(object sender, EventArgs e) {
      OpenAuthorization.DoAuthorization(this, RaiseWaitAuthorization, RaiseAppAuthorization);
    }

    private IJobDescription GetJobDescription() {
      var handler = OnGetJobDescription;
      return (handler != null) ? handler() : null;
    }

    public void UpdateData() {
      var jobDescription = GetJobDescription();
      textBox1.Text = jobDescription != null ? string.Format(MessageTemplate, jobDescription.ProductName) : textBox1.Text;
    }
  }
}
