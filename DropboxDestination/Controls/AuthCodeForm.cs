/*
 * A small dialog with one text box and OK and Cancel buttons whose DialogResult closes the form.
 * AcceptButton and CancelButton let Enter and Escape trigger those buttons. AuthCode reads the
 * text box, so it is meaningful after ShowDialog returns OK.
 */
using System.Windows.Forms;
using Net.Tortevik.Destination.Dropbox.Resources;

namespace Net.Tortevik.Destination.Dropbox.Controls {
  /// <summary>
  /// Asks for the code that the Dropbox authorize page shows.
  /// </summary>
  public class AuthCodeForm : Form {
    private readonly TextBox _codeTextBox = new TextBox { Name = "codeTextBox", Width = 280 };

    public AuthCodeForm() {
      var okButton = new Button { Name = "okButton", Text = "OK", DialogResult = DialogResult.OK };
      var cancelButton = new Button { Name = "cancelButton", Text = "Cancel", DialogResult = DialogResult.Cancel };
      var layout = new FlowLayoutPanel { Dock = DockStyle.Fill, FlowDirection = FlowDirection.TopDown, AutoSize = true };
      layout.Controls.Add(new Label { Text = LocalStrings.AuthCodeText, AutoSize = true });
      layout.Controls.Add(_codeTextBox);
      layout.Controls.Add(okButton);
      layout.Controls.Add(cancelButton);
      Controls.Add(layout);
      Text = LocalStrings.DropboxConfigurationName;
      AcceptButton = okButton;
      CancelButton = cancelButton;
      AutoSize = true;
      StartPosition = FormStartPosition.CenterParent;
    }

    public string AuthCode {
      // Trimmed so that spaces or line breaks pasted around the code are dropped. An empty box
      // gives an empty string.
      get { return _codeTextBox.Text.Trim(); }
    }
  }
}
