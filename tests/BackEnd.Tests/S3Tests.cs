/*
 * Tests the S3 destination against an S3 server reached through the proxy named in S3_PROXY.
 * Configuration builds a configuration with fixed keys, the given bucket, plain HTTP and a test
 * job description that requires a licence at a chosen level. NewBucket gives each test its own
 * bucket, so tests do not see each other's objects. The tests cover timeout bounds, display text,
 * consistency rules, licence checks, bucket creation, one-put and multipart uploads, search with
 * paging, size checks, the built-in test run and the storage classes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Amazon.S3;
using Amazon.S3.Model;
using Net.Tortevik.Destination.Core;
using Net.Tortevik.Destination.S3;
using Xunit;

namespace BackEnd.Tests
{
    public class S3Tests
    {
        /// <summary>
        /// xUnit runs this constructor before every test. The Get call only fails early if
        /// AWS_ENDPOINT_URL_S3 is missing; its value is unused. UseProxy then sets the process-wide
        /// default proxy.
        /// </summary>
        public S3Tests()
        {
            Stand.Get("AWS_ENDPOINT_URL_S3");
            Stand.UseProxy("S3_PROXY");
        }

        /// <summary>
        /// Level 2 by default, since CheckExecution refuses RequireLicense mode below it; the
        /// licence tests pass 1 or 0 instead.
        /// </summary>
        private static S3DestinationConfiguration Configuration(string bucket, int licenseLevel = 2)
        {
            return new S3DestinationConfiguration
            {
                AccessKey = "S3RVER",
                SecretKey = "S3RVER",
                Bucket = bucket,
                UseSsl = false,
                JobDescription = new JobDescription { ExecutionMode = ApplicationExecutionMode.RequireLicense, LicenseLevel = licenseLevel, UpgradeUrl = "https://upgrade.example.test/" },
                KeepInfo = new DefaultBackupKeepInfo()
            };
        }

        private static string NewBucket()
        {
            // Twelve hex digits after "bucket-" give a 19-character lowercase name that differs
            // per test and passes the bucket name rules.
            return "bucket-" + Guid.NewGuid().ToString("N").Substring(0, 12);
        }

        private static FileInfo LocalFile(long size)
        {
            var path = Path.Combine(Stand.TempDir(), "backup-" + size + ".bak");
            var bytes = new byte[size];
            // Seed 7 makes the content the same for a given size on every run.
            new Random(7).NextBytes(bytes);
            File.WriteAllBytes(path, bytes);
            return new FileInfo(path);
        }

        private static IAmazonS3 Client(IBackupDestination destination)
        {
            // Reaches the SDK client behind the destination's connection, so tests can inspect
            // buckets and objects directly.
            return ((S3DestinationConnection)destination.Connection).S3Transfer.S3Client;
        }

        [Fact]
        public void Configuration_TimeoutLowerBoundIsSetAndText()
        {
            // One minute is below the floor and is raised to 4 * 60 * 60 * 1000 = 14,400,000 ms,
            // while 20,000,000 is above it and kept.
            var configuration = new S3DestinationConfiguration();
            configuration.Timeout = 60000;
            Assert.Equal(4 * 60 * 60 * 1000, configuration.Timeout);
            configuration.Timeout = 20000000;
            Assert.Equal(20000000, configuration.Timeout);

            // Text follows later edits of the same configuration. With no keys it reports them
            // missing. Once Bucket is set, ConfigurationInfo counts as set and Text becomes "S3:
            // bucket", and a Path appends ": daily".
            var destination = configuration.CreateDestination();
            Assert.False(configuration.ConfigurationInfo.IsSet);
            Assert.StartsWith("Authentication keys are not set.", destination.Text);
            configuration.Bucket = "bucket";
            Assert.True(configuration.ConfigurationInfo.IsSet);
            Assert.Equal("S3: bucket", destination.Text);
            configuration.Path = "daily";
            Assert.Equal("S3: bucket: daily", destination.Text);
        }

        [Fact]
        public void Destination_ReplacedConfiguration_NoLongerDrivesText()
        {
            // Replacing Configuration is expected to detach the old one. The later edit of
            // first.Bucket leaves Text at "second", and the handler sees Text raised before
            // Configuration, with nothing raised for the edit.
            var first = new S3DestinationConfiguration { Bucket = "first" };
            var destination = first.CreateDestination();
            var changes = new List<string>();
            destination.PropertyChanged += (sender, e) => changes.Add(e.PropertyName);

            destination.Configuration = new S3DestinationConfiguration { Bucket = "second" };
            first.Bucket = "edited";

            Assert.Equal("S3: second", destination.Text);
            Assert.Equal(new[] { "Text", "Configuration" }, changes);
        }

        [Fact]
        public void Consistency_KeysLicenceAndBucketRulesInOrder()
        {
            // Level 1 in RequireLicense mode, an empty bucket and empty keys, so every rule
            // checked here fails at once.
            var configuration = Configuration(string.Empty, licenseLevel: 1);
            configuration.AccessKey = string.Empty;
            configuration.SecretKey = string.Empty;
            var consistency = configuration.CreateDestination().Consistency;
            var changes = 0;
            consistency.ConsistencyChanged += (sender, e) => changes++;

            // Messages come in rule order: keys, licence, bucket. ConsistencyChanged is counted
            // four times, and a second check with nothing changed adds no event.
            consistency.CheckConsistency();
            Assert.Equal(new[] { "accessKey", "secretKey", "license", "bucket" }, consistency.Messages.Select(x => x.Code));
            Assert.StartsWith("License error Professional.", consistency.Messages.Single(x => x.Code == "license").Text);
            Assert.Equal(4, changes);
            consistency.CheckConsistency();
            Assert.Equal(4, changes);

            // Sets a bucket name, checks again and returns the last bucket message, or null when
            // the name passes.
            Func<string, IConsistencyMessage> bucketMessage = name =>
            {
                configuration.Bucket = name;
                consistency.CheckConsistency();
                return consistency.Messages.LastOrDefault(x => x.Code == "bucket");
            };
            // Each name breaks one rule, and the expected result is the same static message
            // instance: "ab" is too short, "-data" starts badly, "bk.10.0.0.1" holds an IP address
            // and "data/daily" has a slash. "data.daily-1" breaks none.
            Assert.Same(S3DestinationConsistency.LengthBucketNameMessage, bucketMessage("ab"));
            Assert.Same(S3DestinationConsistency.FirstCharacterBucketNameMessage, bucketMessage("-data"));
            Assert.Same(S3DestinationConsistency.IpInBucketNameMessage, bucketMessage("bk.10.0.0.1"));
            Assert.Same(S3DestinationConsistency.CharsOfBucketNameMessage, bucketMessage("data/daily"));
            Assert.Null(bucketMessage("data.daily-1"));

            configuration.AccessKey = "key";
            configuration.SecretKey = "secret";
            ((JobDescription)configuration.JobDescription).ExecutionMode = ApplicationExecutionMode.DemoMode;
            consistency.CheckConsistency();
            Assert.Empty(consistency.Messages);
        }

        [Fact]
        public void CheckExecution_RefusesRequireLicenseBelowLevelTwo()
        {
            string message;
            // RequireLicense at level 1 is refused with the licence text and the job description's
            // upgrade address. Level 2, and trial mode even at level 0, pass with an empty
            // message.
            var refused = Configuration("bucket", licenseLevel: 1).CreateDestination();
            Assert.False(refused.CheckExecution(out message));
            Assert.Equal("License error Professional. https://upgrade.example.test/.", message);

            Assert.True(Configuration("bucket").CreateDestination().CheckExecution(out message));
            var trial = Configuration("bucket", licenseLevel: 0);
            ((JobDescription)trial.JobDescription).ExecutionMode = ApplicationExecutionMode.Trial;
            Assert.True(trial.CreateDestination().CheckExecution(out message));
            Assert.Equal(string.Empty, message);
        }

        [Fact]
        public void Connection_CreatesAMissingBucket_AndFindsAnExistingOnesEndpoint()
        {
            var bucket = NewBucket();
            var destination = Configuration(bucket).CreateDestination();
            // Activating the connection is expected to create the missing bucket, as the listing
            // through the same client shows.
            destination.Connection.IsActive = true;
            Assert.Contains(Client(destination).ListBuckets(new ListBucketsRequest()).Buckets, x => x.BucketName == bucket);

            var again = Configuration(bucket).CreateDestination();
            again.Connection.IsActive = true;
            // A second connection to the now existing bucket is expected to leave its client on
            // this service URL; it is then closed.
            Assert.Equal("http://s3.amazonaws.com/", Client(again).Config.DetermineServiceURL());
            again.Connection.IsActive = false;
        }

        [Fact]
        public void Upload_SmallInOnePut_LargeInParts_WithEvents()
        {
            var configuration = Configuration(NewBucket());
            configuration.Path = "daily";
            // The large file is 8 * 1024 * 1024 + 4096 = 8,392,704 bytes. The test expects it to
            // go up in parts under this chunk size, while the 1000-byte file goes in one put.
            configuration.ChunkSize = 5;
            var destination = configuration.CreateDestination();
            var files = (S3DestinationFiles)destination.Files;
            var progress = new List<long>();
            var complete = new List<string>();
            files.UploadProgress += (sender, e) => progress.Add(e.Position);
            files.UploadComplete += (sender, e) => complete.Add(e.Key);

            var small = LocalFile(1000);
            // The backslash becomes a slash and the configured Path is put in front, giving
            // "daily/set1/small.bak". Without a remote name, the local file name is used.
            files.UploadFile(small, "set1\\small.bak");
            var large = LocalFile(8 * 1024 * 1024 + 4096);
            files.UploadFile(large);

            // Progress is expected once, at position 0, across both uploads, while completion
            // fires once per file, in upload order.
            Assert.Equal(new long[] { 0 }, progress);
            Assert.Equal(new[] { "daily/set1/small.bak", "daily/" + large.Name }, complete);
            using (var response = Client(destination).GetObject(configuration.Bucket, "daily/" + large.Name))
            using (var content = new MemoryStream())
            {
                response.ResponseStream.CopyTo(content);
                // Reading the object back byte for byte shows the parts were joined in order.
                Assert.Equal(File.ReadAllBytes(large.FullName), content.ToArray());
            }
        }

        [Fact]
        public void Upload_APartFailingEveryTry_AbortsTheUpload()
        {
            var configuration = Configuration(NewBucket());
            configuration.ChunkSize = 5;
            var destination = configuration.CreateDestination();
            var large = LocalFile(8 * 1024 * 1024 + 4096);

            Assert.Equal(8 * 1024 * 1024 + 4096, large.Length);
            // The FileInfo keeps the length it read before the file is emptied, so the upload
            // works from 8,392,704 bytes while every read finds no data.
            File.WriteAllBytes(large.FullName, new byte[0]);

            var ex = Assert.Throws<DestinationException>(() => destination.Files.UploadFile(large));

            // Parts failing on every try are expected to end in code 4004, not retryable, with the
            // upload aborted and no object left under the file's name.
            Assert.Equal(4004, ex.Code);
            Assert.False(ex.CanRetry);
            Assert.Equal("File already uploaded", ex.Message);
            Assert.False(destination.Files.IsFileExists(large.Name));
        }

        [Fact]
        public void Files_DeleteSearchFileExistsAndVerify()
        {
            var configuration = Configuration(NewBucket());
            var destination = configuration.CreateDestination();
            var files = destination.Files;
            var first = LocalFile(100);
            files.UploadFile(first, "full-1.bak");
            files.UploadFile(LocalFile(200), "full-2.bak");
            files.UploadFile(LocalFile(300), "sets/log.txt");

            // An empty path with no pattern also reaches into "sets", returning log.txt. In
            // "full-?.bak" the ? stands for one character.
            Assert.Equal(new[] { "full-1.bak", "full-2.bak", "log.txt" }, files.Search(string.Empty, null).Select(x => x.Name).OrderBy(x => x));
            Assert.Equal(new[] { "full-1.bak", "full-2.bak" }, files.Search(string.Empty, "full-?.bak").Select(x => x.Name).OrderBy(x => x));
            var log = files.Search("sets", "*.txt").Single();
            // Each result carries its folder in Path and its bare name in Name.
            Assert.Equal("sets", log.Path);
            Assert.Equal(FileType.File, log.Type);
            // A folder "sets.1" sits beside "sets", and searching it is expected to return only
            // its own file.
            files.UploadFile(LocalFile(400), "sets.1/full.bak");
            Assert.Equal("sets.1", files.Search("sets.1", null).Single().Path);

            Assert.True(files.IsFileExists("full-1.bak"));
            Assert.False(files.IsFileExists("missing.bak"));

            string message;
            // VerifyFile compares sizes. The 100-byte file matches full-1.bak with an empty
            // message and fails against the 200-byte full-2.bak.
            Assert.True(files.VerifyFile(first, "full-1.bak", out message));
            Assert.Equal(string.Empty, message);
            Assert.False(files.VerifyFile(first, "full-2.bak", out message));
            Assert.Equal("Size of local file didn't equal to remote file.", message);

            files.DeleteFile("full-1.bak");
            Assert.False(files.IsFileExists("full-1.bak"));
        }

        [Fact]
        public void Search_FollowsThePagingMarkersPastOnePage()
        {
            var configuration = Configuration(NewBucket());
            var destination = configuration.CreateDestination();
            var client = Client(destination);
            // 1001 objects are put straight through the client, eight at a time. Four-digit names
            // make text order equal number order, so 1000.bak sorts last.
            System.Threading.Tasks.Parallel.For(0, 1001, new System.Threading.Tasks.ParallelOptions { MaxDegreeOfParallelism = 8 },
                i => client.PutObject(new PutObjectRequest { BucketName = configuration.Bucket, Key = "many/" + i.ToString("D4") + ".bak", ContentBody = "x" }));

            var found = destination.Files.Search("many", "*.bak");

            // S3 lists at most 1000 keys per call, so all 1001 are found only if the paging
            // markers are followed.
            Assert.Equal(1001, found.Length);
            Assert.Equal("1000.bak", found.Last().Name);
        }

        [Fact]
        public void DestinationTest_UploadsAndDeletesATemporaryFile_OrReportsTheCode()
        {
            // The test run uploads a temporary local file, which UploadComplete captures. It is
            // then expected to delete both that file and the remote object and leave the
            // connection inactive.
            var destination = Configuration(NewBucket()).CreateDestination();
            FileInfo uploaded = null;
            ((S3DestinationFiles)destination.Files).UploadComplete += (sender, e) => uploaded = e.File;
            destination.Test.Run();
            Assert.Equal("Test was successful.", destination.Test.Result.Message);
            Assert.False(File.Exists(uploaded.FullName));
            Assert.Empty(destination.Files.Search(string.Empty, null));
            Assert.False(destination.Connection.IsActive);

            var wrong = Configuration(NewBucket());
            // An unknown access key is expected to make the run throw code 4000 and set a result
            // starting with the general S3 error text.
            wrong.AccessKey = "unknown";
            var failing = wrong.CreateDestination();
            var ex = Assert.Throws<DestinationException>(() => failing.Test.Run());
            Assert.Equal(4000, ex.Code);
            Assert.StartsWith("Amazon S3 destination error.", failing.Test.Result.Message);
        }

        [Fact]
        public void StorageClasses_ListAndFindValue()
        {
            // The list offers two display values. FindValue matches regardless of case and also
            // finds Glacier, which the list does not offer.
            Assert.Equal(new[] { "Standard", "Reduced Redundancy" }, new S3StorageClasses().StorageClasses.Select(x => x.Value));
            Assert.Equal(S3StorageClass.Standard, S3StorageClasses.FindValue("STANDARD"));
            Assert.Equal(S3StorageClass.ReducedRedundancy, S3StorageClasses.FindValue("reducedredundancy"));
            Assert.Equal(S3StorageClass.Glacier, S3StorageClasses.FindValue("GLACIER"));
        }
    }
}
