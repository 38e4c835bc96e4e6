/*
 * A sample host for the destination libraries. With no arguments it opens a window that lists
 * destinations; otherwise it runs one command-line job and returns its exit code. Both modes share
 * one JobDescription, which is handed to the destination catalogue and to each configuration
 * created. A command is either an email job run by the Email class or a destination job. For a
 * destination job, the first positional argument is a catalogue key and name=value pairs set
 * configuration properties.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using DestinationsProvider;
using DestinationsProvider.Controls;
using Net.Tortevik.BackupCore.Business;
using Net.Tortevik.BackupCore.Settings;
using Net.Tortevik.Destination.Core;
using SqlBF.Net;

namespace Example
{
    /// <summary>
    /// Does the loading program's part: hands the job description in, shows the destination list,
    /// and runs one job from the command line.
    /// </summary>
    static class Program
    {
        private static readonly JobDescription Job = new JobDescription();

        [STAThread]
        static int Main(string[] args)
        {
            // This is set first, so the catalogue hands out this same instance in both modes.
            Destinations.GetJobDescription = () => Job;
            if (args.Length == 0)
            {
                Application.EnableVisualStyles();
                // The parts leave a failure in a window's handler to the loading program: show it
                // and keep running.
                Application.SetUnhandledExceptionMode(UnhandledExceptionMode.CatchException);
                Application.ThreadException += (sender, e) => MessageBox.Show(Net.Tortevik.Destination.Utils.ExceptionTool.GetFullMessage(e.Exception), Job.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                // Auto install is turned off so that creating the form does not make Windows Forms
                // install its own context over the one set on the next line.
                WindowsFormsSynchronizationContext.AutoInstall = false;
                SynchronizationContext.SetSynchronizationContext(new PostedFailureContext());
                Application.Run(new MainForm(Job));
                return 0;
            }
            try
            {
                // After the command, arguments containing '=' become name/value pairs split at the
                // first '=', and the rest stay positional in order. For example, "upload Key
                // Path=/b x.zip" gives values {Path: "/b"} and arguments ["Key", "x.zip"], while
                // "a=b=c" gives name a with value "b=c". A repeated name makes ToDictionary throw,
                // which is reported below.
                return Run(args[0], args.Skip(1).Where(x => x.Contains("=")).ToDictionary(x => x.Substring(0, x.IndexOf('=')), x => x.Substring(x.IndexOf('=') + 1)), args.Skip(1).Where(x => !x.Contains("=")).ToArray());
            }
            catch (Exception ex)
            {
                Console.WriteLine("Failed: " + Net.Tortevik.Destination.Utils.ExceptionTool.GetFullMessage(ex));
                // Any exception from parsing or from a job, including missing arguments, ends with
                // exit code 1.
                return 1;
            }
        }

        private static int Run(string command, Dictionary<string, string> values, string[] arguments)
        {
            switch (command)
            {
                case "SendEmail":
                    // Only the exact string "true" sets the flag; any other value, or none, gives
                    // false. Absent names read as empty strings through Value.
                    Email.SendEmail(Smtp(values), Value(values, "Subject"), Value(values, "Body"), Value(values, "Zero") == "true", Settings(values), Value(values, "UserId"));
                    Console.WriteLine("Sent.");
                    return 0;
                case "TestSMTP":
                    var smtp = Smtp(values);
                    var code = Email.TestSMTP(smtp.SmtpServer, smtp.SmtpPort, smtp.SmtpUser, smtp.SmtpPassword, smtp.EnableSsl);
                    Console.WriteLine(code == 0 ? "SMTP settings accepted." : Email.ResolveSmtpError(code));
                    // A nonzero SMTP test code is printed as its resolved text and exits with 1.
                    return code == 0 ? 0 : 1;
                case "SendWebLog":
                    Email.SendWebLog(Value(values, "Subject"), Value(values, "Body"), Settings(values), Value(values, "UserId"));
                    Console.WriteLine("Sent.");
                    return 0;
                case "SendFeedback":
                    Email.SendFeedback(Value(values, "Text"), Settings(values), Value(values, "UserId"));
                    Console.WriteLine("Sent.");
                    return 0;
            }
            // Any command not matched above is treated as a destination job. With no positional
            // argument, arguments[0] throws and the run fails with exit code 1.
            return RunDestinationJob(command, Destination(arguments[0], values), arguments.Skip(1).ToArray());
        }

        /// <summary>
        /// Every destination job runs behind the destination's own licence check.
        /// </summary>
        private static int RunDestinationJob(string command, IBackupDestination destination, string[] arguments)
        {
            string message;
            // The consistency job runs before the licence check, so it reports even where
            // execution would be refused, and it exits with 0 whether or not messages were found.
            if (command == "consistency")
            {
                destination.Consistency.CheckConsistency();
                foreach (var item in destination.Consistency.Messages) Console.WriteLine(item.Code + ": " + item.Text);
                Console.WriteLine(destination.Consistency.Messages.Any() ? "Not consistent." : "Consistent.");
                return 0;
            }
            var allowed = destination.CheckExecution(out message);
            Console.WriteLine(allowed ? "Execution allowed." : message);
            // The check job stops after printing the result. A refused execution returns 2 for
            // every job past this point, so no file operation runs.
            if (!allowed || command == "check") return allowed ? 0 : 2;
            var files = destination.Files;
            switch (command)
            {
                case "test":
                    destination.Test.Run();
                    Console.WriteLine(destination.Test.Result.Message);
                    break;
                case "upload":
                    // With a second argument the file goes to that remote path; otherwise the
                    // one-argument overload decides the place.
                    if (arguments.Length > 1) files.UploadFile(new FileInfo(arguments[0]), arguments[1]); else files.UploadFile(new FileInfo(arguments[0]));
                    Console.WriteLine("Uploaded.");
                    break;
                case "search":
                    // A missing folder argument searches the empty path, and a missing pattern
                    // passes null on to Search.
                    foreach (var file in files.Search(arguments.ElementAtOrDefault(0) ?? string.Empty, arguments.ElementAtOrDefault(1)))
                        Console.WriteLine("{0}\t{1}\t{2}", file.Type, file.Path, file.Name);
                    break;
                case "verify":
                    var same = files.VerifyFile(new FileInfo(arguments[0]), arguments[1], out message);
                    Console.WriteLine(same ? "Verified." : message);
                    // The job exits with 1 and prints VerifyFile's message when the remote file
                    // does not match.
                    return same ? 0 : 1;
                case "delete":
                    files.DeleteFile(arguments[0]);
                    Console.WriteLine("Deleted.");
                    break;
                default:
                    Console.WriteLine("Unknown job: " + command);
                    return 1;
            }
            return 0;
        }

        /// <summary>
        /// A configuration made from the catalogue by key, with the values given set by name.
        /// </summary>
        private static IBackupDestination Destination(string key, Dictionary<string, string> values)
        {
            var configuration = Destinations.FindMetaData(key).CreateConfiguration();
            configuration.JobDescription = Job;
            foreach (var value in values)
            {
                // Each name=value pair sets the property of that name. Nullable types convert
                // through their underlying type and text is parsed with the invariant culture, so
                // "21" becomes an int. A name with no matching property gives a null descriptor,
                // and the next line throws.
                var property = TypeDescriptor.GetProperties(configuration)[value.Key];
                var type = Nullable.GetUnderlyingType(property.PropertyType) ?? property.PropertyType;
                property.SetValue(configuration, TypeDescriptor.GetConverter(type).ConvertFromInvariantString(value.Value));
            }
            return configuration.CreateDestination();
        }

        private static string Value(Dictionary<string, string> values, string name)
        {
            string value;
            return values.TryGetValue(name, out value) ? value : string.Empty;
        }

        private static Settings Settings(Dictionary<string, string> values)
        {
            var file = Value(values, "Settings");
            // An empty or absent Settings value falls back to example-settings.xml, resolved
            // against the working directory.
            return new Settings(file.Length > 0 ? file : "example-settings.xml");
        }

        private static ISmtpInfo Smtp(Dictionary<string, string> values)
        {
            return new SmtpInfo
            {
                SmtpServer = Value(values, "Server"),
                SmtpPort = int.Parse(Value(values, "Port")),
                SmtpUser = Value(values, "User"),
                SmtpPassword = Value(values, "Password"),
                EnableSsl = Value(values, "Ssl") == "true",
                AddressFrom = Value(values, "From"),
                AddressTo = Value(values, "To")
            };
        }
    }

    /// <summary>
    /// Mono keeps a failure of a call posted to the UI thread (a worker's completion) to itself;
    /// this hands it to Application.ThreadException, as the framework does.
    /// </summary>
    class PostedFailureContext : SynchronizationContext
    {
        /// <summary>
        /// This is built along with the context in Main on the UI thread, before Application.Run,
        /// so the calls it posts run on that thread.
        /// </summary>
        private readonly SynchronizationContext _context = new WindowsFormsSynchronizationContext();

        public override void Post(SendOrPostCallback d, object state)
        {
            // The callback is wrapped so that an exception is caught on the UI thread and passed
            // to Application.OnThreadException, which raises the ThreadException handler set in
            // Main.
            _context.Post(x =>
            {
                try
                {
                    d(x);
                }
                catch (Exception ex)
                {
                    Application.OnThreadException(ex);
                }
            }, state);
        }

        public override void Send(SendOrPostCallback d, object state)
        {
            // Send is not wrapped, so an exception from a sent call goes back to its caller.
            _context.Send(d, state);
        }

        public override SynchronizationContext CreateCopy()
        {
            // A copy is this same instance, so code that copies the current context still posts
            // through the wrapper.
            return this;
        }
    }

    class SmtpInfo : ISmtpInfo
    {
        public string AddressTo { get; set; }
        public string AddressFrom { get; set; }
        public string SmtpServer { get; set; }
        public int SmtpPort { get; set; }
        public bool EnableSsl { get; set; }
        public string SmtpUser { get; set; }
        public string SmtpPassword { get; set; }
    }

    /// <summary>
    /// No licence validator is present, so the job runs as unlicensed and the licence checks
    /// refuse what needs a licence.
    /// </summary>
    class JobDescription : IJobDescription
    {
        /// <summary>
        /// Subscribers are discarded and no change is ever raised, since every value below is
        /// fixed.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged { add { } remove { } }

        public ApplicationExecutionMode ExecutionMode { get { return ApplicationExecutionMode.RequireLicense; } }

        public int LicenseLevel { get { return 0; } }

        public string UpgradeUrl { get { return "https://upgrade.example.test/"; } }

        public string ProductName { get { return "Back end example"; } }

        public IEnumerable<object> ActiveRequests { get { return new object[0]; } }
    }

    class MainForm : Form
    {
        private readonly JobDescription _job;
        private readonly DestinationListControl _list = new DestinationListControl { Dock = DockStyle.Fill, IsConfirmationRemove = true };

        public MainForm(JobDescription job)
        {
            _job = job;
            Text = job.ProductName;
            Width = 520;
            Height = 360;
            var addButton = new Button { Text = "Add destination...", Dock = DockStyle.Bottom };
            addButton.Click += (sender, e) => AddDestination();
            // The button and the list's own add request open the same dialog.
            _list.ClickAddDestination += (sender, e) => AddDestination();
            Controls.Add(_list);
            Controls.Add(addButton);
        }

        private void AddDestination()
        {
            using (var form = new DestinationSelectForm { LicenseLevel = _job.LicenseLevel, UpgradeUrl = _job.UpgradeUrl })
            {
                // Each configuration the dialog creates gets the shared job description, as
                // Destination does on the command line.
                form.CreateConfiguration += (sender, e) => e.Configuration.JobDescription = _job;
                if (form.ShowDialog(this) == DialogResult.OK)
                {
                    // Only an OK result adds a destination; cancelling leaves the list unchanged,
                    // and the using block disposes the dialog either way.
                    _list.Destinations.Add(form.Configuration.CreateDestination());
                }
            }
        }
    }
}
