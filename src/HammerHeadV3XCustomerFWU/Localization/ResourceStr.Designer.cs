using System.Globalization;
using System.Resources;

namespace HammerHeadV3XCustomerFWU.Localization
{
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class ResourceStr {
        private static global::System.Resources.ResourceManager resourceMan;
        private static global::System.Globalization.CultureInfo resourceCulture;
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal ResourceStr() {
        }
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("HammerHeadV3XCustomerFWU.Localization.ResourceStr", typeof(ResourceStr).Assembly);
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
        internal static string anupdaterequired {
            get {
                return ResourceManager.GetString("anupdaterequired", resourceCulture);
            }
        }
        internal static string back {
            get {
                return ResourceManager.GetString("back", resourceCulture);
            }
        }
        internal static string cancel {
            get {
                return ResourceManager.GetString("cancel", resourceCulture);
            }
        }
        internal static string chargecaseversion {
            get {
                return ResourceManager.GetString("chargecaseversion", resourceCulture);
            }
        }
        internal static string chargingcaseisconn {
            get {
                return ResourceManager.GetString("chargingcaseisconn", resourceCulture);
            }
        }
        internal static string checkhyperspeedcase {
            get {
                return ResourceManager.GetString("checkhyperspeedcase", resourceCulture);
            }
        }
        internal static string close {
            get {
                return ResourceManager.GetString("close", resourceCulture);
            }
        }
        internal static string congratulations {
            get {
                return ResourceManager.GetString("congratulations", resourceCulture);
            }
        }
        internal static string connectchargingcase {
            get {
                return ResourceManager.GetString("connectchargingcase", resourceCulture);
            }
        }
        internal static string connectearbudstodongle {
            get {
                return ResourceManager.GetString("connectearbudstodongle", resourceCulture);
            }
        }
        internal static string devupdatedwithlatestver {
            get {
                return ResourceManager.GetString("devupdatedwithlatestver", resourceCulture);
            }
        }
        internal static string earbudsalreadyupdated {
            get {
                return ResourceManager.GetString("earbudsalreadyupdated", resourceCulture);
            }
        }
        internal static string earbudsversion {
            get {
                return ResourceManager.GetString("earbudsversion", resourceCulture);
            }
        }
        internal static string guidemessage {
            get {
                return ResourceManager.GetString("guidemessage", resourceCulture);
            }
        }
        internal static string havelatestfw {
            get {
                return ResourceManager.GetString("havelatestfw", resourceCulture);
            }
        }
        internal static string hyperspeedcasever {
            get {
                return ResourceManager.GetString("hyperspeedcasever", resourceCulture);
            }
        }
        internal static string laptoppower {
            get {
                return ResourceManager.GetString("laptoppower", resourceCulture);
            }
        }
        internal static string newver {
            get {
                return ResourceManager.GetString("newver", resourceCulture);
            }
        }
        internal static string next {
            get {
                return ResourceManager.GetString("next", resourceCulture);
            }
        }
        internal static string Nounplug {
            get {
                return ResourceManager.GetString("Nounplug", resourceCulture);
            }
        }
        internal static string noupdaterequired {
            get {
                return ResourceManager.GetString("noupdaterequired", resourceCulture);
            }
        }
        internal static string noupdaterequiredex {
            get {
                return ResourceManager.GetString("noupdaterequiredex", resourceCulture);
            }
        }
        internal static string shutdownrazerapps {
            get {
                return ResourceManager.GetString("shutdownrazerapps", resourceCulture);
            }
        }
        internal static string Title {
            get {
                return ResourceManager.GetString("Title", resourceCulture);
            }
        }
        internal static string update {
            get {
                return ResourceManager.GetString("update", resourceCulture);
            }
        }
        internal static string updatefail {
            get {
                return ResourceManager.GetString("updatefail", resourceCulture);
            }
        }
        internal static string updatefw {
            get {
                return ResourceManager.GetString("updatefw", resourceCulture);
            }
        }
        internal static string updatesuccessful {
            get {
                return ResourceManager.GetString("updatesuccessful", resourceCulture);
            }
        }
        internal static string welcomenote {
            get {
                return ResourceManager.GetString("welcomenote", resourceCulture);
            }
        }
    }
}
