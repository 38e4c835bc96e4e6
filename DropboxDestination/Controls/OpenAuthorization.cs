/*
 * Builds the Dropbox authorize URL on a background worker, then on completion opens it in the
 * browser and fires the wait callback and the authorization callback in that order. The control is
 * disabled with a wait cursor until the completion handler finishes, whether it shows an error box
 * or succeeds.
 */
using System;
using System.Diagnostics;
using System.Threading;
using System.Windows.Forms;
using Dropbox.Api;
using Net.Tortevik.Destination.Dropbox.Business;
using Net.Tortevik.Destination.Dropbox.Resources;

namespace Net.Tortevik.Destination.Dropbox.Controls {
  static class OpenAuthorization {
    internal static void DoAuthorization(Control control, Action<AppAuthorizationEventArgs> waitCodeAction, Action<AppAuthorizationEventArgs> authAction) {
      var worker = new System.ComponentModel.BackgroundWorker { WorkerSupportsCancellation = true };
      worker.DoWork += (o, args) => {
        try {
          var url = DropboxOAuth2Helper.GetAuthorizeUri(OAuthResponseType.Code, AppData.GetAppKey(), string.Empty);
          var result = new AppAuthorizationEventArgs(url.ToString());
          args.Result = result;
        } catch(Exception ex) {
          // The exception is returned as the result rather than thrown, so the completion handler
          // can show its message in a box.
          args.Result = ex;
        }
      };
      worker.RunWorkerCompleted += (o, args) => {
        try {
          if (args.Result is Exception) {
            MessageBox.Show((args.Result as Exception).Message, LocalStrings.DropboxExceptionMessage, MessageBoxButtons.OK, MessageBoxIcon.Error);
            return;
          }
          if (args.Result is AppAuthorizationEventArgs) {
            var result = args.Result as AppAuthorizationEventArgs;
            Process.Start(result.Url);
            waitCodeAction(result);
            // Waits one second between the wait and authorization callbacks, blocking the thread
            // running the completion handler meanwhile.
            Thread.Sleep(1000);
            authAction(result);
          }
        } finally {
          control.Enabled = true;
          control.Cursor = Cursors.Arrow;
        }
      };
      control.Enabled = false;
      control.Cursor = Cursors.WaitCursor;
      worker.RunWorkerAsync();
    }
  }
}
