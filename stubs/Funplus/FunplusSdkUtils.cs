// Stand-in for the FunPlus platform SDK (namespace Funplus): device facts. It answers as a
// machine that is neither an Android phone nor an iPhone: language, country and OS version come
// from this machine, the phone identifiers (Android id, IMEI, IDFA, IDFV, advertising id) are
// empty. An alert cannot be shown, so it is written to the console and recorded.
using System;
using System.Globalization;

namespace Funplus
{
    public class FunplusSdkUtils
    {
        public interface IDelegate
        {
            void OnFunplusSdkUtilsGetGaidCallback(string gaid);
        }

        static readonly FunplusSdkUtils instance = new FunplusSdkUtils();
        public static FunplusSdkUtils Instance { get { return instance; } }

        IDelegate utilsDelegate;

        public void SetDelegate(IDelegate utilsDelegate)
        {
            this.utilsDelegate = utilsDelegate;
        }

        /// <summary>No advertising id exists here: the answer is empty.</summary>
        public void GetGAID()
        {
            Internal.FunplusMainLoop.Post(() =>
            {
                if (utilsDelegate != null) utilsDelegate.OnFunplusSdkUtilsGetGaidCallback(string.Empty);
            });
        }

        public void ShowAlert(string title, string message, string button)
        {
            Internal.FunplusCallLog.Record("FunplusSdkUtils.ShowAlert", title, message, button);
            Console.WriteLine("[alert] " + title + ": " + message + " [" + button + "]");
        }

        /// <summary>The machine's language as a two-letter code ("en" when none is set).</summary>
        public string GetLanguage()
        {
            return Internal.MachineLocale.Language();
        }

        /// <summary>The machine's country as a two-letter code ("US" when none is set).</summary>
        public string GetCountry()
        {
            return Internal.MachineLocale.Country();
        }

        public string GetOsVersion()
        {
            return Environment.OSVersion.Version.ToString();
        }

        public string GetAndroidID() { return string.Empty; }

        public string GetAndroidIMEI() { return string.Empty; }

        public string GetIDFA() { return string.Empty; }

        public string GetIDFV() { return string.Empty; }
    }
}

namespace Funplus.Internal
{
    internal static class MachineLocale
    {
        internal static string Language()
        {
            CultureInfo culture = CultureInfo.CurrentUICulture;
            return culture.Equals(CultureInfo.InvariantCulture) ? "en" : culture.TwoLetterISOLanguageName;
        }

        internal static string Country()
        {
            CultureInfo culture = CultureInfo.CurrentCulture;
            if (culture.Equals(CultureInfo.InvariantCulture) || culture.IsNeutralCulture) return "US";
            try
            {
                return new RegionInfo(culture.Name).TwoLetterISORegionName;
            }
            catch (ArgumentException)
            {
                return "US";
            }
        }
    }
}
