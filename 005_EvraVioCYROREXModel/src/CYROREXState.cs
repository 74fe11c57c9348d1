/*
 * Holds process-wide add-in state in one shared instance and stores parts of it as small text
 * files under the user's application-data folder. Registry values under HKLM are read at
 * construction and can disable the assistant and analytics, and another registry value can
 * redirect the version server. The server's JSON reply is cached statically for five minutes and
 * feeds both the update check and the EULA-version check. EULA acceptance, analytics consent, UI
 * preferences and assistant usage each live in their own subdirectory. EnsureDirectoriesExist
 * creates these subdirectories before any of those files is written.
 */
using EvraVio.CYROREX.Analytics;
using EvraVio.CYROREX.Analytics.Enum;
using EvraVio.CYROREX.Analytics.Helper;
using EvraVio.CYROREX.Model.Enums;
using EvraVio.CYROREX.Model.Enums.Licensing;
using EvraVio.CYROREX.Model.Task;
using EvraVio.CYROREX.Model.Utilities;

using Microsoft.Win32;

using Newtonsoft.Json.Linq;

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;


namespace EvraVio.CYROREX.Model
{
    public class CYROREXState
    {
        // -------------------- version-check cache --------------------
        private static JObject _versionCheckCache;
        /// <summary>
        /// Starts at MinValue so the age check cannot pass before a first successful fetch sets it.
        /// </summary>
        private static DateTime _versionCheckFetchedUtc = DateTime.MinValue;
        private static readonly TimeSpan VersionCheckCacheTtl = TimeSpan.FromMinutes(5);
        /// <summary>
        /// The single instance is built during static initialization, so its constructor's registry
        /// reads run once, when the class is first touched.
        /// </summary>
        private static CYROREXState instance = new CYROREXState();
        /// <summary>
        /// Every static method here reads and writes through Instance, not the private field, so
        /// assigning a replacement here redirects all of them.
        /// </summary>
        public static CYROREXState Instance { get; set; } = instance;
        public LanguageType UILanguage { get; set; }
        public LanguageType RevitLanguage { get; set; }

        public RevitDisplayUnit RevitCYROREXUnit { get; set; }
        /// <summary>
        /// Root of all stored files. Four subdirectory paths below end in a separator, so file
        /// names such as "Analytics.txt" and "EULAAcceptedVersion.txt" are appended to them
        /// directly.
        /// </summary>
        public static string EvraVioDirectory => Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "/EvraVio CYROREX";
        public static string CYROREXDirectory => EvraVioDirectory + "/CYROREX";
        public static string CYROREXAnalyticsDirectory => CYROREXDirectory + @"\Analytics\";
        public static string CYROREXAssistantDirectory => CYROREXDirectory + @"\Assistant\";
        public static string SDWEULADirectory => CYROREXDirectory + @"\EULA\";
        public static string SDWUIDirectory => CYROREXDirectory + @"\UI\";
        public static string CYROREXUserUIPreferencesFilePath => string.Format(@"{0}\{1}", SDWUIDirectory, UserUIPreferencesFileName);
        public static string UserUIPreferencesFileName => "UserUIPreferences.txt";

        public static string CYROREXAssistantFilePath => string.Format(@"{0}\{1}", CYROREXAssistantDirectory, AssistantFileName);

        public static string AssistantFileName => "Usage.txt";
        public static string AnnotationCollisionDirectory => CYROREXDirectory + "\\AnnotationCollision";
        public string AppVersion { get; set; }
        public string ReleaseNotesLink { get; set; }
        public string EvraVioProductsLink => "https://cyrorex-vendor.example/Account";
        
        public bool CloseButtonClicked { get; set; }

        public RevitAnalyticsPoster AppAnalytics { get; set; }
        public bool IsUpdateAvailable { get; set; }
        public bool IsUpdateRequired { get; set; }
        public string UpdateRequiredMessage { get; set; }

