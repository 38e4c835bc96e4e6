namespace Net.Tortevik.Destination.Dropbox.Resources {
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class LocalStrings {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        internal LocalStrings() {
        }
        
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if ((resourceMan == null)) {
                    resourceMan = new global::System.Resources.ResourceManager("Net.Tortevik.Destination.Dropbox.Resources.LocalStrings", typeof(LocalStrings).Assembly);
                }
                return resourceMan;
            }
        }
        
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The Dropbox app key and secret are not set in the program&apos;s settings.
        /// </summary>
        internal static string AppKeyNotSetMessage {
            get {
                return ResourceManager.GetString("AppKeyNotSetMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Paste the code shown on the Dropbox page.
        /// </summary>
        internal static string AuthCodeText {
            get {
                return ResourceManager.GetString("AuthCodeText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Connecting to Dropbox....
        /// </summary>
        internal static string ConnectProgressMessage {
            get {
                return ResourceManager.GetString("ConnectProgressMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Access to Dropbox is not authorized. Click Authorize to sign in.
        /// </summary>
        internal static string ConsistencyUnauthorized {
            get {
                return ResourceManager.GetString("ConsistencyUnauthorized", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Dropbox.
        /// </summary>
        internal static string DropboxConfigurationName {
            get {
                return ResourceManager.GetString("DropboxConfigurationName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Dropbox is not authorized.
        /// </summary>
        internal static string DropboxConfigurationNotSetText {
            get {
                return ResourceManager.GetString("DropboxConfigurationNotSetText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Test was successful..
        /// </summary>
        internal static string DropboxDestinationTestSuccess {
            get {
                return ResourceManager.GetString("DropboxDestinationTestSuccess", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Success.
        /// </summary>
        internal static string DropboxDestinationTestTitle {
            get {
                return ResourceManager.GetString("DropboxDestinationTestTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Dropbox destination error..
        /// </summary>
        internal static string DropboxExceptionMessage {
            get {
                return ResourceManager.GetString("DropboxExceptionMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Dropbox: {0}: {1}.
        /// </summary>
        internal static string DropboxText01 {
            get {
                return ResourceManager.GetString("DropboxText01", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Cannot connect to Dropbox. See the error for details.
        /// </summary>
        internal static string ErrorHint {
            get {
                return ResourceManager.GetString("ErrorHint", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Size of the remote file ({0}) didn&apos;t equal to the local file ({1})..
        /// </summary>
        internal static string FilesSizeNotEqualsMessage2 {
            get {
                return ResourceManager.GetString("FilesSizeNotEqualsMessage2", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Signed in to Dropbox as {0}.
        /// </summary>
        internal static string ProfileText0 {
            get {
                return ResourceManager.GetString("ProfileText0", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Allow {0} to access Dropbox in the browser, then click Finish.
        /// </summary>
        internal static string WaitingAuthorizationText0 {
            get {
                return ResourceManager.GetString("WaitingAuthorizationText0", resourceCulture);
            }
        }
    }
}
