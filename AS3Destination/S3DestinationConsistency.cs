/*
 * Checks an S3 destination's settings and keeps the base class's message list in step with the
 * result: each rule adds its error message when it fails and removes it when it passes. Access
 * key, secret key and license level are checked on their own. The bucket name goes through ordered
 * rules that stop at the first failure, and only that rule's message is kept under the shared
 * bucket code. Messages are cached in static fields, so each check adds or removes the same
 * instance.
 */
using Net.Tortevik.Destination.Core;
using Net.Tortevik.Destination.License;
using System;
using System.Linq;
using System.Text.RegularExpressions;
using S3Resources = Net.Tortevik.Destination.S3.Resources.LocalStrings;

namespace Net.Tortevik.Destination.S3
{
    public class S3DestinationConsistency : DestinationConsistencyBase
    {
        /// <summary>
        /// The bounds are inclusive: a name of 3 or 255 characters passes, while 2 or 256 fails.
        /// </summary>
        private const int MinBucketLength = 3;
        private const int MaxBucketLength = 255;
        public const string ConsistencyCodeBucket = "bucket";
        /// <summary>
        /// Besides letters and digits, only these characters are allowed in a bucket name.
        /// </summary>
        private static readonly char[] ExtCharsOfBucketName = { '.', '-', '_' };

        private static IConsistencyMessage _emptyBucketMessage;
        private static IConsistencyMessage _lengthBucketNameMessage;
        private static IConsistencyMessage _firstCharacterBucketNameMessage;
        private static IConsistencyMessage _ipInBucketNameMessage;
        private static IConsistencyMessage _charsOfBucketNameMessage;

        public const string ConsistencyCodeAccessKey = "accessKey";
        private static IConsistencyMessage _emptyAccessKeyMessage;

        public const string ConsistencyCodeSecretKey = "secretKey";
        private static IConsistencyMessage _emptySecretKeyMessage;

        private static IConsistencyMessage _invalidLicenseLevelMessage;
        public const string ConsistencyCodeLicenseKey = "license";

        public S3DestinationConsistency(IBackupDestination destination):base(destination)
        {
        }

        protected override void DoCheckConsistency()
        {
            var configuration = Destination.Configuration as S3DestinationConfiguration;
            // Without an S3 configuration there is nothing to check, so every message is cleared.
            if (configuration != null)
            {
                AssertConsistency(!string.IsNullOrEmpty(configuration.AccessKey), EmptyAccessKeyMessage);
                AssertConsistency(!string.IsNullOrEmpty(configuration.SecretKey), EmptySecretKeyMessage);

                // In demo mode the license message is dropped without comparing levels.
                if (Destination.Configuration.JobDescription.ExecutionMode == ApplicationExecutionMode.DemoMode)
                {
                    RemoveMessage(InvalidLicenseLevelMessage);
                }
                else
                {
                    AssertConsistency(Destination.Configuration.JobDescription.LicenseLevel >= S3Destination.LicenseLevel, InvalidLicenseLevelMessage);
                }

                IConsistencyMessage message;
                if (ValidateBucketName(configuration.Bucket, out message))
                {
                    // A valid name removes every message under the bucket code, whichever rule had
                    // added it.
                    RemoveMessages(ConsistencyCodeBucket);
                }
                else
                {
                    // An earlier message of another bucket rule is removed, so only the failing
                    // rule's message stays.
                    foreach (var stale in Messages.Where(x => x.Code == ConsistencyCodeBucket && x != message).ToArray()) {RemoveMessage(stale);}
                    if (message != null) {AddMessage(message);}
                }
            }
            else {ClearMessages();}
        }

        /// <summary>
        /// Adds the message when the condition fails and removes it when it holds, so a fixed
        /// problem clears on the next check.
        /// </summary>
        private void AssertConsistency(bool consistency, IConsistencyMessage message)
        {
            if (!consistency) {
                AddMessage(message);
            }
            else {RemoveMessage(message);}
        }