        public bool IsTheEULAAccepted { get; set; }
        public bool IsUpdateEULAAvailable { get; set; }
        public bool AreCompanyAnalyticsDisabled { get; set; }
        public bool AreAnalyticsAccepted { get; set; }
        /// <summary>
        /// Backing value, defaulting to true, that the AreAnalyticsEnabled setter keeps in step
        /// with the poster.
        /// </summary>
        public bool _areAnalyticsEnabled { get; set; } = true;
        public bool AreAnalyticsEnabled
        {
            get { return _areAnalyticsEnabled; }
            // While AppAnalytics is still null the value is only stored here; nothing in this
            // class forwards it to a poster assigned later.
            set { _areAnalyticsEnabled = value; if (AppAnalytics != null) AppAnalytics.AreAnalyticsEnabled = value; }
        }
        public bool AreAnalyticsValuesSet { get; set; }
        public bool WasActiveModeOn { get; set; }
        public CYROREXItemList LibraryOfCYROREXTasksAndBundles { get; set; }
        public List<(string TabName, List<CYROREXTask> Tasks)> GroupedCopilotTasksByAction { get; set; } = new List<(string, List<CYROREXTask>)>();
        /// <summary>
        /// Defaults to Active, for which SetCYROREXAssistantUsage returns 0.
        /// </summary>
        public LicenseCYROREXStatus LicenseStatus { get; set; } = LicenseCYROREXStatus.Active;
        public bool IsRibbonUI { get; set; }
        public bool IsCopilotUI { get; set; }
        public bool IsActiveModeEnabled { get; set; }
        public bool IsGetStartedButtonsDismissed { get; set; }
        public bool IsTaskBundleReportDismissed { get; set; }
        public bool IsCopilotDisabled { get; set; }

        /// <summary>When true, write debug logs to the console. Set to false to silence.</summary>
        public static bool DebugLogsEnabled { get; set; } = false;

        private CYROREXState()
        {
            // Both policy reads happen only here, so later registry changes have no effect on an
            // instance already built.
            IsCopilotDisabled = IsCopilotDisabledInRegistry();
            AreCompanyAnalyticsDisabled = AreCompanyAnalyticsDisabledInRegistry();
        }

        /// <summary>
        /// Checks the GPO policy key for DISABLECOPILOT.
        /// Reads HKLM\Software\EvraVio\CYROREX → DISABLECOPILOT (1/true = disabled).
        /// </summary>
        private bool IsCopilotDisabledInRegistry()
        {
            try
            {
                using (RegistryKey key = Registry.LocalMachine.OpenSubKey(@"Software\EvraVio\CYROREX"))
                {
                    if (key == null) return false;
                    object val = key.GetValue("DISABLECOPILOT");
                    if (val == null) return false;
                    // The value is trimmed and upper-cased before matching, so a DWORD of 1 and
                    // strings such as " yes " or "true" all count as disabled; any other value, a
                    // missing key or value, or a caught read error leaves the assistant enabled.
                    string valStr = val.ToString().Trim().ToUpper();
                    return valStr == "TRUE" || valStr == "1" || valStr == "YES";
                }
            }
            catch (Exception) { return false; }
        }

        /// <summary>
        /// Checks the GPO policy key for DISABLEANALYTICS.
        /// Reads HKLM\Software\EvraVio\CYROREX → DISABLEANALYTICS (1/true = disabled).
        /// </summary>
        private bool AreCompanyAnalyticsDisabledInRegistry()
        {
            try
            {
                using (RegistryKey key = Registry.LocalMachine.OpenSubKey(@"Software\EvraVio\CYROREX"))
                {
                    if (key == null) return false;
                    object val = key.GetValue("DISABLEANALYTICS");
                    if (val == null) return false;
                    // Uses the same matching as the assistant policy: TRUE, 1 or YES in any case
                    // sets AreCompanyAnalyticsDisabled, and anything else leaves it false.
                    string valStr = val.ToString().Trim().ToUpper();
                    return valStr == "TRUE" || valStr == "1" || valStr == "YES";
                }
            }
            catch (Exception) { return false; }
        }

