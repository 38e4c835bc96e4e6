/*
 * Tests cover the destination catalogue: lookup and plug-in loading of destination metadata, the
 * selection form with its licence gate, and the destination list control. The UI tests run inside
 * Stand.OnUiThread and drive controls the way a user would. Raise invokes a control's protected
 * On* handler by reflection, because those events cannot be raised from outside. Modal dialogs are
 * answered by the timer from Answer, which must be running before the click that opens the dialog,
 * since that click does not return until the dialog closes. Destinations.GetJobDescription is
 * static state, so the form test sets it and clears it again in a finally block.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using DestinationsProvider;
using DestinationsProvider.Controls;
using Net.Tortevik.Destination.CommonControls.Configuration;
using Net.Tortevik.Destination.Core;
using Net.Tortevik.Destination.Dropbox;
using Net.Tortevik.Destination.S3;
using Xunit;

namespace BackEnd.Tests
{
    public class CatalogueTests
    {
        private static void Raise(object target, string method, EventArgs e)
        {
            // Takes the first non-public instance method with this name and exactly one parameter,
            // which picks the EventArgs overload; First throws if the type has no such method.
            var info = target.GetType().GetMethods(BindingFlags.Instance | BindingFlags.NonPublic).First(x => x.Name == method && x.GetParameters().Length == 1);
            info.Invoke(target, new object[] { e });
        }

        private static void ClickLink(LinkLabel link)
        {
            // A label with no links gets null as the link argument instead of an index error.
            Raise(link, "OnLinkClicked", new LinkLabelLinkClickedEventArgs(link.Links.Count > 0 ? link.Links[0] : null));
        }

        /// <summary>
        /// Answers the first open window that act takes, from a timer, so a modal dialog can be
        /// answered while it is shown.
        /// </summary>
        private static Timer Answer(Func<Form, bool> act)
        {
            // A WinForms Timer ticks on the UI thread's message loop, and a modal ShowDialog keeps
            // pumping that loop, so the tick still runs while the dialog blocks the calling click.
            var timer = new Timer { Interval = 100 };
            timer.Tick += (sender, e) =>
            {
                // ToList takes a snapshot because act may close a form, which changes OpenForms
                // during enumeration. Any stops at the first form act accepts, and the timer stops
                // so it does not act on a later dialog.
                if (Application.OpenForms.Cast<Form>().ToList().Any(act)) timer.Stop();
            };
            timer.Start();
            // Callers wrap the timer in using, so disposing it stops the ticks even when act never
            // returns true.
            return timer;
        }

        private static T Find<T>(Control parent, string name = null) where T : Control
        {
            // Searches depth-first through all descendants; a null name matches the first control
            // of type T, and First throws when nothing matches.
            return All(parent).OfType<T>().First(x => name == null || x.Name == name);
        }

        private static IEnumerable<Control> All(Control parent)
        {
            // Pre-order and lazy: each child is yielded before its own subtree, so Find prefers
            // outer controls over nested ones.
            foreach (Control child in parent.Controls)
            {
                yield return child;
                foreach (var grandChild in All(child)) yield return grandChild;
            }
        }

        [Fact]
        public void Catalogue_ItemsLookupsAndPlugInLoading()
        {
            // The catalogue order is fixed at these eight keys, and the selection form shows its
            // tiles in the same order.
            Assert.Equal(new[] { "Folder", "FTP", "Dropbox", "Boxcom", "GoogleDrive", "AmazonS3", "SkyDrive", "AzureStorage" }, Destinations.Items.Select(x => x.ConfigurationKey));
            // Metadata can also be looked up from a configuration instance, by its type.
            Assert.Equal("Dropbox", Destinations.FindMetaData(new DropboxDestinationConfiguration()).ConfigurationKey);
            Assert.Null(Destinations.FindMetaData("Unknown"));
            Assert.NotNull(Destinations.FindMetaData("AmazonS3").GetPicture());

            var s3 = Destinations.FindMetaData("AmazonS3").CreateConfiguration();
            var dropbox = Destinations.FindMetaData("Dropbox").CreateConfiguration();
            Assert.Equal(typeof(S3DestinationConfiguration).FullName, s3.GetType().FullName);
            Assert.NotNull(s3.KeepInfo);
            Assert.Equal(typeof(DropboxDestinationConfiguration).FullName, Destinations.FindMetaData("Dropbox").GetConfigurationType().FullName);
            // Only the Dropbox configuration survives the type filter; the S3 entry and the null
            // entry are both dropped.
            Assert.Same(dropbox, Destinations.SelectConfigurations<DropboxDestinationConfiguration>(new[] { s3, dropbox, null }).Single());

            // Metadata that is not installed gives null instead of throwing.
            Assert.Null(new DestinationMetaData { IsInstalled = false }.CreateConfiguration());
            Assert.Equal("Cannot instantiate the configuration", Assert.Throws<InvalidOperationException>(() => Destinations.FindMetaData("Boxcom").CreateConfiguration()).Message);
            // Here the assembly name is real but the class name is not, and that ends in the same
            // error as a failing destination.
            var missingClass = new DestinationMetaData { IsInstalled = true, DestinationPath = string.Empty, AssemblyFileName = "AS3Destination.dll", ConfigurationClassName = "Net.Tortevik.Destination.S3.Missing" };
            Assert.Equal("Cannot instantiate the configuration", Assert.Throws<InvalidOperationException>(() => missingClass.CreateConfiguration()).Message);
            // A failure to load the type has its own message, separate from a failure to
            // instantiate.
            Assert.Equal("Cannot load configuration type", Assert.Throws<InvalidOperationException>(() => Destinations.FindMetaData("GoogleDrive").GetConfigurationType()).Message);
        }

        [Fact]
        public void SelectForm_TilesLicenceGateUpgradeTrialStatusAndOk()
        {
            Stand.OnUiThread(() =>
            {
                // The test waits for this returned path to exist as proof that the upgrade URL was
                // opened.
                var opened = Stand.Browser("https://upgrade.example.test/buy");
                var job = new JobDescription { ExecutionMode = ApplicationExecutionMode.RequireLicense, UpgradeUrl = "https://upgrade.example.test/buy", ProductName = "Backup Tests" };
                // The form reads the job through this static hook each time it checks, so changing
                // job.ExecutionMode later takes effect at once.
                Destinations.GetJobDescription = () => job;
                try
                {
                    // Licence level 0 under RequireLicense locks the S3 tile behind an upgrade.
                    using (var form = new DestinationSelectForm { LicenseLevel = 0, UpgradeUrl = job.UpgradeUrl })
                    {
                        var created = new List<IDestinationConfiguration>();
                        var trials = new List<DestinationMetaData>();
                        form.CreateConfiguration += (sender, e) => created.Add(e.Configuration);
                        form.RequestTrialMode += (sender, e) => trials.Add(e.DestinationMeta);
                        form.Show();
                        // DoEvents lets the form finish loading and building its tiles before they
                        // are read.
                        Application.DoEvents();

                        var tiles = All(form).OfType<DestinationSelectItemControl>().ToList();
                        Assert.Equal(Destinations.Items.Select(x => x.ConfigurationKey), tiles.Select(x => x.DestinationMeta.ConfigurationKey));
                        var s3Tile = tiles.Single(x => x.DestinationMeta.ConfigurationKey == "AmazonS3");
                        var s3Meta = Find<DestinationMetaControl>(s3Tile);
                        Assert.True(s3Meta.UpgradeLinkLabel.Visible);
                        Assert.Equal("Professional version or above", s3Meta.UpgradeLinkLabel.Text);

                        // Clicking a locked tile creates no configuration.
                        Raise(s3Tile, "OnClick", EventArgs.Empty);
                        Assert.Empty(created);
                        // The trial link raises RequestTrialMode with the tile's own metadata, not
                        // a copy.
                        ClickLink(s3Meta.SetTrialLinkLabel);
                        Assert.Same(s3Tile.DestinationMeta, trials.Single());
                        ClickLink(s3Meta.UpgradeLinkLabel);
                        Stand.WaitFor(() => File.Exists(opened), "the upgrade page");

                        // The upgrade label's visibility follows the live execution mode: Backup
                        // hides it, and Trial lets the Dropbox click below go through.
                        job.ExecutionMode = ApplicationExecutionMode.Backup;
                        Assert.False(s3Meta.UpgradeLinkLabel.Visible);
                        job.ExecutionMode = ApplicationExecutionMode.Trial;
                        var dropboxTile = tiles.Single(x => x.DestinationMeta.ConfigurationKey == "Dropbox");
                        Raise(dropboxTile, "OnClick", EventArgs.Empty);

                        var configuration = (DropboxDestinationConfiguration)created.Single();
                        Assert.Equal("Dropbox", form.Text);
                        var configurationControl = Find<ConfigurationControl>(form);
                        Assert.Same(configuration, configurationControl.Configuration);
                        var status = (StatusStrip)form.Controls.Find("statusStrip1", true).Single();
                        var warning = status.Items["warningStatusLabel"];
                        // The consistency check runs in the background, so the test waits for the
                        // status text instead of reading it once.
                        Stand.WaitFor(() => warning.Text == "Access to Dropbox is not authorized. Click Authorize to sign in", "the consistency message");

                        // With no token, the connection test ends in a Dropbox error shown in the
                        // same status label.
                        configurationControl.testButton.PerformClick();
                        Stand.WaitFor(() => warning.Text.StartsWith("Dropbox destination error."), "the test result");

                        configurationControl.okButton.PerformClick();
                        Assert.Equal(DialogResult.OK, form.DialogResult);
                        Assert.Same(configuration, form.Configuration);

                        // Escape hides the form after OK has set DialogResult and Configuration.
                        Raise(form, "OnKeyUp", new KeyEventArgs(Keys.Escape));
                        Assert.False(form.Visible);
                    }
                }
                finally
                {
                    Destinations.GetJobDescription = null;
                }
            });
        }

        [Fact]
        public void DestinationList_LoadAddMoveReplaceRemoveClearAndPlaceholder()
        {
            Stand.OnUiThread(() =>
            {
                // Each configuration gets its own KeepInfo and JobDescription so it can create a
                // destination outside the selection form.
                var s3 = new S3DestinationConfiguration { Bucket = "first", KeepInfo = new DefaultBackupKeepInfo(), JobDescription = new JobDescription() };
                var dropbox = new DropboxDestinationConfiguration { Path = "backups", KeepInfo = new DefaultBackupKeepInfo(), JobDescription = new JobDescription() };
                using (var form = new Form())
                {
                    var list = new DestinationListControl { Dock = DockStyle.Fill };
                    form.Controls.Add(list);
                    form.Show();
                    var addClicks = 0;
                    var added = new List<IBackupDestination>();
                    var deleted = new List<IBackupDestination>();
                    var changed = new List<IBackupDestination>();
                    list.ClickAddDestination += (sender, e) => addClicks++;
                    list.AddDestination += (sender, e) => added.Add(e.Destination);
                    list.DeleteDestination += (sender, e) => deleted.Add(e.Destination);
                    list.ChangeDestinationConfiguration += (sender, e) => changed.Add(e.Destination);
                    Func<IEnumerable<DestinationItemControl>> rows = () => All(list).OfType<DestinationItemControl>();

                    // The add link only raises ClickAddDestination; it adds nothing to the list.
                    ClickLink(Find<LinkLabel>(list, "addLinkLabel"));
                    Assert.Equal(1, addClicks);

                    // Loading raises AddDestination once per configuration, in order, and builds
                    // one row per destination.
                    list.LoadFromConfigurations(new IDestinationConfiguration[] { s3, dropbox });
                    Assert.Equal(new IDestinationConfiguration[] { s3, dropbox }, list.ToConfigurationList());
                    Assert.Equal(list.Destinations, rows().Select(x => x.Destination));
                    Assert.Equal(list.Destinations, added);
                    Assert.Empty(All(list).OfType<EmptyDestinationListControl>());

                    // The licence level is pushed down to every row; at level 1 the S3 row shows
                    // its licence label and at level 2 hides it.
                    list.LicenseLevel = 1;
                    Assert.All(rows(), x => Assert.Equal(1, x.LicenseLevel));
                    Assert.True(Find<Label>(rows().First(), "licenseLabel").Visible);
                    list.LicenseLevel = 2;
                    Assert.False(Find<Label>(rows().First(), "licenseLabel").Visible);

                    var destinations = list.Destinations;
                    var first = destinations[0];
                    // The move is made with events off, and then a single ItemMoved (new index 1,
                    // old index 0) is raised through BindingList's protected OnListChanged. The
                    // control therefore reorders its rows instead of seeing a remove and an add.
                    // S3 ends at index 1 and Dropbox at 0.
                    destinations.RaiseListChangedEvents = false;
                    destinations.RemoveAt(0);
                    destinations.Add(first);
                    destinations.RaiseListChangedEvents = true;
                    Raise(destinations, "OnListChanged", new ListChangedEventArgs(ListChangedType.ItemMoved, 1, 0));
                    Assert.Equal(destinations, rows().Select(x => x.Destination));

                    var s3Row = rows().Last();
                    // The answer returns false until a dialog holding a ConfigurationControl is
                    // open, then edits the bucket and presses OK.
                    using (Answer(dialog =>
                    {
                        var view = All(dialog).OfType<ConfigurationControl>().FirstOrDefault();
                        if (view == null) return false;
                        Find<TextBox>(view, "bucketTextBox").Text = "edited";
                        view.okButton.PerformClick();
                        return true;
                    }))
                    {
                        Find<Button>(s3Row, "settingsButton").PerformClick();
                    }
                    // Editing replaces the configuration with a new one: the original s3 keeps
                    // "first". The destination and its row stay the same object, and
                    // ChangeDestinationConfiguration is raised once.
                    var replaced = (S3DestinationConfiguration)destinations[1].Configuration;
                    Assert.Equal("edited", replaced.Bucket);
                    Assert.Equal("first", s3.Bucket);
                    Assert.Same(destinations[1], changed.Single());
                    Assert.Same(destinations[1], s3Row.Destination);

                    string refused = null, shown = null;
                    using (Answer(dialog =>
                    {
                        var view = All(dialog).OfType<ConfigurationControl>().FirstOrDefault();
                        if (view == null) return false;
                        // The Dropbox row has no token. The test is started only once, and the
                        // answer keeps returning false, so the timer keeps ticking, until a result
                        // exists. The result's message must then match the dialog's status label.
                        if (view.testButton.Enabled && view.Destination.Test.Result == null) view.testButton.PerformClick();
                        if (!view.testButton.Enabled || view.Destination.Test.Result == null) return false;
                        refused = view.Destination.Test.Result.Message;
                        shown = Find<Label>(dialog, "statusLabel").Text;
                        view.cancelButton.PerformClick();
                        return true;
                    }))
                    {
                        Find<Button>(rows().First(), "settingsButton").PerformClick();
                    }
                    Assert.NotEmpty(refused);
                    Assert.Equal(refused, shown);

                    list.IsConfirmationRemove = true;
                    // With confirmation on, the first press answered No keeps the row and the
                    // second answered Yes removes it, so exactly one DeleteDestination is raised.
                    foreach (var answer in new[] { "No", "Yes" })
                    {
                        using (Answer(dialog =>
                        {
                            // Removing "&" strips mnemonic markers, so "&Yes" matches "Yes".
                            var button = All(dialog).OfType<Button>().FirstOrDefault(x => x.Text.Replace("&", "") == answer);
                            if (button == null) return false;
                            button.PerformClick();
                            return true;
                        }))
                        {
                            Find<Button>(s3Row, "removeButton").PerformClick();
                        }
                    }
                    Assert.Same(s3Row.Destination, deleted.Single());
                    Assert.Single(destinations);

                    // Clearing the bound list removes every row and brings back the empty-list
                    // placeholder.
                    destinations.Clear();
                    Assert.Empty(rows());
                    Assert.Single(All(list).OfType<EmptyDestinationListControl>());
                }

                using (var form = new Form())
                {
                    var list = new DestinationListControl { Dock = DockStyle.Fill };
                    form.Controls.Add(list);
                    // Rows loaded before the form is shown still get the list's width minus its
                    // horizontal padding once it is laid out.
                    list.LoadFromConfigurations(new IDestinationConfiguration[] { s3 });
                    form.Show();
                    Assert.Equal(list.Width - list.Padding.Horizontal, All(list).OfType<DestinationItemControl>().Single().Width);
                }
            });
        }
    }
}