        private bool ValidateBucketName(string bucketName, out IConsistencyMessage message)
        {
            // Rules run in this order and the first failure wins. For example, "a" fails on length
            // and never reaches the character rules.
            if (string.IsNullOrEmpty(bucketName))
            {
                message = EmptyBucketMessage;
                return false;
            }
            if (bucketName.Length < MinBucketLength || bucketName.Length > MaxBucketLength)
            {
                message = LengthBucketNameMessage;
                return false;
            }
            // Only the first character is tested here, so "-logs" fails even though '-' is allowed
            // later in the name.
            if (!(char.IsLetter(bucketName[0]) || char.IsDigit(bucketName[0])))
            {
                message = FirstCharacterBucketNameMessage;
                return false;
            }
            // The pattern is unanchored, so a dotted IPv4 address anywhere in the name fails, as
            // in "data.10.0.0.1". "10.0.0", with three parts, passes this rule.
            if (Regex.Match(bucketName, @"((2[0-4]\d|25[0-5]|[01]?\d\d?)\.){3}(2[0-4]\d|25[0-5]|[01]?\d\d?)").Success)
            {
                message = IpInBucketNameMessage;
                return false;
            }
            // char.IsLetter accepts any Unicode letter in either case, so only characters outside
            // letters, digits and '.', '-', '_' fail, such as a space or '/'.
            if (!bucketName.All(x => char.IsLetter(x) || char.IsDigit(x) || ExtCharsOfBucketName.Contains(x)))
            {
                message = CharsOfBucketNameMessage;
                return false;
            }
            message = null;
            return true;
        }

        public static IConsistencyMessage EmptyBucketMessage
        {
            // Created on first use and reused afterwards, so the reference comparisons in
            // DoCheckConsistency match the same instance.
            get { return _emptyBucketMessage ?? (_emptyBucketMessage = new DefaultConsistencyMessage(ConsistencyCodeBucket, ConsistencyType.Error, S3Resources.ConsistencyBucketIsEmpty, 2)); }
        }

        public static IConsistencyMessage LengthBucketNameMessage
        {
            get { return _lengthBucketNameMessage ?? (_lengthBucketNameMessage = new DefaultConsistencyMessage(ConsistencyCodeBucket, ConsistencyType.Error, S3Resources.ConsistencyBucketNameLength, 2)); }
        }

        public static IConsistencyMessage FirstCharacterBucketNameMessage
        {
            get { return _firstCharacterBucketNameMessage ?? (_firstCharacterBucketNameMessage = new DefaultConsistencyMessage(ConsistencyCodeBucket, ConsistencyType.Error, S3Resources.ConsistensyBucketFirstCharMessage, 2)); }
        }

        public static IConsistencyMessage IpInBucketNameMessage
        {
            get { return _ipInBucketNameMessage ?? (_ipInBucketNameMessage = new DefaultConsistencyMessage(ConsistencyCodeBucket, ConsistencyType.Error, S3Resources.ConsistencyBucketContainsIPMessage, 2)); }
        }

        public static IConsistencyMessage CharsOfBucketNameMessage
        {
            get { return _charsOfBucketNameMessage ?? (_charsOfBucketNameMessage = new DefaultConsistencyMessage(ConsistencyCodeBucket, ConsistencyType.Error, S3Resources.ConsistencyBucketCharsMessage, 2)); }
        }

        public static IConsistencyMessage EmptyAccessKeyMessage
        {
            get { return _emptyAccessKeyMessage ?? (_emptyAccessKeyMessage = new DefaultConsistencyMessage(ConsistencyCodeAccessKey, ConsistencyType.Error, S3Resources.ConsistencyAccessKeyIsEmpty, 0)); }
        }

        public static IConsistencyMessage EmptySecretKeyMessage
        {
            get { return _emptySecretKeyMessage ?? (_emptySecretKeyMessage = new DefaultConsistencyMessage(ConsistencyCodeSecretKey, ConsistencyType.Error, S3Resources.ConsistencySecretKeyIsEmpty, 1)); }
        }

        public IConsistencyMessage InvalidLicenseLevelMessage
        {
            // Because the cache is static, it keeps the text built for the first destination that
            // reads it, including that destination's upgrade link, for every later instance.
            get { return _invalidLicenseLevelMessage ?? (_invalidLicenseLevelMessage = new DefaultConsistencyMessage(ConsistencyCodeLicenseKey, ConsistencyType.Error, string.Format(S3Resources.LicenseErrorMessage0Upgrade1, LicenseProvider.GetLicenseName(S3Destination.LicenseLevel), Destination.Configuration.JobDescription.UpgradeUrl), 0)); }
        }
    }
}