        /// <summary>
        /// Returns the full version-check JSON from the server (cached for 5 minutes).
        /// Returns null if the version could not be retrieved.
        /// </summary>
        public static JObject GetServerVersionInfo()
        {
            try
            {
                // Example: a reply fetched at minute 0 is returned unchanged for a call at minute
                // 4, but a call at minute 5 asks the server again.
                if (_versionCheckCache != null && DateTime.UtcNow - _versionCheckFetchedUtc < VersionCheckCacheTtl)
                    return _versionCheckCache;

                string url = GetVersionServerAddress() + "/api/v1/version/check?current=" + Uri.EscapeDataString("1.1.0");
                string text = GetStringFromURLTextNote(url);
                // An empty reply returns null without touching the cache or timestamp, so the next
                // call tries again; after expiry a failed fetch also returns null, and the stale
                // object stays stored but is not returned.
                if (string.IsNullOrEmpty(text)) return null;
                _versionCheckCache = JObject.Parse(text);
                // The timestamp is set only after a successful parse, so an unparsable reply is
                // never cached.
                _versionCheckFetchedUtc = DateTime.UtcNow;
                return _versionCheckCache;
            }
            catch { return null; }
        }

        /// <summary>
        /// The version server's base address: the VERSIONSERVER value under
        /// HKLM\Software\EvraVio\CYROREX where it is set, else the vendor's own address.
        /// </summary>
        private static string GetVersionServerAddress()
        {
            try
            {
                using (RegistryKey key = Registry.LocalMachine.OpenSubKey(@"Software\EvraVio\CYROREX"))
                {
                    // A missing key or value yields null through the ?. chain, and an empty or
                    // whitespace-only value falls through to the default below.
                    string address = key?.GetValue("VERSIONSERVER")?.ToString().Trim();
                    // The trailing slash is stripped because the caller appends
                    // "/api/v1/version/check" directly, and a value ending in "/" would otherwise
                    // give a double slash.
                    if (!string.IsNullOrEmpty(address)) return address.TrimEnd('/');
                }
            }
            catch (Exception) { }
            return "https://cyrorex-vendor.example";
        }

        /// <summary>
        /// Uses the version-check endpoint to determine if an update is available or required.
        /// Also updates <see cref="ReleaseNotesLink"/> from the server response.
        /// </summary>
        public static (bool updateAvailable, bool forceUpdate, string message) IsCYROREXUpdateAvailableAndRequired()
        {
            try
            {
                JObject verInfo = GetServerVersionInfo();
                if (verInfo == null) return (false, false, "");

                // ReleaseNotesLink is updated whenever a server reply exists, even when no update
                // is offered, and it falls back to a default when the field is missing or null.
                Instance.ReleaseNotesLink = (string)verInfo["releaseNotesUrl"] ?? "https://cyrorex-vendor.example/download";

                // Missing fields count as false; a field of the wrong JSON type makes the cast
                // throw, and the catch then returns the no-update tuple.
                bool updateAvailable = (bool?)verInfo["updateAvailable"] ?? false;
                bool forceUpdate = (bool?)verInfo["forceUpdate"] ?? false;
                string msg = (string)verInfo["updateMessage"] ?? "";

                // forceUpdate and the message are reported only with an available update: a reply
                // with updateAvailable false and forceUpdate true yields (false, false, "").
                if (updateAvailable)
                    return (true, forceUpdate, msg);
            }
            catch { }
            return (false, false, "");
        }


        public static string GetStringFromURLTextNote(string url)
        {
            // Network and HTTP failures throw from OpenRead rather than returning empty text; the
            // callers in this class catch them.
            WebClient wclient = new WebClient();
            Stream st = wclient.OpenRead(url);
            if (st == null) return "";
            var sr = new StreamReader(st);
            if (sr != StreamReader.Null)
                return sr.ReadToEnd();
            else
                return "";
        }

        public static bool AreCYROREXAnalyticsAccepted()
        {
            try
            {
                // Consent is judged only by whether the Analytics directory holds any file, not by
                // its contents; a missing directory throws and counts as not accepted.
                if (Directory.GetFiles(CYROREXAnalyticsDirectory).Any()) return true; else return false;
            }
            catch
            {
                return false;
            }
        }

