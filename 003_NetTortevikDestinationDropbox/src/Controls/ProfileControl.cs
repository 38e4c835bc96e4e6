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

    public DropboxDestination Destination { get; set; }

    public event EventHandler<AppAuthorizationEventArgs> AppAuthorization;

    /// <summary>
    /// Reads the account off the UI thread and shows its name, or the error.
    /// </summary>
    public Task UpdateProfileAsync() {
      var configuration = (DropboxDestinationConfiguration)Destination.Configuration;
      _profileLabel.Text = LocalStrings.ConnectProgressMessage;
      var scheduler = TaskScheduler.FromCurrentSynchronizationContext();
      return new DropboxClient(configuration.AccessToken).Users.GetCurrentAccountAsync().ContinueWith(task => {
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
