/*
 * Keeps one license record per Settings object in a static dictionary guarded by a reader/writer
 * lock, so repeated lookups with the same settings share an instance. The license key is stored in
 * those settings under "LicenseKey". The license type comes from the caller-supplied
 * OnGetLicenseType callback on first read and is cached until ResetLicenseType clears it. If the
 * callback throws or was never set, the result is Free and nothing is cached, so the next read
 * tries again.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Net.Tortevik.BackupCore.License;
using Net.Tortevik.BackupCore.Settings;

namespace Net.Tortevik.Common
{
    class LicenseData
    {

        private static readonly ReaderWriterLock SyncRoot = new ReaderWriterLock();

        /// <summary>
        /// Lookups use the Equals and GetHashCode of Settings, so settings objects that compare
        /// equal share one LicenseData.
        /// </summary>
        private static readonly Dictionary<Settings, LicenseData> AppLicense = new Dictionary<Settings, LicenseData>();

        /// <summary>
        /// Returns the type for a key and reports a license number through the out parameter;
        /// LicenseType discards that number.
        /// </summary>
        public delegate LicenseType LicenseTypeGetter(string key, out int licenceNumber);

        private LicenseType? _licenseType = null;


        private LicenseData(Settings settings)
        {
            Settings = settings;
        }

        public Settings Settings
        {
            get;
            private set;
        }

        public static LicenseData GetLicenseData(Settings settings)
        {
            // Waits up to 10 seconds; on timeout ReaderWriterLock throws ApplicationException,
            // which reaches the caller.
            SyncRoot.AcquireReaderLock(10000);
            LicenseData licenseData;
            try
            {
                licenseData = AppLicense.ContainsKey(settings) ? AppLicense[settings] : null;
            }
            finally
            {
                SyncRoot.ReleaseReaderLock();
            }
            if (licenseData == null)
            {
                // The read lock is released before the write lock is taken, and the write step
                // stores a fresh instance without checking the dictionary again.
                SyncRoot.AcquireWriterLock(10000);
                try
                {
                    licenseData = new LicenseData(settings);
                    AppLicense[settings] = licenseData;
                }
                finally
                {
                    SyncRoot.ReleaseWriterLock();
                }
            }
            return licenseData;
        }

        public LicenseTypeGetter OnGetLicenseType
        {
            get;
            set;
        }

        public LicenseType LicenseType
        {
            get
            {
                try
                {
                    int si;
                    // A successful result is stored in _licenseType, so later reads skip the
                    // callback until ResetLicenseType sets it back to null.
                    return _licenseType ?? (_licenseType = OnGetLicenseType(LicenseKey, out si)).Value;
                }
                catch
                {
                    return LicenseType.Free;
                }
            }
        }

        public void ResetLicenseType()
        {
            _licenseType = null;
        }

        public string LicenseKey
        {
            get
            {
                return Settings.GetString("LicenseKey", String.Empty);
            }
            set
            {
                // Writing a new key leaves any cached license type in place until ResetLicenseType
                // is called.
                Settings.SetString("LicenseKey", value);
            }
        }

    }
}