        public static bool HasEULABeenAcceptedOrSeen()
        {
            try
            {
                // The same rule applies to the EULA directory: any file at all means the EULA was
                // accepted or seen.
                if (Directory.GetFiles(SDWEULADirectory).Any()) return true; else return false;
            }
            catch
            {
                return false;
            }
        }

        public static int GetLatestActiveWebEULAVersion()
        {
            try
            {
                string eulaVer = (string)GetServerVersionInfo()?["eulaVersion"];
                // Dots are stripped before parsing, so "2.1" becomes 21 and "3" stays 3; a missing
                // field, no server reply, or non-numeric text gives -1.
                return string.IsNullOrEmpty(eulaVer) ? -1 : int.Parse(eulaVer.Replace(".", string.Empty));
            }
            catch
            {
                return -1;
            }
        }

        public static bool HasTheEULABeenUpdated()
        {
            try
            {
                var webEulaVersion = GetLatestActiveWebEULAVersion();
                // When the server version is unknown or the server is offline, no update is
                // reported.
                if (webEulaVersion < 0) return false;
                // The first file whose path contains "EULAAcceptedVersion" is used; with none, the
                // method falls through and returns false.
                string eulaTtFilePath = Directory.GetFiles(SDWEULADirectory).FirstOrDefault(x => x.Contains("EULAAcceptedVersion"));
                if (eulaTtFilePath != null)
                {
                    using (StreamReader sr = new StreamReader(eulaTtFilePath))
                    {
                        int userEulaVersion = -1;
                        // AcceptAndSaveEULAVersionAndAnalytics writes this value as a plain
                        // integer; an empty file makes ReadLine return null, and that or any
                        // unparsable line returns false.
                        try { userEulaVersion = int.Parse(sr.ReadLine().Replace(".", string.Empty)); } catch { return false; }
                        // Example: stored 1 and server 2 gives true; an equal or higher stored
                        // version gives false.
                        if (userEulaVersion < webEulaVersion) return true;
                    }
                }
            }
            catch
            {
                return false;
            }
            return false;

        }

        public void AcceptAndSaveEULAVersionAndAnalytics(string boolValueAnalyticsEnabled)
        {
            try
            {
                // Directories are created first because both writes below go into subdirectories
                // that may not exist yet.
                EnsureDirectoriesExist();
                // AcceptAnalytics catches its own errors, so a failure there does not stop the
                // EULA version from being written.
                AcceptAnalytics(boolValueAnalyticsEnabled);
                string filePath = SDWEULADirectory + "EULAAcceptedVersion.txt";
                if (File.Exists(filePath)) File.Delete(filePath);
                // With the server unreachable, -1 becomes 1, so once online any server version
                // above 1 makes HasTheEULABeenUpdated report an update.
                int eulaVersion = Math.Max(GetLatestActiveWebEULAVersion(), 1); // Support offline users by defaulting to 1
                File.WriteAllText(filePath, eulaVersion.ToString());
                Instance.IsTheEULAAccepted = true;
                Instance.IsUpdateEULAAvailable = false;
            }
            catch (Exception EX)
            {
                // The failure is posted as an ErrorCYROREX event whose FailureCode parameter joins
                // the general error code, message and stack trace, trimmed by AnalyticsHelper.
                Instance.AppAnalytics.PostRevitAnalyticsEvent(nameof(EventName.ErrorCYROREX),
                    AnalyticsEventStatus.Failed,
                    new List<AnalyticsEventParam> { new AnalyticsEventParam(nameof(EventProperty.FailureCode), AnalyticsHelper.TrimErrorAndGetLine(FailureCode.GeneralError + ":" + EX.Message + EX.StackTrace)) });
            }
        }

