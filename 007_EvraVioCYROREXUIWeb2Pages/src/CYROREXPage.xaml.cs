/*
 * Hosts a local web app in a WebView2 control and acts as the message bridge between that app and
 * the Revit connector. The constructor starts an async set-up that gives each Revit version its
 * own WebView2 data folder, serves the app's HTML from a local folder through a virtual host name,
 * injects device globals and then navigates. Incoming web messages are a command name, optionally
 * followed by parameters joined with "/--/"; the name is parsed into a BlazorToRevitFunction and
 * dispatched to the connector, to CYROREXState or to the static login and logout callbacks.
 * Replies go out through the static SendMessage, which always targets the static WebView2Instance,
 * so the most recently constructed page receives them. New-window requests either go to the system
 * browser or open a login popup whose own WebView2 catches the redirect carrying a code and
 * forwards that code to the web app by script.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Diagnostics;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using EvraVio.CYROREX.Analytics;
using EvraVio.CYROREX.Analytics.Enum;
using EvraVio.CYROREX.Analytics.Event;
using EvraVio.CYROREX.Analytics.Helper;
using EvraVio.CYROREX.Model;
using EvraVio.CYROREX.Model.Settings.NamingScheme;
using EvraVio.CYROREX.Model.Task;
using EvraVio.CYROREX.UI.ViewModel;
using EvraVio.CYROREX.UI.ViewModel.State;
using EvraVio.CYROREX.UI.Web2.Models;
using Microsoft.Web.WebView2.Core;
using Microsoft.Web.WebView2.Wpf;
using Newtonsoft.Json;
using EvraVio.CYROREX.Model.JSON;
using EvraVio.CYROREX.Model.Settings.Dimension;
using EvraVio.CYROREX.Model.Selection;

namespace EvraVio.CYROREX.UI.Web2.Pages
{
    /// <summary>
    /// Interaction logic for CYROREXPage.xaml
    /// </summary>
    public partial class CYROREXPage : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// Static instance of the WebView2 control.
        /// </summary>
        public static Microsoft.Web.WebView2.Wpf.WebView2 WebView2Instance { get; set; }

        /// <summary>
        /// Gets a value indicating whether the window is open.
        /// </summary>
        public static bool WindowOpen => WebView2Instance != null;

        /// <summary>
        /// Static callback invoked with the login result data when a LoginResult
        /// message is received.
        /// </summary>
        public static Action<string> OnLoginResultReceived { get; set; }

        /// <summary>
        /// Static callback invoked when the panel requests a logout.
        /// </summary>
        public static Action OnLogoutRequested { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this is the first load.
        /// </summary>
        private bool FirstLoad = true;

        /// <summary>
        /// When true, OnWebViewInteraction drops every incoming message before parsing it.
        /// </summary>
        private bool IsLogout = false;

        /// <summary>
        /// Redirect address of the single sign-on flow. New windows opening this
        /// address are shown in an in-app popup that captures the returned code.
        /// </summary>
        private const string LegacySsoRedirectUrl = "https://sso-redirect.example";

        private System.Action ActionOnSuccess;

        /// <summary>
        /// Initializes a new instance of the CYROREXPage class.
        /// </summary>
        /// <param name="CYROREXItemList">The CYROREX item list.</param>
        /// <param name="connector">The Revit connector.</param>

        private CYROREXItemList CYROREXItemList { get; set; }
        /// <summary>
        /// Receives most of the commands dispatched in OnWebViewInteraction and supplies the data
        /// sent back in replies.
        /// </summary>
        private IRevitBlazorConnector RevitConnector { get; set; }
        /// <summary>
        /// Sent to the web app on MainWindowReady, but only in ribbon UI mode; it defaults to an
        /// empty string.
        /// </summary>
        private string SelectedTaskId { get; set; }

        /// <summary>
        /// Construction order matters: InitializeComponent must create webView before
        /// InitializeAsync uses it. InitializeAsync is not awaited, so it runs only up to its first
        /// await before the remaining assignments run.
        /// </summary>
        public CYROREXPage(CYROREXItemList cyrorexItemList, IRevitBlazorConnector connector, string taskId = "")
        {
            InitializeComponent();
            // Returns at its first await; the rest of the WebView2 set-up and the navigation
            // finish later on the UI thread.
            InitializeAsync();
            // Replaces the shared static instance, so SendMessage and ForwardCodeToBlazor now talk
            // to this page's control rather than to any earlier page.
            WebView2Instance = webView;
            CYROREXItemList = cyrorexItemList;
            RevitConnector = connector;
            SelectedTaskId = taskId;
        }

        /// <summary>
        /// Asynchronously initializes the WebView2 control.
        /// </summary>
        private async void InitializeAsync()
        {
            // Any failure here is only written to the console, and the page is then never
            // navigated.
            try
            {
                // Each Revit version keeps its own WebView2 user-data folder.
                string revitVersion = string.IsNullOrEmpty(RevitStateViewModel.Instance.RevitVersion)
                    ? "Revit"
                    : RevitStateViewModel.Instance.RevitVersion;
                // With a RevitVersion of "2024", the folder becomes the roaming AppData path plus
                // CYROREX\UI\CYROREXPage\2024\cache; without a version, "Revit" replaces "2024".
                var roamingAppDataPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
                var userDataFolder = Path.Combine(roamingAppDataPath, @"CYROREX\UI\CYROREXPage", revitVersion, "cache");
                // CreateDirectory does nothing when the folder already exists, so repeated page
                // loads reuse the same cache.
                Directory.CreateDirectory(userDataFolder);

                // Passing null as the browser folder and null as the options uses the installed
                // WebView2 runtime with default settings.
                var environment = await CoreWebView2Environment.CreateAsync(null, userDataFolder, null);
                // CoreWebView2 stays null until this completes, and every line below depends on
                // it.
                await webView.EnsureCoreWebView2Async(environment);
                // Opaque near-white background shown until the page paints.
                webView.DefaultBackgroundColor = System.Drawing.Color.FromArgb(255, 250, 250, 249);
                // The handler acts only on the first completed navigation.
                webView.NavigationCompleted += WebView_NavigationCompleted;
                webView.CoreWebView2.NewWindowRequested += OnNewWindowRequested;

                // The app's HTML is looked for first in an SDWUI folder next to this assembly.
                var assemblyLocation = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                var lHtmlDir = Path.Combine(assemblyLocation, "SDWUI");
                if (!File.Exists(Path.Combine(lHtmlDir, "index.html")))
                {
                    // Fallback to the machine-wide ProgramData location; this folder is used
                    // without checking for index.html.
                    lHtmlDir = Path.Combine(
                        Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
                        "EvraVio", "CYROREX", "SDWUI");
                }
                // Requests to the virtual host name are served from the files in lHtmlDir, and
                // Allow lets any page origin load those resources.
                webView.CoreWebView2.SetVirtualHostNameToFolderMapping("cyrorex.local", lHtmlDir, CoreWebView2HostResourceAccessKind.Allow);

                // Inject the per-install device id and name as globals so the
                // web app can read them at start-up.
                var evravioDeviceId = EvraVioDeviceIdentity.GetDeviceId();
                // Backslashes are escaped before single quotes so the name can sit inside a
                // single-quoted script literal; reversing the order would double the backslash
                // added for each quote. For example, a'b becomes a\'b. The device id is inserted
                // without escaping.
                var evravioDeviceName = EvraVioDeviceIdentity.GetDeviceName()
                    .Replace("\\", "\\\\")
                    .Replace("'", "\\'");
                // Registered before Source is set, so the globals are already present on the very
                // first document.
                await webView.CoreWebView2.AddScriptToExecuteOnDocumentCreatedAsync(
                    $"window.evravioDeviceId='{evravioDeviceId}';" +
                    $"window.evravioDeviceName='{evravioDeviceName}';");

                // Starts the first navigation; WebView_NavigationCompleted then reveals the
                // control.
                webView.Source = new Uri($"https://cyrorex.local/index.html");
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
            }
        }

        /// <summary>
        /// Only the first completed navigation does anything. FirstLoad is cleared before the UI
        /// changes, so later navigations leave the visibility alone.
        /// </summary>
        private void WebView_NavigationCompleted(object sender, CoreWebView2NavigationCompletedEventArgs e)
        {
            if (!FirstLoad)
                return;
            FirstLoad = false;

            // The core already exists at this point, so the scrollbar script runs at once and then
            // again on every later DOMContentLoaded.
            HideScrollbars();
            // Swaps the loading placeholder for the web view only after the first page has loaded.
            webView.Visibility = System.Windows.Visibility.Visible;
            LoadingPlaceholder.Visibility = System.Windows.Visibility.Collapsed;
        }

        private void HideScrollbars()
        {
            // The scrollbar-hiding script is attached once the core exists, either right away or
            // through InitializationCompleted, and it is reapplied on every DOMContentLoaded after that.
            EventHandler<CoreWebView2DOMContentLoadedEventArgs> hide = (s, a) =>
            {
                // Keeps the body scrollable while a WebKit style hides the bars themselves; the
                // script result is not awaited.
                webView.ExecuteScriptAsync(
                    "document.querySelector('body').style.overflow='scroll';" +
                    "var style=document.createElement('style');" +
                    "style.type='text/css';" +
                    "style.innerHTML='::-webkit-scrollbar{display:none}';" +
                    "document.getElementsByTagName('body')[0].appendChild(style)");
            };

            // The current document's DOMContentLoaded has already fired by this time, so hide is
            // also called directly once to cover it.
            if (webView.CoreWebView2 != null)
            {
                webView.CoreWebView2.DOMContentLoaded += hide;
                hide(null, null);
                return;
            }

            // If initialization fails or leaves no core, no handler is attached and the scrollbars
            // stay visible.
            webView.CoreWebView2InitializationCompleted += (sender, args) =>
            {
                if (!args.IsSuccess || webView.CoreWebView2 == null)
                    return;

                webView.CoreWebView2.DOMContentLoaded += hide;
            };
        }

        /// <summary>
        /// Handles the WebMessageReceived event of the WebView.
        /// </summary>
        private void OnWebViewInteraction(object sender, CoreWebView2WebMessageReceivedEventArgs e)
        {
            // Handlers read the payload as the last "/--/" piece and, where one is needed, a
            // second value as piece 1. Any exception in parsing or handling is reported three
            // ways: to the web app console, to the process console, and as a failed analytics
            // event.
            try
            {
                if (IsLogout)
                    return;

                // The whole message is treated as one string. A failure to read it is handled by
                // the catch below.
                var result = e.TryGetWebMessageAsString();

                var paramMessages = new List<string>();
                int celement = -1;
                BlazorToRevitFunction function;

                // Strips one pair of surrounding quotes, so "\"SaveItems/--/{...}\"" becomes
                // SaveItems/--/{...}.
                result = RemoveFirstAndLastDoubleQuotes(result);
                // Without a separator, paramMessages stays empty, and LastOrDefault returns null
                // for the handlers below.
                if (result.Contains("/--/"))
                {
                    // For example, "PickElements/--/5/--/Walls" becomes ["PickElements", "5",
                    // "Walls"], and the command name is taken from the first piece with any quotes
                    // removed.
                    paramMessages = DissectString(result);
                    // The parse result is ignored. When parsing fails, function holds the enum's
                    // default value, and the switch acts on that value.
                    var parseResult = Enum.TryParse(paramMessages.FirstOrDefault().Replace("\"", ""),
                        out function);
                }
                else
                {
                    // A message without parameters is just the command name, and the name
                    // comparison is case-sensitive.
                    var parseResult = Enum.TryParse(result, out function);
                }
                // Used only for outgoing JSON: it embeds type names with short assembly names.
                // Incoming payloads are read with the custom converters instead.
                var settings = new JsonSerializerSettings
                {
                    TypeNameHandling = TypeNameHandling.Objects,
                    TypeNameAssemblyFormatHandling = TypeNameAssemblyFormatHandling.Simple
                };

                switch (function)
                {
                    // Reply to the app's ready signal with a fixed sequence of state messages.
                    // SetFinalizeInitiation is sent last, after all the state it depends on.
                    case BlazorToRevitFunction.MainWindowReady:
                        // CYROREXState and RevitStateViewModel are serialized without the
                        // type-name settings, unlike the analytics and item-list payloads.
                        SendMessage(new PostMessage(RevitToBlazorFunctions.SetCYROREXState.ToString(), JsonConvert.SerializeObject(CYROREXState.Instance)));
                        SendMessage(new PostMessage(RevitToBlazorFunctions.SetAnalyticsPosterProperties.ToString(), JsonConvert.SerializeObject(CYROREXState.Instance.AppAnalytics.AnalyticsPoster, settings)));
                        SendMessage(new PostMessage(RevitToBlazorFunctions.SetAnalyticsProperties.ToString(), JsonConvert.SerializeObject(CYROREXState.Instance.AppAnalytics, settings)));
                        SendMessage(new PostMessage(RevitToBlazorFunctions.SetRevitState.ToString(), JsonConvert.SerializeObject(RevitStateViewModel.Instance)));
                        SendMessage(new PostMessage(RevitToBlazorFunctions.SetCYROREXItemList.ToString(), JsonConvert.SerializeObject(CYROREXItemList, settings)));
                        // Boolean interpolation sends the text "True" or "False".
                        SendMessage(new PostMessage(RevitToBlazorFunctions.SetIsRibbonUI.ToString(), $"{CYROREXState.Instance.IsRibbonUI}"));

                        if (CYROREXState.Instance.IsRibbonUI)
                        {
                            SendMessage(new PostMessage(RevitToBlazorFunctions.SetSelectedCYROREXItemForRibbonUI.ToString(), SelectedTaskId));
                        }

                        if (CYROREXState.Instance.IsCopilotUI)
                        {
                            SendMessage(new PostMessage(RevitToBlazorFunctions.setIsCopilotUI.ToString(), CYROREXState.Instance.IsCopilotUI.ToString()));
                        }

                        SendMessage(new PostMessage(RevitToBlazorFunctions.SetFinalizeInitiation.ToString(), $"{true}"));

                        break;
                    case BlazorToRevitFunction.SaveItems:
                        // The same three converters are used for every task, bundle and item-list
                        // payload in this switch.
                        RevitConnector.SaveTasks(JsonConvert.DeserializeObject<CYROREXItemList>(paramMessages.LastOrDefault(), new CYROREXTaskSettingsJsonConverter(), new NamingUnitJsonConverter(), new BaseDimensionCategorySettingJsonConverter()));
                        break;
                    case BlazorToRevitFunction.SaveItemsChangeModel:
                        RevitConnector.SaveTasksAndChangeModel(JsonConvert.DeserializeObject<CYROREXItemList>(paramMessages.LastOrDefault(), new CYROREXTaskSettingsJsonConverter(), new NamingUnitJsonConverter(), new BaseDimensionCategorySettingJsonConverter()));
                        break;
                    case BlazorToRevitFunction.SaveOrDeleteTaskToRibbon:
                        RevitConnector.AddOrDeleteTaskToRibbon(JsonConvert.DeserializeObject<CYROREXTask>(paramMessages.LastOrDefault(), new CYROREXTaskSettingsJsonConverter(), new NamingUnitJsonConverter(), new BaseDimensionCategorySettingJsonConverter()));
                        break;
                    case BlazorToRevitFunction.SaveAnalyticsChoice:
                        // The raw last piece is passed on unchanged; when the message has no
                        // parameters, this is null.
                        CYROREXState.Instance.AcceptAnalytics(paramMessages.LastOrDefault());

                        break;
                    case BlazorToRevitFunction.SaveEULAAcceptedVersionAndAnalytics:
                        CYROREXState.Instance.AcceptAndSaveEULAVersionAndAnalytics(paramMessages.LastOrDefault());
                        break;
                    case BlazorToRevitFunction.SendActiveView:
                        var viewResult = RevitConnector.GetActiveViewOrSheet();
                        SendMessage(new PostMessage(RevitToBlazorFunctions.ReceiveActiveView.ToString(), JsonConvert.SerializeObject(viewResult, settings)));
                        break;
                    case BlazorToRevitFunction.PickViewsOrSheets:
                        // int.TryParse sets celement to 0 when parsing fails, so
                        // "PickViewsOrSheets/--/3" passes 3 but a non-numeric value passes 0.
                        int.TryParse(paramMessages.LastOrDefault(), out celement);
                        var pickResult = RevitConnector.GetPickViewsOrSheets(celement);
                        SendMessage(new PostMessage(RevitToBlazorFunctions.ReceivePickViewsOrSheets.ToString(), JsonConvert.SerializeObject(pickResult, settings)));
                        break;
                    case BlazorToRevitFunction.PickElements:
                        // Piece 1 is parsed as the number and the last piece is the element type.
                        // With only two pieces, both read the same value; with fewer, indexing
                        // throws and the catch reports the error.
                        int.TryParse(paramMessages[1], out celement);
                        var elementType = paramMessages.LastOrDefault();
                        RevitConnector.PickElements(celement, elementType);
                        break;
                    case BlazorToRevitFunction.FinishOrCancel:
                        RevitConnector.FinishOrCancelButtonRevit(paramMessages.LastOrDefault());
                        break;
                    case BlazorToRevitFunction.GetFilteredElements:
                        // The element parameter in piece 1 is only echoed back after "/--/" so the
                        // web app can match the reply to its request. The category id is inserted
                        // at index 0 of the result list.
                        var elementParameter = paramMessages.ElementAtOrDefault(1);
                        var settings2 = JsonConvert.DeserializeObject<ElementSelectionList>(paramMessages.LastOrDefault());
                        var pickResult2 = RevitConnector.GetFilteredElements(settings2);
                        pickResult2.Insert(0,settings2.CategoryId.ToString());
                        SendMessage(new PostMessage(RevitToBlazorFunctions.ReceiveFilteredElementsOnly.ToString(), JsonConvert.SerializeObject(pickResult2, settings) + "/--/" + elementParameter));
                        break;
                    case BlazorToRevitFunction.GetParametersFromCategory:
                        int.TryParse(paramMessages.LastOrDefault(), out celement);
                        var pickResult3 = RevitConnector.GetParametersFromCategory(celement);
                        // pickResult3 is concatenated as is, without JSON serialization, followed
                        // by the category text exactly as received.
                        SendMessage(new PostMessage(RevitToBlazorFunctions.ReceiveNewParametersFromCategory.ToString(), pickResult3 + "/--/" + paramMessages.LastOrDefault()));
                        break;
                    case BlazorToRevitFunction.SetActiveMode:
                        var mode = paramMessages.LastOrDefault();
                        RevitConnector.SetActiveMode(mode);
                        break;
                    case BlazorToRevitFunction.BuildScheduleFilterSetViewModels:
                        // The schedule name is the last piece and the parameter name is piece 1.
                        // The reply returns them in the order parameter/--/schedule/--/filters
                        // JSON.
                        var scheduleName = paramMessages.LastOrDefault();
                        var parameterName = paramMessages.ElementAtOrDefault(1);
                        var filtersResult = RevitConnector.GetFiltersFromSchedule(scheduleName);
                        var filterSet = new RoomScheduleSetFilter()
                        {
                            Filters = filtersResult
                        };
                        var filterResultJson = JsonConvert.SerializeObject(filterSet, settings);
                        SendMessage(new PostMessage(RevitToBlazorFunctions.ReceiveScheduleFilters.ToString(), parameterName + "/--/" + scheduleName + "/--/" + filterResultJson));
                        break;
                    case BlazorToRevitFunction.ExecuteTask:
                        // ExecuteTask and ExecuteBundle deserialize different root types but use
                        // the same converter set.
                        RevitConnector.RunTask(JsonConvert.DeserializeObject<CYROREXTask>(paramMessages.LastOrDefault(), new CYROREXTaskSettingsJsonConverter(), new NamingUnitJsonConverter(), new BaseDimensionCategorySettingJsonConverter()));
                        break;
                    case BlazorToRevitFunction.ExecuteBundle:
                        RevitConnector.RunBundle(JsonConvert.DeserializeObject<CYROREXBundle>(paramMessages.LastOrDefault(), new CYROREXTaskSettingsJsonConverter(), new NamingUnitJsonConverter(), new BaseDimensionCategorySettingJsonConverter()));
                        break;
                    case BlazorToRevitFunction.ExecuteCYROREXCopilotTask:
                        // The copilot request text is forwarded raw, without deserialization.
                        RevitConnector.RunCopilotTask(paramMessages.LastOrDefault());
                        break;
                    case BlazorToRevitFunction.CancelCYROREXCopilotRun:
                        RevitConnector.CancelCopilotRun();
                        break;
                    case BlazorToRevitFunction.ClearCopilotConversationHistory:
                        RevitConnector.ClearCopilotConversationHistory();
                        break;
                    case BlazorToRevitFunction.SetTrialAssistantUsage:
                        RevitConnector.SetTrialAssistantUsage(paramMessages.LastOrDefault());
                        break;
                    case BlazorToRevitFunction.LoginResult:
                        {
                            // The login data is forwarded untouched. Nothing happens when no
                            // callback is registered.
                            var data = paramMessages.LastOrDefault();
                            OnLoginResultReceived?.Invoke(data);
                            break;
                        }
                    case BlazorToRevitFunction.LogoutUser:
                        // Carries no payload; any parameters are ignored.
                        OnLogoutRequested?.Invoke();
                        break;
                    case BlazorToRevitFunction.GetStartedQuicklyButtonClicked:
                        {
                            var action = paramMessages.LastOrDefault();
                            // Also echoes the action to the web app's console log.
                            RevitConnector.GetStartedQuicklyButtonClicked(action);
                            SendMessage(new PostMessage(RevitToBlazorFunctions.ConsoleLog.ToString(), "QuickStart action: " + action));
                            break;
                        }
                    case BlazorToRevitFunction.IsGetStartedButtonsDismissed:
                        {
                            // Each of the dismiss and language commands passes its raw last piece
                            // to the connector.
                            RevitConnector.DismissGetStartedQuicklyButton(paramMessages.LastOrDefault());
                            break;
                        }
                    case BlazorToRevitFunction.IsTaskBundleReportDismissed:
                        {
                            RevitConnector.DismissTaskBundleReport(paramMessages.LastOrDefault());
                            break;
                        }
                    case BlazorToRevitFunction.UILanguageChanged:
                        {
                            RevitConnector.UILanguageChanged(paramMessages.LastOrDefault());
                            break;
                        }
                }
            }
            catch (Exception ex)
            {
                // Reports the failure back into the web app's console. If the WebView itself is
                // unavailable, SendMessage simply drops the message.
                SendMessage(new PostMessage(RevitToBlazorFunctions.ConsoleLog.ToString(), "EXCEPTION " + ex.Message + " " + ex.StackTrace));
                Console.WriteLine(ex);

                // The message and stack trace get a fixed prefix and are shortened by
                // TrimErrorAndGetLine before being posted as a failed analytics event.
                CYROREXState.Instance.AppAnalytics.PostRevitAnalyticsEvent(
                    nameof(EventName.analytics),
                    AnalyticsEventStatus.Failed,
                    new List<AnalyticsEventParam>()
                    {
                        new AnalyticsEventParam(nameof(EventProperty.Message), AnalyticsHelper.TrimErrorAndGetLine("32da3:" + ex.Message + ":" + ex.StackTrace))
                    }, true, false);
            }
        }

        /// <summary>
        /// Removes the first and last double quote characters from a string.
        /// </summary>
        /// <param name="input">The input string.</param>
        /// <returns>The input string with the first and last double quote characters removed, if present.</returns>
        public static string RemoveFirstAndLastDoubleQuotes(string input)
        {
            // Both ends must be quotes. "\"ab\"" becomes ab, "\"\"" becomes empty, a lone "\"" is
            // returned unchanged, and only one pair is ever removed.
            if (!string.IsNullOrEmpty(input) && input.Length >= 2 && input.StartsWith("\"") && input.EndsWith("\""))
            {
                return input.Substring(1, input.Length - 2);
            }
            return input; // Return the input string as-is if it doesn't meet the criteria
        }

        /// <summary>
        /// Empty pieces are dropped, so "A/--//--/B" yields ["A", "B"]; an empty parameter vanishes
        /// and the index of every later piece shifts down by one.
        /// </summary>
        public static List<string> DissectString(string input)
        {
            return new List<string>(
                input.Split(new[] { "/--/" }, StringSplitOptions.RemoveEmptyEntries)
            );
        }

        /// <summary>
        /// Sends a message to the WebView.
        /// </summary>
        /// <param name="message">The message to send.</param>
        public static async void SendMessage(PostMessage message)
        {
            // Static and fire-and-forget, so callers neither wait for delivery nor learn whether
            // it failed.
            try
            {
                // Nothing can be delivered while the WebView2 instance or its
                // core is missing.
                if (WebView2Instance == null || WebView2Instance.CoreWebView2 == null)
                {
                    return;
                }

                // The script text comes from PostMessage.GetScript; the value the script returns
                // is discarded.
                var script = message.GetScript();
                await WebView2Instance.CoreWebView2.ExecuteScriptAsync(script);
            }
            catch (Exception)
            {
                // The message is dropped when the WebView2 instance cannot
                // receive it.
            }
        }

        private void WebView_OnUnloaded(
            object sender,
            RoutedEventArgs e)
        {
        }

        private void Layout_OnLoaded(
            object sender,
            RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Only two kinds of address are intercepted. For any other address, Handled stays false
        /// and WebView2 applies its default new-window behavior.
        /// </summary>
        private void OnNewWindowRequested(object sender, CoreWebView2NewWindowRequestedEventArgs e)
        {
            try
            {
                string uri = e.Uri;

                // Portal links are handed off to the system browser.
                if (uri != null && uri.StartsWith("https://portal.example", StringComparison.OrdinalIgnoreCase))
                {
                    // Handled is set before launching the browser so WebView2 opens no window of
                    // its own; shell execution opens the address in the default browser.
                    e.Handled = true;
                    Process.Start(new ProcessStartInfo(uri) { UseShellExecute = true });
                    return;
                }

                // SSO login redirect — open in its own popup WebView2 so the
                // user can sign in inside the application.
                if (uri == null ||
                    !uri.StartsWith(LegacySsoRedirectUrl, StringComparison.OrdinalIgnoreCase))
                    return;

                // Claims the request so that only the in-app popup below shows the sign-in page.
                e.Handled = true;

                // A topmost, centered window keeps the sign-in page in front of Revit.
                var popupWindow = new Window
                {
                    Title = "EvraVio Login",
                    Width  = 500,
                    Height = 700,
                    WindowStartupLocation = WindowStartupLocation.CenterScreen,
                    Topmost = true
                };

                var popupWebView = new Microsoft.Web.WebView2.Wpf.WebView2();
                popupWindow.Content = popupWebView;

                // Shared by the Closed handler and the callback passed to InitPopupWebViewAsync.
                // Once the code is intercepted, the flag keeps the Closed handler from also
                // sending an empty code.
                bool authCodeHandled = false;

                popupWindow.Closed += (s, args) =>
                {
                    // Closed before a code arrived — forward an empty code.
                    if (!authCodeHandled)
                    {
                        ForwardCodeToBlazor(string.Empty);
                    }
                };

                // The window is shown before its WebView2 is ready, because InitPopupWebViewAsync
                // finishes asynchronously.
                popupWindow.Show();

                // Intercept the redirect carrying the code, forward the code to
                // the web app and close the popup.
                InitPopupWebViewAsync(popupWebView, popupWindow, uri, () => { authCodeHandled = true; });
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Uses a popup_cache folder separate from the main page's cache; InitLogoutPopupAsync uses
        /// the same folder, so both popups share one browser session.
        /// </summary>
        private async void InitPopupWebViewAsync(
            Microsoft.Web.WebView2.Wpf.WebView2 popupWebView,
            Window popupWindow,
            string initialUri,
            System.Action onCodeHandled)
        {
            try
            {
                string revitVersion = string.IsNullOrEmpty(RevitStateViewModel.Instance.RevitVersion)
                    ? "Revit"
                    : RevitStateViewModel.Instance.RevitVersion;
                var roamingAppDataPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
                var userDataFolder = Path.Combine(roamingAppDataPath, @"CYROREX\UI\CYROREXPage", revitVersion, "popup_cache");
                Directory.CreateDirectory(userDataFolder);

                var env = await CoreWebView2Environment.CreateAsync(null, userDataFolder, null);
                await popupWebView.EnsureCoreWebView2Async(env);

                // Watches every navigation in the popup and stops the one that reaches the
                // redirect address with a code.
                popupWebView.CoreWebView2.NavigationStarting += (s, args) =>
                {
                    try
                    {
                        string navUri = args.Uri;
                        // "code=" is matched as a substring anywhere in the address, not only as a
                        // query key.
                        if (navUri != null &&
                            navUri.StartsWith(LegacySsoRedirectUrl, StringComparison.OrdinalIgnoreCase) &&
                            navUri.Contains("code="))
                        {
                            // The navigation is cancelled, so the redirect page itself never
                            // loads.
                            args.Cancel = true;
                            string code = ExtractCodeFromUrl(navUri);

                            // Mark the code as handled so closing the popup
                            // does not forward an empty code.
                            onCodeHandled?.Invoke();

                            // The close is queued on the dispatcher instead of running inside the
                            // navigation event.
                            popupWindow.Dispatcher.InvokeAsync(() =>
                            {
                                try { popupWindow.Close(); } catch { }
                            });

                            // If no code can be extracted, nothing is forwarded at all, because
                            // the handled flag is already set and the Closed handler stays silent.
                            if (!string.IsNullOrEmpty(code))
                                ForwardCodeToBlazor(code);
                        }
                    }
                    catch (Exception)
                    {
                    }
                };

                // Navigation starts only after the handler is attached, so even an immediate
                // redirect is caught.
                popupWebView.CoreWebView2.Navigate(initialUri);
            }
            catch (Exception)
            {
                // Popup failed to initialise → close it rather than leave an
                // empty window open.
                try { popupWindow.Close(); } catch { }
            }
        }

        /// <summary>
        /// JSON-serializing the code yields a quoted, escaped script literal, so abc becomes
        /// handleCodeFromCsharp("abc"), and null becomes an empty string. Execution is queued on
        /// the main web view's dispatcher, so this can be called from the popup's event handlers.
        /// </summary>
        private static void ForwardCodeToBlazor(string code)
        {
            try
            {
                // Without a main web view, there is no page to receive the code, and it is
                // discarded.
                if (WebView2Instance == null) return;

                var dispatcher = WebView2Instance.Dispatcher;
                string script = $"evravioLicensing.handleCodeFromCsharp({JsonConvert.SerializeObject(code ?? string.Empty)})";

                dispatcher.InvokeAsync(async () =>
                {
                    try
                    {
                        // Checked again when the queued work runs, because the instance or its
                        // core may be gone by then.
                        if (WebView2Instance?.CoreWebView2 == null) return;
                        await WebView2Instance.CoreWebView2.ExecuteScriptAsync(script);
                    }
                    catch (Exception)
                    {
                    }
                });
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Hidden 1x1 off-screen window that navigates to a logout URL.
        /// The window is closed after a 2-second delay.
        /// </summary>
        private async void InitLogoutPopupAsync(string logoutUri)
        {
            // Declared outside the try so the catch can close a window that was already shown.
            Window logoutWindow = null;
            try
            {
                logoutWindow = new Window
                {
                    Title = "EvraVio Logout",
                    Width = 1,
                    Height = 1,
                    WindowStyle = WindowStyle.None,
                    ShowInTaskbar = false,
                    ShowActivated = false,
                    WindowStartupLocation = WindowStartupLocation.Manual,
                    Left = -10000,
                    Top = -10000
                };

                var logoutWebView = new Microsoft.Web.WebView2.Wpf.WebView2();
                logoutWindow.Content = logoutWebView;
                // The window must be shown before the WebView2 inside it can initialize; its
                // off-screen position keeps it out of sight.
                logoutWindow.Show();

                string revitVersion = string.IsNullOrEmpty(RevitStateViewModel.Instance.RevitVersion)
                    ? "Revit"
                    : RevitStateViewModel.Instance.RevitVersion;
                var roamingAppDataPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
                var userDataFolder = Path.Combine(roamingAppDataPath, @"CYROREX\UI\CYROREXPage", revitVersion, "popup_cache");
                Directory.CreateDirectory(userDataFolder);
                // Shares the login popup's popup_cache folder, so the logout page sees the same
                // session cookies.
                var env = await CoreWebView2Environment.CreateAsync(null, userDataFolder, null);
                await logoutWebView.EnsureCoreWebView2Async(env);

                logoutWebView.CoreWebView2.Navigate(logoutUri);

                // Waits a fixed 2000 ms whether or not the logout page has finished loading.
                await System.Threading.Tasks.Task.Delay(2000);

                logoutWindow.Dispatcher.Invoke(() =>
                {
                    try { logoutWindow.Close(); } catch { }
                });
            }
            catch (Exception)
            {
                // On any failure, closes the window if one was created.
                try { logoutWindow?.Close(); } catch { }
            }
        }

        /// <summary>
        /// For example, "...?state=x&amp;code=a%2Fb" yields a/b. Each pair is split only at its
        /// first '=', so values containing '=' stay whole, and the first "code" key wins.
        /// </summary>
        private static string ExtractCodeFromUrl(string url)
        {
            try
            {
                var query = new Uri(url).Query;
                foreach (var part in query.TrimStart('?').Split('&'))
                {
                    // A part without '=' gives a one-element array and is skipped.
                    var kv = part.Split(new[] { '=' }, 2);
                    if (kv.Length == 2 && kv[0] == "code")
                        return Uri.UnescapeDataString(kv[1]);
                }
            }
            catch (Exception)
            {
            }
            // Returned when there is no code key or when the address cannot be parsed as a Uri.
            return null;
        }
    }
}
