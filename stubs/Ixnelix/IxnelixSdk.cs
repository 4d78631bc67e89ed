// Stand-in for the Ixnelix platform SDK (namespace Ixnelix): the SDK's entry point. Its settings
// are the ones the game reads from its settings file into Ixnelix.Internal.IxnelixSettings; it
// counts as installed once those name a game.
namespace Ixnelix
{
    public class IxnelixSdk
    {
        static readonly IxnelixSdk instance = new IxnelixSdk();
        public static IxnelixSdk Instance { get { return instance; } }

        public string Environment { get { return Internal.IxnelixSettings.Environment; } }

        public bool IsSdkInstalled()
        {
            return !string.IsNullOrEmpty(Internal.IxnelixSettings.IxnelixGameId);
        }
    }

    /// <summary>Analytics: records the events and does nothing else.</summary>
    public class IxnelixBi
    {
        static readonly IxnelixBi instance = new IxnelixBi();
        public static IxnelixBi Instance { get { return instance; } }

        public void TraceEvent(string eventName, string properties)
        {
            Internal.IxnelixCallLog.Record("IxnelixBi.TraceEvent", eventName, properties);
        }
    }

    /// <summary>Device facts, answered for this machine.</summary>
    public class IxnelixSdkUtils
    {
        static readonly IxnelixSdkUtils instance = new IxnelixSdkUtils();
        public static IxnelixSdkUtils Instance { get { return instance; } }

        /// <summary>
        /// The machine's language: the two-letter code, with the region for Chinese ("zh-CN",
        /// "zh-TW"), "en" when none is set.
        /// </summary>
        public string GetLanguage()
        {
            System.Globalization.CultureInfo culture = System.Globalization.CultureInfo.CurrentUICulture;
            if (culture.Equals(System.Globalization.CultureInfo.InvariantCulture)) return "en";
            if (culture.TwoLetterISOLanguageName == "zh" && !culture.IsNeutralCulture) return culture.Name;
            return culture.TwoLetterISOLanguageName;
        }
    }

    /// <summary>A product of the SDK's store.</summary>
    public class IxnelixProduct
    {
        readonly string productId;

        public IxnelixProduct(string productId)
        {
            this.productId = productId;
        }

        public string GetProductId() { return productId; }
    }
}