        public void SaveUserUIPreferences()
        {
            try
            {
                EnsureDirectoriesExist();

                // Writes one key=value pair per line, and the keys must match the cases in
                // LoadUserUIPreferences. Booleans are written as True or False and the language as
                // its enum name, which the loader's TryParse calls read back. The dismissed report
                // flag is stored under the key TaskBundleReportActive.
                File.WriteAllText(
                    CYROREXUserUIPreferencesFilePath,
                    $"ActiveModeState={IsActiveModeEnabled}{Environment.NewLine}" +
                    $"LanguageUISelected={UILanguage}{Environment.NewLine}" +
                    $"GetStartedButtonsDismiss={IsGetStartedButtonsDismissed}{Environment.NewLine}" +
                    $"TaskBundleReportActive={IsTaskBundleReportDismissed}"
                );
            }
            catch (Exception EX)
            {
                Instance.AppAnalytics.PostRevitAnalyticsEvent(nameof(EventName.ErrorCYROREX),
                    AnalyticsEventStatus.Failed,
                    new List<AnalyticsEventParam> { new AnalyticsEventParam(nameof(EventProperty.FailureCode), AnalyticsHelper.TrimErrorAndGetLine(FailureCode.GeneralError + ":" + EX.Message + EX.StackTrace)) });
            }
        }

        public static bool LoadUserUIPreferences()
        {
            try
            {
                // A missing file returns false and leaves every preference at its current value.
                if (!File.Exists(CYROREXUserUIPreferencesFilePath))
                    return false;

                using (StreamReader reader = new StreamReader(CYROREXUserUIPreferencesFilePath))
                {
                    string line;
                    while ((line = reader.ReadLine()) != null)
                    {
                        // Lines without '=' are skipped, and splitting at the first '=' keeps any
                        // later '=' inside the value.
                        int index = line.IndexOf('=');
                        if (index < 0)
                            continue;

                        string key = line.Substring(0, index).Trim();
                        string value = line.Substring(index + 1).Trim();

                        // Unknown keys fall through the switch and are ignored.
                        switch (key)
                        {
                            case "ActiveModeState":
                                {
                                    // An unparsable value skips only this line and leaves the
                                    // property unchanged, because continue here moves on to the
                                    // next line of the while loop.
                                    if (!bool.TryParse(value, out bool boolValue))
                                        continue;

                                    Instance.IsActiveModeEnabled = boolValue;
                                    break;
                                }

                            case "LanguageUISelected":
                                {
                                    if (!Enum.TryParse(value, out LanguageType languageTypeValue))
                                        continue;

                                    Instance.UILanguage = languageTypeValue;
                                    break;
                                }

                            case "GetStartedButtonsDismiss":
                                {
                                    if (!bool.TryParse(value, out bool boolValue))
                                        continue;

                                    Instance.IsGetStartedButtonsDismissed = boolValue;
                                    break;
                                }
                            case "TaskBundleReportActive":
                                {
                                    if (!bool.TryParse(value, out bool boolValue))
                                        continue;

                                    Instance.IsTaskBundleReportDismissed = boolValue;
                                    break;
                                }
                        }
                    }
                }

                // True means the file was read, even if no line matched a known key.
                return true;
            }
            catch (Exception ex)
            {
                DebugLogger.Log("LoadUserUIPreferences error: " + ex.Message);
                return false;
            }
        }

        public static bool AreCYROREXAnalyticsEnabled()
        {
            try
            {
                // Reads whichever file the directory listing returns first, not Analytics.txt by
                // name.
                var filePath = Directory.GetFiles(CYROREXAnalyticsDirectory);
                if (filePath.Any())
                {
                    using (StreamReader sr = new StreamReader(filePath.FirstOrDefault()))
                    {
                        // The match is case-sensitive and needs only "True" somewhere in the first
                        // line; an empty file makes ReadLine return null, and the resulting
                        // exception returns false.
                        return sr.ReadLine().Contains("True");
                    }
                }
            }
            catch { return false; }

            return false;
        }

