/*
 * Carries an authorization URL to event handlers, with a Token property handlers can set.
 */
using System;

namespace Net.Tortevik.Destination.Dropbox.Controls {
  public class AppAuthorizationEventArgs : EventArgs {
    public AppAuthorizationEventArgs(string url) {
      Url = url;
    }

    public string Url { get; private set; }
    public string Token { get; set; }
  }
}
