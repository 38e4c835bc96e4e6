namespace Net.Tortevik.Destination.Dropbox.Properties {
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        internal Resources() {
        }
        
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if ((resourceMan == null)) {
                    resourceMan = new global::System.Resources.ResourceManager("Net.Tortevik.Destination.Dropbox.Properties.Resources", typeof(Resources).Assembly);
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
        
        internal static global::System.Drawing.Bitmap dropbox_100 {
            get {
                return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("dropbox_100", resourceCulture)));
            }
        }
        
        internal static global::System.Drawing.Bitmap progress_transparent {
            get {
                return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("progress_transparent", resourceCulture)));
            }
        }
    }
}
