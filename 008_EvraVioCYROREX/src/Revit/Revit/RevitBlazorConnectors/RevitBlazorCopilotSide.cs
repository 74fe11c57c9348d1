using EvraVio.CYROREX.Model;
using EvraVio.CYROREX.Model.Enums.Licensing;
using EvraVio.CYROREX.Model.Utilities;
using EvraVio.CYROREX.Revit.CYROREXCopilot;
using EvraVio.CYROREX.UI.ViewModel;
using EvraVio.CYROREX.Revit.UI.ViewModel.Copilot;
using EvraVio.CYROREX.UI.ViewModel.Copilot;
using EvraVio.CYROREX.UI.Web2.Models;
using EvraVio.CYROREX.UI.Web2.Pages;
using Microsoft.Win32;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace EvraVio.CYROREX.Revit.Revit.RevitBlazorConnectors
{
    /// <summary>
    /// The assistant's side of the panel connector. A run sends the request with the conversation
    /// history to the assistant's service, takes its intake answer (route, element names, or the
    /// block message) and hands the route's answer to CopilotCoordinator, which ends the run.
    /// Messages for the chat go to the page and into the host's chat record.
    /// </summary>
    public class RevitBlazorCopilotSide
    {
        private const string IntakePath = "/api/v1/copilot/intake";
        private const string ExecuteDecisionsPath = "/api/v1/copilot/execute-decisions";

        /// <summary>
        /// The trial limit CYROREXState.SetCYROREXAssistantUsage counts against.
        /// </summary>
        private const int TrialAssistantLimit = 30;

        /// <summary>
        /// Older turns are dropped past this count, so a long chat does not grow every request.
        /// </summary>
        private const int MaxHistoryMessages = 20;

        private static readonly HttpClient _httpClient = new HttpClient { Timeout = TimeSpan.FromMinutes(2) };
        private static readonly object _lock = new object();
        private static readonly List<ConversationMessage> _conversationHistory = new List<ConversationMessage>();
        private static CancellationTokenSource _runCancellation;

        private static AssistantMessageViewModelCollection ChatRecord =>
            CopilotAIControlViewModel.Instance.AssistantMessageCollectionViewModel;

        /// <summary>
        /// Runs one request. A new request cancels one still waiting for the service. A request is
        /// refused while the company policy disables the assistant or the trial usage is used up.
        /// </summary>
        public async Task RunCopilotTask(string request)
        {
            if (string.IsNullOrWhiteSpace(request))
            {
                EndCopilotRun();
                return;
            }

            if (CYROREXState.Instance.IsCopilotDisabled)
            {
                AddCopilotAssistantMessage("EvraVio AI is turned off by your company's policy.");
                EndCopilotRun();
                return;
            }

            if (CYROREXState.SetCYROREXAssistantUsage() >= TrialAssistantLimit)
            {
                AddCopilotAssistantMessage(CYROREXState.Instance.LicenseStatus == LicenseCYROREXStatus.Trialing
                    ? $"You have used all {TrialAssistantLimit} EvraVio AI requests of the trial. Subscribe to keep using EvraVio AI."
                    : "EvraVio AI needs an active subscription.");
                EndCopilotRun();
                return;
            }

            var cancellation = new CancellationTokenSource();
            List<ConversationMessage> history;
            lock (_lock)
            {
                _runCancellation?.Cancel();
                _runCancellation = cancellation;
                history = _conversationHistory.ToList();
                ChatRecord.CopilotAIInProgress = true;
                ChatRecord.AddUserMessage(request);
            }
            AddToConversationHistory("user", request);

            bool handedOver = false;
            try
            {
                string intakeJson = await PostToServiceAsync(IntakePath, new { Query = request, ConversationHistory = history }, cancellation.Token);
                var intake = JsonConvert.DeserializeObject<CopilotIntakeResponse>(intakeJson);
                if (intake == null)
                {
                    AddCopilotAssistantMessage("Please try your request again.");
                    return;
                }

                if (!intake.Allowed)
                {
                    var blockedMessage = string.IsNullOrWhiteSpace(intake.UserMessageIfBlocked)
                        ? "I can't help with that request."
                        : intake.UserMessageIfBlocked;
                    AddCopilotAssistantMessage(blockedMessage);
                    AddToConversationHistory("assistant", blockedMessage);
                    return;
                }

                if (!string.IsNullOrWhiteSpace(intake.AssistantUIResponse))
                {
                    SendToPage(RevitToBlazorFunctions.UpdateProgressBarCopilot, intake.AssistantUIResponse);
                }

                string routeAnswer = await PostToServiceAsync(ExecuteDecisionsPath,
                    new { Route = intake.Route, Query = intake.SanitizedQuery ?? request, ConversationHistory = history },
                    cancellation.Token);
                cancellation.Token.ThrowIfCancellationRequested();

                handedOver = true;
                await CopilotCoordinator.ProcessExecuteDecisionResponse(intake.Route, routeAnswer, intake.ElementsIfTaskGenerationRun);
            }
            catch (OperationCanceledException) when (cancellation.IsCancellationRequested)
            {
                // Cancelled: CancelCopilotRun or a newer run has already taken over the chat.
            }
            catch (OperationCanceledException)
            {
                AddCopilotAssistantMessage("EvraVio AI took too long to answer. Please try again.");
            }
            catch (HttpRequestException ex)
            {
                DebugLogger.Log("Copilot service request failed: " + ex.Message);
                AddCopilotAssistantMessage("I couldn't reach EvraVio AI. Please check your connection and try again.");
            }
            catch (JsonException)
            {
                AddCopilotAssistantMessage("I received an unexpected response format. Please try your request again.");
            }
            catch (Exception)
            {
                AddCopilotAssistantMessage("I encountered an error while processing your request. Please try again.");
            }
            finally
            {
                bool current;
                lock (_lock)
                {
                    current = ReferenceEquals(_runCancellation, cancellation);
                    if (current) _runCancellation = null;
                }
                if (current && !handedOver) EndCopilotRun();
                cancellation.Dispose();
            }
        }

        /// <summary>
        /// Stops a run that is waiting for the service; a task already handed to Revit's queue
        /// still runs.
        /// </summary>
        public void CancelCopilotRun()
        {
            CancellationTokenSource cancellation;
            lock (_lock)
            {
                cancellation = _runCancellation;
                _runCancellation = null;
            }
            if (cancellation == null) return;
            cancellation.Cancel();
            EndCopilotRun();
        }

        public void ClearCopilotConversationHistory()
        {
            lock (_lock)
            {
                _conversationHistory.Clear();
                ChatRecord.AssistantMessageViewModels.Clear();
            }
        }

        /// <summary>
        /// Stores the usage count the panel reports, in memory and in the file
        /// CYROREXState.SetCYROREXAssistantUsage reads. A lower count never replaces a higher one,
        /// so the trial limit can't be reset from the panel.
        /// </summary>
        public void SetTrialAssistantUsage(string usage)
        {
            if (!int.TryParse(usage?.Trim(), out int reported) || reported < 0)
            {
                DebugLogger.Log("SetTrialAssistantUsage Failed: " + usage);
                return;
            }

            int used = Math.Max(reported, CYROREXState.Instance.TrialCYROREXAssistantUse);
            try
            {
                if (File.Exists(CYROREXState.CYROREXAssistantFilePath)
                    && int.TryParse(File.ReadAllLines(CYROREXState.CYROREXAssistantFilePath).FirstOrDefault(), out int stored))
                {
                    used = Math.Max(used, stored);
                }
                CYROREXState.EnsureDirectoriesExist();
                File.WriteAllText(CYROREXState.CYROREXAssistantFilePath, used.ToString());
            }
            catch (Exception ex)
            {
                DebugLogger.Log("SetTrialAssistantUsage error: " + ex.Message);
            }
            CYROREXState.Instance.TrialCYROREXAssistantUse = used;
        }

        public static void AddCopilotAssistantMessage(string message)
        {
            lock (_lock)
            {
                ChatRecord.AddAssistantMessage(message);
            }
            SendToPage(RevitToBlazorFunctions.AddAssistantMessage, message);
        }

        public static void AddToConversationHistory(string role, string content)
        {
            lock (_lock)
            {
                _conversationHistory.Add(new ConversationMessage { Role = role, Content = content });
                if (_conversationHistory.Count > MaxHistoryMessages)
                    _conversationHistory.RemoveRange(0, _conversationHistory.Count - MaxHistoryMessages);
            }
        }

        /// <summary>
        /// Clears the panel's progress message and thinking state.
        /// </summary>
        public static void EndCopilotRun()
        {
            lock (_lock)
            {
                ChatRecord.CopilotAIInProgress = false;
            }
            SendToPage(RevitToBlazorFunctions.EndCopilotRun, "");
        }

        private static async Task<string> PostToServiceAsync(string path, object body, CancellationToken cancellationToken)
        {
            var content = new StringContent(JsonConvert.SerializeObject(body), Encoding.UTF8, "application/json");
            using (var response = await _httpClient.PostAsync(GetCopilotServiceAddress() + path, content, cancellationToken))
            {
                response.EnsureSuccessStatusCode();
                return await response.Content.ReadAsStringAsync();
            }
        }

        /// <summary>
        /// The assistant service's base address: the COPILOTSERVICE value under
        /// HKLM\Software\EvraVio\CYROREX where it is set, else the vendor's own address.
        /// </summary>
        private static string GetCopilotServiceAddress()
        {
            try
            {
                using (RegistryKey key = Registry.LocalMachine.OpenSubKey(@"Software\EvraVio\CYROREX"))
                {
                    string address = key?.GetValue("COPILOTSERVICE")?.ToString().Trim();
                    if (!string.IsNullOrEmpty(address)) return address.TrimEnd('/');
                }
            }
            catch (Exception) { }
            return "https://cyrorex-vendor.example";
        }

        /// <summary>
        /// Where the page's UI framework can't be loaded the message is dropped, as the page drops
        /// messages it can't deliver; the chat record still holds the chat.
        /// </summary>
        private static void SendToPage(RevitToBlazorFunctions function, string data)
        {
            try
            {
                PostToPage(new PostMessage(function.ToString(), data));
            }
            catch (Exception ex)
            {
                DebugLogger.Log("Copilot message not sent: " + ex.Message);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void PostToPage(PostMessage message)
        {
            CYROREXPage.SendMessage(message);
        }
    }
}
