namespace ObvoLio {
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    internal class SetupResource_SettingImage_LocalImage {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal SetupResource_SettingImage_LocalImage() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("ObvoLio.SetupResource_SettingImage_LocalImage", typeof(SetupResource_SettingImage_LocalImage).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        internal static System.Drawing.Bitmap bradelix_system_0 {
            get {
                object obj = ResourceManager.GetObject("bradelix_system_0", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap bradelix_system_1 {
            get {
                object obj = ResourceManager.GetObject("bradelix_system_1", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap bradelix_system_10 {
            get {
                object obj = ResourceManager.GetObject("bradelix_system_10", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap bradelix_system_11 {
            get {
                object obj = ResourceManager.GetObject("bradelix_system_11", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap bradelix_system_12 {
            get {
                object obj = ResourceManager.GetObject("bradelix_system_12", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap bradelix_system_13 {
            get {
                object obj = ResourceManager.GetObject("bradelix_system_13", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap bradelix_system_14 {
            get {
                object obj = ResourceManager.GetObject("bradelix_system_14", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap bradelix_system_15 {
            get {
                object obj = ResourceManager.GetObject("bradelix_system_15", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap bradelix_system_16 {
            get {
                object obj = ResourceManager.GetObject("bradelix_system_16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap bradelix_system_17 {
            get {
                object obj = ResourceManager.GetObject("bradelix_system_17", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap bradelix_system_18 {
            get {
                object obj = ResourceManager.GetObject("bradelix_system_18", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap bradelix_system_19 {
            get {
                object obj = ResourceManager.GetObject("bradelix_system_19", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap bradelix_system_2 {
            get {
                object obj = ResourceManager.GetObject("bradelix_system_2", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap bradelix_system_3 {
            get {
                object obj = ResourceManager.GetObject("bradelix_system_3", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap bradelix_system_4 {
            get {
                object obj = ResourceManager.GetObject("bradelix_system_4", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap bradelix_system_5 {
            get {
                object obj = ResourceManager.GetObject("bradelix_system_5", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap bradelix_system_6 {
            get {
                object obj = ResourceManager.GetObject("bradelix_system_6", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap bradelix_system_7 {
            get {
                object obj = ResourceManager.GetObject("bradelix_system_7", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap bradelix_system_8 {
            get {
                object obj = ResourceManager.GetObject("bradelix_system_8", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap bradelix_system_9 {
            get {
                object obj = ResourceManager.GetObject("bradelix_system_9", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
    }
}
