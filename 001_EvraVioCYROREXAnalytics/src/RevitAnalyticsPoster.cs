/*
 * Sends analytics events as JSON by HTTP POST. RevitAnalyticsPoster puts the application's context
 * and the caller's parameters into one event. It wraps that event with the client and user ids and
 * hands the text to AnalyticsPoster. AnalyticsPoster reads the endpoint from the registry on every
 * post, adds the measurement id and secret to the query string, and uploads the body. Neither
 * public send method throws: a missing endpoint, disabled analytics or any failure returns false.
 */
using Microsoft.Win32;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

using System;
using System.Collections.Generic;
using System.Net;

namespace EvraVio.CYROREX.Analytics
{
    /// <summary>
    /// Where and as whom analytics events are sent. The endpoint is the ANALYTICSENDPOINT value
    /// under HKLM\Software\EvraVio\CYROREX; without it nothing is sent.
    /// </summary>
    public class AnalyticsPoster
    {
        public string MeasurementId { get; set; }
        /// <summary>
        /// JsonIgnore keeps the secret out when this object is serialized with Json.NET; Post sends
        /// it only in the query string.
        /// </summary>
        [JsonIgnore]
        public string ApiSecret { get; set; }
        public string ClientId { get; set; }
        public string UserId { get; set; }

        /// <summary>
        /// Read from the registry on every get, so a value written while the add-in runs is used by
        /// the next post; a missing key or value gives null.
        /// </summary>
        public string Endpoint
        {
            get
            {
                using (RegistryKey key = Registry.LocalMachine.OpenSubKey(@"Software\EvraVio\CYROREX"))
                    return key?.GetValue("ANALYTICSENDPOINT")?.ToString();
            }
        }

        public AnalyticsPoster(string measurementId, string apiSecret, string clientId, string userId)
        {
            MeasurementId = measurementId;
            ApiSecret = apiSecret;
            ClientId = clientId;
            UserId = userId;
        }

        /// <summary>
        /// Sends the body as JSON by HTTP POST; returns false when no endpoint is set or the post fails.
        /// </summary>
        public bool Post(string json)
        {
            try
            {
                string endpoint = Endpoint;
                if (string.IsNullOrEmpty(endpoint)) return false;
                using (var client = new WebClient())
                {
                    client.Headers[HttpRequestHeader.ContentType] = "application/json";
                    // An endpoint without a query gets ? before the parameters, and one that
                    // already has a query gets &. Both values are percent-escaped, and a null
                    // value is sent empty.
                    string url = endpoint + (endpoint.Contains("?") ? "&" : "?")
                        + "measurement_id=" + Uri.EscapeDataString(MeasurementId ?? "")
                        + "&api_secret=" + Uri.EscapeDataString(ApiSecret ?? "");
                    client.UploadString(url, "POST", json);
                }
                return true;
            }
            catch
            {
                // Any failure of the upload, such as a network error or an HTTP error status, ends
                // here as false.
                return false;
            }
        }
    }

    /// <summary>
    /// Posts the add-in's analytics events with the application's context, only while analytics are enabled.
    /// </summary>
    public class RevitAnalyticsPoster
    {
        public AnalyticsPoster AnalyticsPoster { get; set; }
        public string AppName { get; set; }
        public string AppVersion { get; set; }
        public string RevitVersion { get; set; }
        public string RevitBuild { get; set; }
        public string RevitLanguage { get; set; }
        public string LicenseType { get; set; }
        /// <summary>
        /// On by default; while false, PostRevitAnalyticsEvent returns false before it builds
        /// anything.
        /// </summary>
        public bool AreAnalyticsEnabled { get; set; } = true;

        public RevitAnalyticsPoster(string measurementId, string apiSecret, string appName, string appVersion, string clientId,
            string userId, string revitVersion, string revitBuild, string revitLanguage, string licenseType)
        {
            AnalyticsPoster = new AnalyticsPoster(measurementId, apiSecret, clientId, userId);
            AppName = appName;
            AppVersion = appVersion;
            RevitVersion = revitVersion;
            RevitBuild = revitBuild;
            RevitLanguage = revitLanguage;
            LicenseType = licenseType;
        }

        /// <summary>
        /// Sends the event with its parameters; returns whether it was posted. Never throws.
        /// </summary>
        public bool PostRevitAnalyticsEvent(string eventName, AnalyticsEventStatus status, List<AnalyticsEventParam> eventParams = null,
            bool isErrorEvent = false, bool isRevitSide = true, bool forcePost = false, bool notify = true, bool updateViewCount = false,
            bool userFileProperty = false, bool userCrossProjectProperty = false)
        {
            try
            {
                if (!AreAnalyticsEnabled) return false;

                // The fixed context keys are written first, so an event parameter with the same
                // name replaces them: a parameter named status overwrites the status string.
                var parameters = new JObject
                {
                    ["status"] = status.ToString(),
                    ["app_name"] = AppName,
                    ["app_version"] = AppVersion,
                    ["revit_version"] = RevitVersion,
                    ["revit_build"] = RevitBuild,
                    ["revit_language"] = RevitLanguage,
                    ["license_type"] = LicenseType,
                    ["is_error"] = isErrorEvent,
                    ["is_revit_side"] = isRevitSide,
                    ["force_post"] = forcePost,
                    ["notify"] = notify,
                    ["update_view_count"] = updateViewCount,
                    ["user_file_property"] = userFileProperty,
                    ["user_cross_project_property"] = userCrossProjectProperty
                };
                // A null list counts as empty, and null entries or entries without a name are
                // skipped; when a name repeats, the later entry wins.
                foreach (var param in eventParams ?? new List<AnalyticsEventParam>())
                    if (param?.Name != null) parameters[param.Name] = param.Value;

                // Each post carries one event: the body holds the poster's client and user ids and
                // an events array with this single event.
                var body = new JObject
                {
                    ["client_id"] = AnalyticsPoster.ClientId,
                    ["user_id"] = AnalyticsPoster.UserId,
                    ["events"] = new JArray { new JObject { ["name"] = eventName, ["params"] = parameters } }
                };
                // The JSON is written compactly, and the result is whatever Post reports.
                return AnalyticsPoster.Post(body.ToString(Formatting.None));
            }
            catch
            {
                return false;
            }
        }
    }
}
