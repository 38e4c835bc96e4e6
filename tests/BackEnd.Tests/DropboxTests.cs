using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Dropbox.Api;
using Net.Tortevik.Destination.CommonControls.Configuration;
using Net.Tortevik.Destination.Core;
using Net.Tortevik.Destination.Dropbox;
using Net.Tortevik.Destination.Dropbox.Controls;
using Xunit;

namespace BackEnd.Tests
{
    public class DropboxTests
    {
        /// <summary>
        /// A token for a new account of the Dropbox stand-in, got the way the settings view gets
        /// one: a code that the service gave out, exchanged.
        /// </summary>
        private static string NewToken(out string account)
        {
            // Eight hex digits of a new GUID keep each account name unique between tests.
            account = "account-" + Guid.NewGuid().ToString("N").Substring(0, 8);
            var code = GiveCode(account);
            // Blocks on the exchange; the returned access token belongs to the account written
            // behind the code.
            return DropboxOAuth2Helper.ProcessCodeFlowAsync(code, "tests-app-key", "tests-app-secret", null, null).Result.AccessToken;
        }

        private static string GiveCode(string account)
        {
            var code = Guid.NewGuid().ToString("N");
            var codes = Path.Combine(Stand.Get("DROPBOX_STANDIN_ROOT"), "codes");
            Directory.CreateDirectory(codes);
            // The code is the file name and the account is its content, which is what the exchange
            // later looks up.
            File.WriteAllText(Path.Combine(codes, code), account);
            return code;
        }

        private static DropboxDestinationConfiguration Configuration(string token, string path = null)
        {
            var configuration = new DropboxDestinationConfiguration
            {
                Path = path,
                JobDescription = new JobDescription { ProductName = "Backup Tests" },
                KeepInfo = new DefaultBackupKeepInfo()
            };
            // A null token leaves AccessToken unassigned rather than setting it to null.
            if (token != null) configuration.AccessToken = token;
            return configuration;
        }

        private static FileInfo LocalFile(string name, int size)
        {
            var path = Path.Combine(Stand.TempDir(), name);
            // The content is all zero bytes; only the size matters, for VerifyFile's size
            // comparison.
            File.WriteAllBytes(path, new byte[size]);
            return new FileInfo(path);
        }

        [Fact]
        public void ConfigurationInfo_IsSetByTokenOrSecret()
        {
            var configuration = Configuration(null, "backups");
            // Either an access token or an access secret marks the configuration as set; with both
            // null it is unset again.
            Assert.False(configuration.ConfigurationInfo.IsSet);
            configuration.AccessToken = "token-1";
            Assert.True(configuration.ConfigurationInfo.IsSet);
            configuration.AccessToken = null;
            configuration.AccessSecret = "secret";
            Assert.True(configuration.ConfigurationInfo.IsSet);
            configuration.AccessSecret = null;
            Assert.False(configuration.ConfigurationInfo.IsSet);
        }

        [Fact]
        public void Text_ShowsAccountAndFolder_TheErrorHintForARefusedToken_OrNotSet()
        {
            Stand.OnUiThread(() =>
            {
                string account;
                var token = NewToken(out account);
                var destination = Configuration(token, "backups").CreateDestination();
                // The account name is fetched in the background, so Text is read only after IsBusy
                // clears.
                Stand.WaitFor(() => !destination.IsBusy);
                Assert.Equal("Dropbox: " + account + ": /backups", destination.Text);

                var refused = Configuration("refused-token").CreateDestination();
                Stand.WaitFor(() => !refused.IsBusy);
                Assert.Equal("Cannot connect to Dropbox. See the error for details", refused.Text);
                Assert.Contains(refused.Consistency.Messages, x => x.Code == "text:error:local-dst" && x.Text.Contains("invalid_access_token"));

                var notSet = Configuration(null);
                var later = notSet.CreateDestination();
                Stand.WaitFor(() => !later.IsBusy);
                Assert.Equal("Dropbox is not authorized", later.Text);
                // Giving the existing configuration a token later updates the destination already
                // created from it; with no Path the folder shows as "/".
                notSet.AccessToken = token;
                Stand.WaitFor(() => later.Text == "Dropbox: " + account + ": /");
            });
        }

        [Fact]
        public void Consistency_UnauthorizedWithoutToken_ClearedWithOne()
        {
            var configuration = Configuration(null);
            var consistency = configuration.CreateDestination().Consistency;
            consistency.CheckConsistency();
            // Without a token the check yields exactly one message, coded "auth".
            Assert.Equal("auth", Assert.Single(consistency.Messages).Code);

            // Even a token the service never issued clears the "auth" message.
            configuration.AccessToken = "any";
            consistency.CheckConsistency();
            Assert.DoesNotContain(consistency.Messages, x => x.Code == "auth");
        }