        public void AcceptAnalytics(string boolValueAnalyticsEnabled)
        {

            try
            {
                EnsureDirectoriesExist();
                var AnalyticsFilePath = CYROREXAnalyticsDirectory + "Analytics.txt";
                // The raw string is written before it is parsed, so the file records exactly what
                // the caller passed.
                var userAnalyticsAccepted = boolValueAnalyticsEnabled.ToString();
                if (File.Exists(AnalyticsFilePath)) File.Delete(AnalyticsFilePath);
                File.WriteAllText(AnalyticsFilePath, userAnalyticsAccepted);
                // bool.Parse accepts "true" or "false" in any case; other text throws after the
                // file has been written, leaving the flags below unchanged and posting the error.
                bool areAnalyticsEnabled = bool.Parse(boolValueAnalyticsEnabled);
                // Company policy overrides the choice in memory only; the file still holds the
                // value the caller passed.
                if (Instance.AreCompanyAnalyticsDisabled) { if (areAnalyticsEnabled) areAnalyticsEnabled = false; }
                // Goes through the property setter so an existing AppAnalytics receives the value
                // too.
                Instance.AreAnalyticsEnabled = areAnalyticsEnabled;
                Instance.AreAnalyticsAccepted = true;
            }
            catch (Exception EX)
            {
                Instance.AppAnalytics.PostRevitAnalyticsEvent(nameof(EventName.ErrorCYROREX),
                    AnalyticsEventStatus.Failed,
                    new List<AnalyticsEventParam> { new AnalyticsEventParam(nameof(EventProperty.FailureCode), AnalyticsHelper.TrimErrorAndGetLine(FailureCode.GeneralError + ":" + EX.Message + EX.StackTrace)) });
            }
        }

        /// <summary>
        /// Parents are checked before children, and existing directories are left as they are;
        /// exceptions propagate to the caller, and the callers in this class catch them.
        /// </summary>
        public static void EnsureDirectoriesExist()
        {
            if (!Directory.Exists(EvraVioDirectory))
                Directory.CreateDirectory(EvraVioDirectory);
            if (!Directory.Exists(CYROREXDirectory))
                Directory.CreateDirectory(CYROREXDirectory);
            if (!Directory.Exists(CYROREXAnalyticsDirectory))
                Directory.CreateDirectory(CYROREXAnalyticsDirectory);
            if (!Directory.Exists(CYROREXAssistantDirectory))
                Directory.CreateDirectory(CYROREXAssistantDirectory);
            if (!Directory.Exists(SDWEULADirectory))
                Directory.CreateDirectory(SDWEULADirectory);
            if (!Directory.Exists(AnnotationCollisionDirectory))
                Directory.CreateDirectory(AnnotationCollisionDirectory);
            if (!Directory.Exists(SDWUIDirectory))
                Directory.CreateDirectory(SDWUIDirectory);
        }

        /// <summary>
        /// SetCYROREXAssistantUsage compares this with the value 30; nothing in this class changes
        /// it.
        /// </summary>
        public int TrialCYROREXAssistantUse { get; set; }
        public static int SetCYROREXAssistantUsage()
        {
            // Example: Trialing with TrialCYROREXAssistantUse 12 returns the stored count from
            // Usage.txt, Trialing with 30 or more returns 30, Active returns 0, and any other
            // status returns 30.
            int anatlyticUsage = 30;
            if (CYROREXState.Instance.LicenseStatus == LicenseCYROREXStatus.Trialing)
            {
                DebugLogger.Log("CopilotExecute called - trialing");
                if (CYROREXState.Instance.TrialCYROREXAssistantUse < anatlyticUsage)
                {
                    // The stored count is returned as read and is not capped at 30.
                    anatlyticUsage = GetAnalyticsStoredUsage();
                    
                }
            }
            else if (CYROREXState.Instance.LicenseStatus == LicenseCYROREXStatus.Active) anatlyticUsage = 0;
            return anatlyticUsage;

        }

        private static int GetAnalyticsStoredUsage()
        {
            try
            {
                // The count is the first line of Usage.txt parsed as an integer; a missing file,
                // an empty first line, or an unparsable value all give 0.
                if (File.Exists(CYROREXAssistantFilePath))
                {
                    var analyticUsage = "";
                    using (StreamReader reader = new StreamReader(CYROREXAssistantFilePath))
                    {
                        DebugLogger.Log("GetAnalyticsStoredUsage called and added");
                        analyticUsage = reader.ReadLine();
                        if (!string.IsNullOrEmpty(analyticUsage))
                            return int.Parse(analyticUsage);
                    };
                }
            }
            catch (Exception ex)
            {
                DebugLogger.Log("GetAnalyticsStoredUsage error: " + ex.Message);
                return 0;
            }

            return 0;
        }
    }
}
