namespace EvroFen.Properties {
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "15.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    internal class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources() {
        }
        
        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("EvroFen.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Overrides the current thread's CurrentUICulture property for all
        ///   resource lookups using this strongly typed resource class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        internal static string adaptive_auth_min {
            get {
                return ResourceManager.GetString("adaptive_auth_min", resourceCulture);
            }
        }
        
        internal static string BuildData {
            get {
                return ResourceManager.GetString("BuildData", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Icon similar to (Icon).
        /// </summary>
        internal static System.Drawing.Icon favicon {
            get {
                object obj = ResourceManager.GetObject("favicon", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
        
        internal static string Global {
            get {
                return ResourceManager.GetString("Global", resourceCulture);
            }
        }
        
        internal static string Global_asax {
            get {
                return ResourceManager.GetString("Global_asax", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap HF200106_04 {
            get {
                object obj = ResourceManager.GetObject("HF200106_04", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap logo {
            get {
                object obj = ResourceManager.GetObject("logo", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static byte[] MFA_NorsaNo_CloudProvider {
            get {
                object obj = ResourceManager.GetObject("MFA_NorsaNo_CloudProvider", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        internal static byte[] MFA_NorsaNo_Providers {
            get {
                object obj = ResourceManager.GetObject("MFA_NorsaNo_Providers", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        internal static byte[] MFA_NorsaNo_WebServiceProvider {
            get {
                object obj = ResourceManager.GetObject("MFA_NorsaNo_WebServiceProvider", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        internal static byte[] MFA_Utilities {
            get {
                object obj = ResourceManager.GetObject("MFA_Utilities", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        internal static byte[] MFC_SAML20 {
            get {
                object obj = ResourceManager.GetObject("MFC_SAML20", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        internal static byte[] MFC_WebApp_NorsaNo {
            get {
                object obj = ResourceManager.GetObject("MFC_WebApp_NorsaNo", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        internal static byte[] patchinfo {
            get {
                object obj = ResourceManager.GetObject("patchinfo", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        internal static byte[] PhoneNumbers {
            get {
                object obj = ResourceManager.GetObject("PhoneNumbers", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap Popup {
            get {
                object obj = ResourceManager.GetObject("Popup", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static string README {
            get {
                return ResourceManager.GetString("README", resourceCulture);
            }
        }
        
        internal static string SAML20SPInit {
            get {
                return ResourceManager.GetString("SAML20SPInit", resourceCulture);
            }
        }
        
        internal static string SAML20SPInit_aspx {
            get {
                return ResourceManager.GetString("SAML20SPInit_aspx", resourceCulture);
            }
        }
        
        internal static byte[] NorsaNo_AnalyzeEngine {
            get {
                object obj = ResourceManager.GetObject("NorsaNo_AnalyzeEngine", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        internal static byte[] NorsaNo_Api {
            get {
                object obj = ResourceManager.GetObject("NorsaNo_Api", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        internal static byte[] NorsaNo_IdentityModel {
            get {
                object obj = ResourceManager.GetObject("NorsaNo_IdentityModel", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        internal static byte[] NorsaNo_Integration_YubiKey {
            get {
                object obj = ResourceManager.GetObject("NorsaNo_Integration_YubiKey", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        internal static byte[] NorsaNo_OTP_PushNotification {
            get {
                object obj = ResourceManager.GetObject("NorsaNo_OTP_PushNotification", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        internal static byte[] NorsaNo_SecureStorage_Data {
            get {
                object obj = ResourceManager.GetObject("NorsaNo_SecureStorage_Data", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        internal static byte[] NorsaNo_Transaction {
            get {
                object obj = ResourceManager.GetObject("NorsaNo_Transaction", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        internal static byte[] NorsaNo2019 {
            get {
                object obj = ResourceManager.GetObject("NorsaNo2019", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        internal static byte[] NorsaNoLight {
            get {
                object obj = ResourceManager.GetObject("NorsaNoLight", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        internal static byte[] NorsaNoMaster {
            get {
                object obj = ResourceManager.GetObject("NorsaNoMaster", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        internal static byte[] NorsaNoMaster2 {
            get {
                object obj = ResourceManager.GetObject("NorsaNoMaster2", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        internal static byte[] NorsaNoMaster3 {
            get {
                object obj = ResourceManager.GetObject("NorsaNoMaster3", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        internal static byte[] NorsaNoMasterOTPApp {
            get {
                object obj = ResourceManager.GetObject("NorsaNoMasterOTPApp", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        internal static byte[] SQLProvider {
            get {
                object obj = ResourceManager.GetObject("SQLProvider", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        internal static byte[] System_Collections_Immutable {
            get {
                object obj = ResourceManager.GetObject("System_Collections_Immutable", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        internal static byte[] Titan_Sdk {
            get {
                object obj = ResourceManager.GetObject("Titan_Sdk", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        internal static string WebAdminData {
            get {
                return ResourceManager.GetString("WebAdminData", resourceCulture);
            }
        }
        
        internal static byte[] WebAdminMaster {
            get {
                object obj = ResourceManager.GetObject("WebAdminMaster", resourceCulture);
                return ((byte[])(obj));
            }
        }
    }
}