        [Fact]
        public void ConnectionAndFiles_UploadSearchExistsCreateVerifyDelete()
        {
            string account;
            var destination = Configuration(NewToken(out account), "backups").CreateDestination();
            var connection = (DropboxDestinationConnection)destination.Connection;
            connection.IsActive = true;
            var client = connection.DropboxClient;
            // Activating twice keeps the same client; deactivating drops it.
            connection.IsActive = true;
            Assert.Same(client, connection.DropboxClient);
            connection.IsActive = false;
            Assert.Null(connection.DropboxClient);

            var files = destination.Files;
            var full = LocalFile("full.bak", 300);
            files.UploadFile(full);
            // A backslash path is taken relative to the configured folder, so diff.bak lands in a
            // new "sets" subfolder.
            files.UploadFile(LocalFile("diff.bak", 100), "sets\\diff.bak");
            files.UploadFile(LocalFile("notes.txt", 10), "notes.txt");
            files.CreateFolder("empty");

            // Root entries come back in name order and include folders, including "sets", which
            // was created implicitly by the upload.
            Assert.Equal(new[] { "empty", "full.bak", "notes.txt", "sets" }, files.Search(string.Empty, null).Select(x => x.Name));
            // The pattern applies only to the searched folder, so diff.bak inside "sets" is not
            // returned.
            Assert.Equal(new[] { "full.bak" }, files.Search(string.Empty, "*.bak").Select(x => x.Name));
            var diff = files.Search("sets", "d?ff.*").Single();
            // A result's Path is its parent folder under the configured root, not the file's own
            // path.
            Assert.Equal("/backups/sets", diff.Path);
            Assert.Equal(FileType.Folder, files.Search(string.Empty, "empty").Single().Type);

            Assert.True(files.IsFileExists("full.bak"));
            // IsFileExists is false for a folder of the same name.
            Assert.False(files.IsFileExists("sets"));
            Assert.True(files.IsFolderExists("sets"));
            Assert.False(files.IsFolderExists("missing"));

            string message;
            Assert.True(files.VerifyFile(full, "full.bak", out message));
            // Verification compares sizes: the remote 10 bytes against the local 300 gives this
            // message.
            Assert.False(files.VerifyFile(full, "notes.txt", out message));
            Assert.Equal("Size of the remote file (10) didn't equal to the local file (300).", message);

            files.DeleteFile("full.bak");
            Assert.False(files.IsFileExists("full.bak"));
            Assert.True(File.Exists(Path.Combine(Stand.Get("DROPBOX_STANDIN_ROOT"), "accounts", account, "backups", "sets", "diff.bak")));
            // "backups\\copy.bak" is relative to the configured "backups" folder, so the file ends
            // up in backups/backups.
            files.UploadFile(LocalFile("copy.bak", 5), "backups\\copy.bak");
            Assert.True(File.Exists(Path.Combine(Stand.Get("DROPBOX_STANDIN_ROOT"), "accounts", account, "backups", "backups", "copy.bak")));
        }

        [Fact]
        public void DestinationTest_UploadsAndDeletesATemporaryFile()
        {
            string account;
            var destination = Configuration(NewToken(out account), "test").CreateDestination();
            destination.Test.Run();
            Assert.Equal("Test was successful.", destination.Test.Result.Message);
            // The test upload is deleted afterwards, leaving the folder empty.
            Assert.Empty(destination.Files.Search(string.Empty, null));

            var refused = Configuration("refused-token").CreateDestination();
            // A refused token makes the test throw a DestinationException with code 5000.
            Assert.Equal(5000, Assert.Throws<DestinationException>(() => refused.Test.Run()).Code);
        }

        [Fact]
        public void SettingsView_AuthorizeExchangesTheCode_ThenShowsTheProfile()
        {
            Stand.OnUiThread(() =>
            {
                // The path appears only when the authorize URL with this client id is opened.
                var opened = Stand.Browser("https://www.dropbox.com/oauth2/authorize?response_type=code&client_id=tests-app-key");
                var account = "account-" + Guid.NewGuid().ToString("N").Substring(0, 8);
                var code = GiveCode(account);

                var configuration = Configuration(null, "backups");
                using (var form = new Form())
                using (var timer = new Timer { Interval = 100 })
                {
                    var control = new DropboxConfigurationControl();
                    form.Controls.Add(control);
                    control.Configuration = configuration;
                    form.Show();
                    // The cleanup settings edit the configuration's own KeepInfo object.
                    Assert.Same(configuration.KeepInfo, ((CleanupConfigControl)control.Controls.Find("cleanupConfigControl1", true).Single()).KeepInfo);
                    var authorize = (AuthorizeControl)control.Controls.Find("AuthorizeControl", true).Single();
                    Assert.True(authorize.Visible);

                    // Fills the code dialog and closes it with OK. The authorize click blocks on
                    // the dialog until this runs, and later ticks find no dialog and do nothing.
                    timer.Tick += (sender, e) =>
                    {
                        var dialog = Application.OpenForms.OfType<AuthCodeForm>().FirstOrDefault();
                        if (dialog == null) return;
                        dialog.Controls.Find("codeTextBox", true).Single().Text = code;
                        dialog.DialogResult = DialogResult.OK;
                    };
                    timer.Start();
                    authorize.authorizeButton.PerformClick();

                    // The profile is loaded in the background after the token is stored, so the
                    // test waits for it.
                    Stand.WaitFor(() => control.Controls.Find("profileLabel", true).Any(x => x.Text.Contains(account)));
                    Assert.True(File.Exists(opened));
                    Assert.False(string.IsNullOrEmpty(configuration.AccessToken));
                    Assert.Equal("Signed in to Dropbox as " + account, control.Controls.Find("profileLabel", true).Single().Text);
                }

                using (var form = new Form())
                {
                    var control = new DropboxConfigurationControl();
                    form.Controls.Add(control);
                    control.Configuration = Configuration(configuration.AccessToken);
                    form.Show();
                    // With a token already present, the authorize control is not there at all
                    // rather than hidden.
                    Assert.Empty(control.Controls.Find("AuthorizeControl", true));
                    Stand.WaitFor(() => control.Controls.Find("profileLabel", true).Any(x => x.Text.Contains(account)));

                    string other;
                    // Assigning a new configuration reloads the profile for that configuration's
                    // account.
                    control.Configuration = Configuration(NewToken(out other));
                    Stand.WaitFor(() => control.Controls.Find("profileLabel", true).Any(x => x.Text.Contains(other)), "the other account");
                }
            });
        }
    }
}
