using System.Drawing;

namespace HammerHeadV3XCustomerFWU.Properties
{
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources {
        private static global::System.Resources.ResourceManager resourceMan;
        private static global::System.Globalization.CultureInfo resourceCulture;
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources() {
        }
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("HammerHeadV3XCustomerFWU.Properties.Resources", typeof(Resources).Assembly);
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
        internal static Bitmap Amelia_T3V3_PS_updater_Start {
            get {
                object obj = ResourceManager.GetObject("Amelia_T3V3_PS_updater_Start", resourceCulture);
                return (Bitmap)obj;
            }
        }
        internal static Bitmap Amelia_T3V3_updater__Screen_1 {
            get {
                object obj = ResourceManager.GetObject("Amelia T3V3 updater  Screen 1", resourceCulture);
                return (Bitmap)obj;
            }
        }
        internal static Bitmap Amelia_T3V3_updater_Start {
            get {
                object obj = ResourceManager.GetObject("Amelia T3V3 updater Start", resourceCulture);
                return (Bitmap)obj;
            }
        }
        internal static Bitmap Amelia_T3V3_KUROMI {
            get {
                object obj = ResourceManager.GetObject("Amelia T3V3 KUROMI", resourceCulture);
                return (Bitmap)obj;
            }
        }
        internal static Bitmap button_cancel_clicked {
            get {
                object obj = ResourceManager.GetObject("button_cancel_clicked", resourceCulture);
                return (Bitmap)obj;
            }
        }
        internal static Bitmap button_cancel_disabled {
            get {
                object obj = ResourceManager.GetObject("button_cancel_disabled", resourceCulture);
                return (Bitmap)obj;
            }
        }
        internal static Bitmap button_cancel_hover {
            get {
                object obj = ResourceManager.GetObject("button_cancel_hover", resourceCulture);
                return (Bitmap)obj;
            }
        }
        internal static Bitmap button_cancel_normal {
            get {
                object obj = ResourceManager.GetObject("button_cancel_normal", resourceCulture);
                return (Bitmap)obj;
            }
        }
        internal static Bitmap button_close_disabled {
            get {
                object obj = ResourceManager.GetObject("button_close_disabled", resourceCulture);
                return (Bitmap)obj;
            }
        }
        internal static Bitmap button_update_click {
            get {
                object obj = ResourceManager.GetObject("button_update_click", resourceCulture);
                return (Bitmap)obj;
            }
        }
        internal static Bitmap button_update_disabled {
            get {
                object obj = ResourceManager.GetObject("button_update_disabled", resourceCulture);
                return (Bitmap)obj;
            }
        }
        internal static Bitmap button_update_hover {
            get {
                object obj = ResourceManager.GetObject("button_update_hover", resourceCulture);
                return (Bitmap)obj;
            }
        }
        internal static Bitmap button_update_normal {
            get {
                object obj = ResourceManager.GetObject("button_update_normal", resourceCulture);
                return (Bitmap)obj;
            }
        }
        internal static Bitmap CFUbkgr {
            get {
                object obj = ResourceManager.GetObject("CFUbkgr", resourceCulture);
                return (Bitmap)obj;
            }
        }
        internal static Bitmap Close {
            get {
                object obj = ResourceManager.GetObject("Close", resourceCulture);
                return (Bitmap)obj;
            }
        }
        internal static Bitmap CloseHover {
            get {
                object obj = ResourceManager.GetObject("CloseHover", resourceCulture);
                return (Bitmap)obj;
            }
        }
        internal static Bitmap step1 {
            get {
                object obj = ResourceManager.GetObject("step1", resourceCulture);
                return (Bitmap)obj;
            }
        }
    }
}
