using System;
using System.Collections.Concurrent;
using System.Runtime.ExceptionServices;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace BackEnd.Tests
{
    /// <summary>
    /// Where the stand-ins that tests/run.sh starts are, from its environment.
    /// </summary>
    static class Stand
    {
        public static string Get(string name)
        {
            var value = Environment.GetEnvironmentVariable(name);
            Assert.False(string.IsNullOrEmpty(value), name + " is not set: run the tests with tests/run.sh");
            return value;
        }

        public static int Port(string name)
        {
            return int.Parse(Get(name));
        }

        /// <summary>
        /// Points the process's HTTP proxy at a stand-in, as http_proxy does for a run.
        /// </summary>
        public static void UseProxy(string name)
        {
            WebRequest.DefaultWebProxy = new WebProxy(Get(name));
        }

        /// <summary>
        /// Accepts the TLS stand-ins' own certificate (SMTP_TLS_CERT) while the result is not
        /// disposed, as a machine that trusts it would.
        /// </summary>
        public static IDisposable TrustStandInCertificate()
        {
            var certificate = new X509Certificate2(Get("SMTP_TLS_CERT"));
            ServicePointManager.ServerCertificateValidationCallback = (sender, cert, chain, errors) => cert != null && cert.GetCertHashString() == certificate.GetCertHashString();
            return new Trust();
        }

        private class Trust : IDisposable
        {
            public void Dispose()
            {
                ServicePointManager.ServerCertificateValidationCallback = null;
            }
        }

        /// <summary>
        /// Waits for a condition that another thread brings about.
        /// </summary>
        public static void WaitFor(Func<bool> condition, string what = "the condition", int seconds = 20)
        {
            var end = DateTime.Now.AddSeconds(seconds);
            while (!condition())
            {
                Assert.True(DateTime.Now < end, "timed out waiting for " + what);
                System.Windows.Forms.Application.DoEvents();
                Thread.Sleep(20);
            }
        }

        /// <summary>
        /// The JSON files a stand-in keeps, newest last.
        /// </summary>
        public static string[] Kept(string dirVariable)
        {
            var dir = Get(dirVariable);
            return Directory.Exists(dir) ? Directory.GetFiles(dir, "*.json").OrderBy(File.GetLastWriteTimeUtc).ThenBy(x => x).Select(File.ReadAllText).ToArray() : new string[0];
        }

        /// <summary>
        /// Windows Forms under Mono hands what workers post back to the first thread that used
        /// it, so every test that shows windows or waits for a worker runs on this one thread.
        /// </summary>
        private static readonly BlockingCollection<Action> UiWork = new BlockingCollection<Action>();

        static Stand()
        {
            var ready = new ManualResetEventSlim();
            var thread = new Thread(() =>
            {
                System.Windows.Forms.Application.SetUnhandledExceptionMode(System.Windows.Forms.UnhandledExceptionMode.ThrowException);
                SynchronizationContext.SetSynchronizationContext(new System.Windows.Forms.WindowsFormsSynchronizationContext());
                ready.Set();
                foreach (var work in UiWork.GetConsumingEnumerable())
                {
                    work();
                }
            }) { IsBackground = true };
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            ready.Wait();
        }

        /// <summary>
        /// Runs a test on the UI thread, as the program's own UI thread would run it.
        /// </summary>
        public static void OnUiThread(Action test)
        {
            ExceptionDispatchInfo error = null;
            using (var done = new ManualResetEventSlim())
            {
                UiWork.Add(() =>
                {
                    try
                    {
                        test();
                    }
                    catch (Exception ex)
                    {
                        error = ExceptionDispatchInfo.Capture(ex);
                    }
                    finally
                    {
                        done.Set();
                    }
                });
                done.Wait();
            }
            if (error != null)
            {
                error.Throw();
            }
        }

        /// <summary>
        /// Mono runs an address given to Process.Start as a path to a program, under the working
        /// folder (tests/run.sh runs the tests in a folder of their own): a script at that path
        /// stands in for the browser. Gives the file that the script writes when it is opened.
        /// </summary>
        public static string Browser(string address)
        {
            var opened = Path.Combine(TempDir(), "opened");
            var page = Path.GetFullPath(address.Replace("//", "/"));
            Directory.CreateDirectory(Path.GetDirectoryName(page));
            File.WriteAllText(page, "#!/bin/sh\necho \"$0\" > " + opened + "\n");
            System.Diagnostics.Process.Start("chmod", "+x \"" + page + "\"").WaitForExit();
            return opened;
        }

        public static string TempDir()
        {
            var dir = Path.Combine(Path.GetTempPath(), "backend-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }
    }
}
