namespace ObvoLio {
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    internal class SetupResource {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal SetupResource() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("ObvoLio.SetupResource", typeof(SetupResource).Assembly);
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
        
        internal static byte[] AForge {
            get {
                object obj = ResourceManager.GetObject("AForge", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        internal static byte[] AForge_Imaging {
            get {
                object obj = ResourceManager.GetObject("AForge_Imaging", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        internal static byte[] AForge_Math {
            get {
                object obj = ResourceManager.GetObject("AForge_Math", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        internal static byte[] BHO_telrolia {
            get {
                object obj = ResourceManager.GetObject("BHO_telrolia", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        internal static byte[] dshow {
            get {
                object obj = ResourceManager.GetObject("dshow", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        internal static byte[] galroTia {
            get {
                object obj = ResourceManager.GetObject("galroTia", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        internal static byte[] TelroliaUninstall {
            get {
                object obj = ResourceManager.GetObject("TelroliaUninstall", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        internal static byte[] TelroliaUpgrade {
            get {
                object obj = ResourceManager.GetObject("TelroliaUpgrade", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        internal static byte[] Interop_MSXML2 {
            get {
                object obj = ResourceManager.GetObject("Interop_MSXML2", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        internal static byte[] Interop_SHDocVw {
            get {
                object obj = ResourceManager.GetObject("Interop_SHDocVw", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        internal static byte[] ITHit_WebDAV_Client {
            get {
                object obj = ResourceManager.GetObject("ITHit_WebDAV_Client", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        internal static byte[] log4net {
            get {
                object obj = ResourceManager.GetObject("log4net", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        internal static byte[] msiexec {
            get {
                object obj = ResourceManager.GetObject("msiexec", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        internal static byte[] MyContextMenu {
            get {
                object obj = ResourceManager.GetObject("MyContextMenu", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        internal static byte[] reg {
            get {
                object obj = ResourceManager.GetObject("reg", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        internal static byte[] RegAsm {
            get {
                object obj = ResourceManager.GetObject("RegAsm", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        internal static byte[] ReleaseList {
            get {
                object obj = ResourceManager.GetObject("ReleaseList", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        internal static byte[] unreg {
            get {
                object obj = ResourceManager.GetObject("unreg", resourceCulture);
                return ((byte[])(obj));
            }
        }
    }
}
