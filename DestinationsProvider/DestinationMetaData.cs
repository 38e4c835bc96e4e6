/*
 * Describes one backup destination kind and turns that description into live objects: display text
 * and a picture looked up by resource name, plus the assembly file and class name used to load its
 * configuration type or create a configuration instance by reflection. Both loading methods find
 * the assembly through RootPath, which is computed on first use and cached.
 */
using System;
using System.Drawing;
using System.IO;
using System.Reflection;
using DestinationsProvider.Resources;

namespace DestinationsProvider
{
    public class DestinationMetaData
    {
        /// <summary>
        /// Cached result of RootPath, filled on first read.
        /// </summary>
        private string _rootPath;

        #region -- Properties --

        public string Name { get; internal set; }
        public string ShortDescription { get; internal set; }
        public string Description { get; internal set; }
        /// <summary>
        /// Returns null when no picture name is set, or when the resource lookup yields nothing or
        /// a non-Image object, because of the as cast.
        /// </summary>
        public Image GetPicture()
        {
            if (string.IsNullOrEmpty(PictureFileName))
                return null;
            return Images.ResourceManager.GetObject(PictureFileName) as Image;
        }
        internal string PictureFileName { get; set; }
        public bool IsInstalled { get; internal set; }
        internal string DestinationPath { get; set; }
        internal string AssemblyFileName { get; set; }
        public string ConfigurationKey { get; internal set; }
        internal string ConfigurationClassName { get; set; }
        internal int LicenseLevel { get; set; }

        #endregion

        #region -- Methods --

        /// <summary>
        /// Loads the assembly file on every call, creates the named class and gives it a fresh
        /// DefaultBackupKeepInfo; returns null when not installed, and reports any failure as
        /// InvalidOperationException wrapping the cause.
        /// </summary>
        public Net.Tortevik.Destination.Core.IDestinationConfiguration CreateConfiguration()
        {
            if (!IsInstalled)
                return null;

            Net.Tortevik.Destination.Core.IDestinationConfiguration result;
            try
            {
                // CreateInstance returns null when the class name is not found in the assembly, so
                // the cast passes and the KeepInfo assignment below throws; being inside the try,
                // that failure is wrapped like the others.
                result =
                    (Net.Tortevik.Destination.Core.IDestinationConfiguration)
                        Assembly.LoadFile(Path.Combine(RootPath, AssemblyFileName)).CreateInstance(
                            ConfigurationClassName);
                result.KeepInfo = new Net.Tortevik.Destination.Core.DefaultBackupKeepInfo();
            }
            catch (Exception exception)
            {
                throw new InvalidOperationException("Cannot instantiate the configuration", exception);
            }
            return result;
        }

        public Type GetConfigurationType()
        {
            if (!IsInstalled)
                return null;

            try
            {
                // Assembly.GetType returns null rather than throwing when the name is absent, so a
                // wrong class name gives the caller null.
                return Assembly.LoadFile(Path.Combine(RootPath, AssemblyFileName)).GetType(ConfigurationClassName);
            }
            catch (Exception exception)
            {
                throw new InvalidOperationException("Cannot load configuration type", exception);
            }
        }

        protected string RootPath
        {
            get
            {
                // Example: with DestinationPath empty, as in every catalog entry, Path.Combine
                // yields the application base directory itself.
                if (string.IsNullOrEmpty(_rootPath))
                    _rootPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, DestinationPath);
                return _rootPath;
            }
        }

        #endregion
    }
}
