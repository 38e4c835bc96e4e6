using System;
using System.Threading.Tasks;
using System.Windows.Forms;
using Dropbox.Api;
using Net.Tortevik.Destination.Dropbox.Resources;
using Net.Tortevik.Destination.Utils;

namespace Net.Tortevik.Destination.Dropbox.Controls {
  /// <summary>
  /// Shows the Dropbox account the destination is signed in to; AppAuthorization is raised once
  /// the account is read.
  /// </summary>
  public class ProfileControl : UserControl {
    private readonly Label _profileLabel = new Label { Name = "profileLabel", AutoSize = true };

    public ProfileControl() {
      Controls.Add(_profileLabel);
      AutoSize = true;
      Load += (sender, e) => UpdateProfileAsync();
    }

    private DropboxDestination _destination;

    /// <summary>
    /// A destination given while the view is shown is read at once; before that, Load reads it.
    /// </summary>
    public DropboxDestination Destination {
      get { return _destination; }
      set {
        var changed = _destination != value;
        _destination = value;
        if (changed && Created && Parent != null) UpdateProfileAsync();
      }
    }

    public event EventHandler<AppAuthorizationEventArgs> AppAuthorization;

    /// <summary>
    /// Reads the account off the UI thread and shows its name, or the error.
    /// </summary>
    public Task UpdateProfileAsync() {
      var configuration = (DropboxDestinationConfiguration)Destination.Configuration;
      _profileLabel.Text = LocalStrings.ConnectProgressMessage;
      var scheduler = TaskScheduler.FromCurrentSynchronizationContext();
      var client = new DropboxClient(configuration.AccessToken);
      return client.Users.GetCurrentAccountAsync().ContinueWith(task => {
        client.Dispose();
        if (task.IsFaulted) {
          _profileLabel.Text = ExceptionTool.GetFullMessage(task.Exception);
          return;
        }
        _profileLabel.Text = string.Format(LocalStrings.ProfileText0, task.Result.Name.DisplayName);
        var handler = AppAuthorization;
        if (handler != null) {
          handler(this, new AppAuthorizationEventArgs(null) { Token = configuration.AccessToken });
        }
      }, scheduler);
    }
  }
}
