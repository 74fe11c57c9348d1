/*
 * Turns a route name and a raw JSON reply from execute-decisions into Copilot chat output or a
 * Revit task. ProcessExecuteDecisionResponse checks its inputs and normalizes the route. It then
 * deserializes the JSON into a knowledge or task-generator response and hands it to one of three
 * route handlers. Knowledge answers go to the chat and the conversation history, generated tasks
 * are serialized and sent to the Copilot page, and run requests go through ExecuteGeneratedTask.
 * ExecuteGeneratedTask applies settings changes, builds the item list, applies pre-selected
 * elements and queues the first task on the main thread. The entry point always calls
 * EndCopilotRun on exit, whatever the outcome.
 */
using Autodesk.Revit.DB;
using EvraVio.CYROREX.Core.CommandQueue;
using EvraVio.CYROREX.Core.Handlers;
using EvraVio.CYROREX.Model;
using EvraVio.CYROREX.Model.Enums;
using EvraVio.CYROREX.Model.Task;
using EvraVio.CYROREX.Revit.Revit;
using EvraVio.CYROREX.Revit.Revit.RevitBlazorConnectors;
using EvraVio.CYROREX.UI.ViewModel;
using EvraVio.CYROREX.UI.Web2.Models;
using EvraVio.CYROREX.UI.Web2.Pages;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace EvraVio.CYROREX.Revit.CYROREXCopilot
{
    /// <summary>
    /// Handles processing of LLM responses after executing tasks from execute-decisions
    /// Supports multiple response types: knowledge responses, task generation responses, etc.
    /// </summary>
    public class CopilotCoordinator
    {
        #region Response Routes
        /// <summary>
        /// Route values are compared against the lowercased incoming route, so these constants must
        /// stay lowercase or no case will ever match.
        /// </summary>
        public const string KNOWLEDGE_ROUTE = "knowledge";
        /// <summary>
        /// The hybrid route shares the knowledge handler, so both expect the same
        /// KnowledgeAssistantResponse JSON shape.
        /// </summary>
        public const string HYBRID_ROUTE = "hybrid";
        /// <summary>
        /// Outside the Copilot UI this route only displays the task. Inside the Copilot UI it is
        /// rewritten to the run route before dispatch.
        /// </summary>
        public const string TASK_GENERATION_ROUTE = "task_generation";
        public const string TASK_GENERATION_RUN_ROUTE = "task_generation_run";
        #endregion
        #region Privacy Response Methods
        /// <summary>
        /// One shared static instance serves every call to GetRandomPrivacyElementMessage instead
        /// of constructing a new Random each time.
        /// </summary>
        private static readonly Random _random = new Random();
        /// <summary>
        /// Shown when pre-selected elements cannot be applied to a generated task. Any entry may be
        /// picked, so each must work as a complete reply on its own.
        /// </summary>
        private static readonly string[] PrivacyElementMessages = new[]
        {
            "I couldn't find elements matching your description. EvraVio AI matches elements locally on your machine, and your model data never leaves your computer. Please include the specific element names in your message, and I'll run the task on those elements.",
            "No matching elements were found. For your privacy, element matching happens entirely on your local machine without sending data externally. Include the element names you want to use in your next message, and I can help execute the task.",
            "I wasn't able to identify matching elements. The EvraVio AI matches elements locally—your Revit data stays on your machine and is never transmitted. Please send me another message that includes the specific element names you'd like to work with.",
            "Your request couldn't be matched to elements in the model. As part of our privacy commitment, the EvraVio AI doesn't scan or store information about your project elements. Please include the specific element names in your message, and I'll help configure and run the task on those elements.",
            "I couldn't locate elements that match your description. The EvraVio AI is designed with privacy in mind and doesn't have visibility into your Revit model's contents. To run this task, include the specific element names in your next message to me.",
            "No elements were found matching your request. To ensure your project data remains private, the AI Assistant doesn't access your model's element information. Please send another message that specifies which element names you'd like to use, and I'll assist you in running the task on those elements.",
            "I was unable to find matching elements. For privacy, EvraVio AI does not access your model data directly. Include the element names in your message, and I can help execute the task.",
            "Your element criteria didn't match any items. The AI doesn't have knowledge of your project contents for privacy reasons. Add the specific element names to your next message, and I'll run the task.",
            "I couldn't identify elements matching your description. EvraVio AI is built with privacy at its core and doesn't access your model's element data. To proceed, please include the specific element names in your message to me, and I'll assist you in executing the task.",
            "No matching elements were identified in your model. To maintain your data privacy, the AI Assistant doesn't have access to your Revit project's specific elements. Please send me a message that includes the element names you'd like to work with, and I can help you configure and run the task."
        };

        private static string GetRandomPrivacyElementMessage()
        {
            // Next(Length) returns a value from 0 to Length minus one, so with ten entries the
            // index is 0 through 9 and always in range.
            int index = _random.Next(PrivacyElementMessages.Length);
            return PrivacyElementMessages[index];
        }
        #endregion
        #region Main Entry Point
        /// <summary>
        /// Processes any LLM response based on the specified route and response content
        /// </summary>
        /// <param name="route">The route type (knowledge, task_generation, task_generation_run)</param>
        /// <param name="responseContent">The raw JSON response from execute-decisions</param>
        /// <param name="preSelectedElements">Optional list of element names to use for task execution</param>
        public static async Task ProcessExecuteDecisionResponse(string route, string responseContent, List<string> preSelectedElements = null)
        {
            // The try spans validation, deserialization and dispatch, so every failure becomes a
            // chat message and the finally block still ends the run.
            try
            {
                // An empty or whitespace route gets a generic retry message, and the early return
                // still passes through finally.
                if (string.IsNullOrWhiteSpace(route))
                {
                    RevitBlazorCopilotSide.AddCopilotAssistantMessage("Please try your request again.");
                    return;
                }

                // An empty reply body is rejected before deserialization, which would otherwise
                // return null or throw.
                if (string.IsNullOrWhiteSpace(responseContent))
                {
                    RevitBlazorCopilotSide.AddCopilotAssistantMessage("Please try your request again.");
                    return;
                }

                // Route to appropriate handler based on response type

                var routeNormalized = route.ToLowerInvariant();
                // Example: route "Task_Generation" lowercases to "task_generation", and in the
                // Copilot UI becomes "task_generation_run". As a result,
                // HandleTaskGenerationResponse is reached only outside the Copilot UI.
                if (CYROREXState.Instance.IsCopilotUI && routeNormalized == TASK_GENERATION_ROUTE)
                {
                    // In Copilot UI, tasks must always be executed
                    routeNormalized = TASK_GENERATION_RUN_ROUTE;
                }

                // Any route value not listed below falls to default and produces an
                // unexpected-type message.
                switch (routeNormalized)
                {
                    case KNOWLEDGE_ROUTE:
                    case HYBRID_ROUTE:
                        // A malformed body throws JsonException, which the catch below reports. A
                        // body of the JSON literal null yields null, which the handler checks.
                        var knowledgeResponse = JsonConvert.DeserializeObject<KnowledgeAssistantResponse>(responseContent);
                        await HandleKnowledgeResponse(knowledgeResponse);
                        break;

                    case TASK_GENERATION_ROUTE:
                        var taskResponse = JsonConvert.DeserializeObject<TaskGeneratorResponse>(responseContent);
                        await HandleTaskGenerationResponse(taskResponse);
                        break;

                    // preSelectedElements is forwarded only on this route. The display-only route
                    // never applies element names.
                    case TASK_GENERATION_RUN_ROUTE:
                        var taskRunResponse = JsonConvert.DeserializeObject<TaskGeneratorResponse>(responseContent);
                        await HandleTaskGenerationRunResponse(taskRunResponse, preSelectedElements);
                        break;

                    default:
                        RevitBlazorCopilotSide.AddCopilotAssistantMessage("I received an unexpected response type. Please try your request again.");
                        break;
                }
            }
            catch (JsonException)
            {
                // This catch must come before the general Exception catch. C# rejects a catch
                // clause that follows one for a base type, and reversed, the format message would
                // never appear.
                RevitBlazorCopilotSide.AddCopilotAssistantMessage("I received an unexpected response format. Please try your request again.");
            }
            catch (Exception)
            {
                // Any other failure from deserialization or the handlers lands here. These
                // messages are not added to the conversation history.
                RevitBlazorCopilotSide.AddCopilotAssistantMessage("I encountered an error while processing the response. Please try again.");
            }
            finally
            {
                // Always clear progress message and thinking state when response processing is complete (including errors)
                RevitBlazorCopilotSide.EndCopilotRun();
            }
        }
        #endregion

        #region Route-Specific Handlers

        /// <summary>
        /// Handles knowledge-based responses (knowledge and hybrid routes)
        /// </summary>
        private static Task HandleKnowledgeResponse(KnowledgeAssistantResponse knowledgeResponse)
        {
            // The handler is synchronous and returns Task.CompletedTask on every path, so it fits
            // the awaited switch without an async state machine.
            try
            {
                // Each assistant message here is added to both the chat and the conversation
                // history under the role "assistant", so later turns include it.
                if (knowledgeResponse == null)
                {
                    var errorMsg = "I couldn't process your question. Please try rephrasing your question.";
                    RevitBlazorCopilotSide.AddCopilotAssistantMessage(errorMsg);
                    RevitBlazorCopilotSide.AddToConversationHistory("assistant", errorMsg);
                    return Task.CompletedTask;
                }

                // A response object with a null, empty or whitespace Answer gets a fallback
                // message instead of an empty chat bubble.
                if (string.IsNullOrWhiteSpace(knowledgeResponse.Answer))
                {
                    var fallbackMsg = "I couldn't find specific information about your question. Please try rephrasing or ask about a specific CYROREX capability.";
                    RevitBlazorCopilotSide.AddCopilotAssistantMessage(fallbackMsg);
                    RevitBlazorCopilotSide.AddToConversationHistory("assistant", fallbackMsg);
                    return Task.CompletedTask;
                }

                // The answer text is shown and recorded unchanged.
                RevitBlazorCopilotSide.AddCopilotAssistantMessage(knowledgeResponse.Answer);
                RevitBlazorCopilotSide.AddToConversationHistory("assistant", knowledgeResponse.Answer);
            }
            catch (ArgumentException)
            {
                // ArgumentException gets a format-specific message, and any other exception gets
                // the generic one below. Both are still recorded in the history.
                var errorMsg = "There was an issue with the response format. Please try again.";
                RevitBlazorCopilotSide.AddCopilotAssistantMessage(errorMsg);
                RevitBlazorCopilotSide.AddToConversationHistory("assistant", errorMsg);
            }
            catch (Exception)
            {
                var errorMsg = "I encountered an error while processing the knowledge response.";
                RevitBlazorCopilotSide.AddCopilotAssistantMessage(errorMsg);
                RevitBlazorCopilotSide.AddToConversationHistory("assistant", errorMsg);
            }
            // Reached after a successful answer or after either catch. The early returns above
            // exit before it.
            return Task.CompletedTask;
        }

        /// <summary>
        /// Handles task generation responses (show task in UI, user must click to run)
        /// </summary>
        private static async Task HandleTaskGenerationResponse(TaskGeneratorResponse taskResponse)
        {
            // Unlike the knowledge handler, this one writes its messages only to the chat, not to
            // the conversation history.
            try
            {
                // A null response or an empty TaskJson means there is nothing to parse, so the
                // user is asked to rephrase.
                if (taskResponse == null || string.IsNullOrEmpty(taskResponse.TaskJson))
                {
                    RevitBlazorCopilotSide.AddCopilotAssistantMessage("I couldn't generate a task for your request. Please try rephrasing with more specific details.");
                    return;
                }

                // Apply settings modifications if any are specified
                var modifiedTaskJson = CopilotTaskProcessor.ApplySettingsModifications(taskResponse.SettingsToModify, taskResponse.TaskJson);

                // Generate C# CYROREXTask object from JSON AFTER applying modifications
                CYROREXItemList generatedCYROREXItemList;
                try
                {
                    // Parsing has its own try so an invalid task format gets a specific message
                    // instead of the outer generic one.
                    generatedCYROREXItemList = CopilotTaskProcessor.GetGeneratedCYROREXItemList(modifiedTaskJson);
                }
                catch (Exception)
                {
                    RevitBlazorCopilotSide.AddCopilotAssistantMessage("I encountered an error while preparing the task. The generated task format was invalid.");
                    return;
                }

                // Serialize for C# object display
                string generatedTaskJson;

                try
                {
                    // TypeNameHandling.Objects writes a $type entry for each object so the
                    // receiver can restore concrete task types. Simple assembly format leaves out
                    // version and key details from those names.
                    var settings = new JsonSerializerSettings
                    {
                        TypeNameHandling = TypeNameHandling.Objects,
                        TypeNameAssemblyFormatHandling = TypeNameAssemblyFormatHandling.Simple
                    };
                    generatedTaskJson = JsonConvert.SerializeObject(generatedCYROREXItemList, settings);
                }
                catch (Exception)
                {
                    RevitBlazorCopilotSide.AddCopilotAssistantMessage("I encountered an error while preparing the task for display. Please try again.");
                    return;
                }

                // Send generated task to the Copilot page
                CYROREXPage.SendMessage(new PostMessage(RevitToBlazorFunctions.AddTasksOrBundles.ToString(), data:generatedTaskJson));
            }
            catch (Exception)
            {
                // Catches failures outside the inner tries, such as errors thrown while applying
                // settings modifications or sending to the page.
                RevitBlazorCopilotSide.AddCopilotAssistantMessage("I encountered an error while processing the task generation response.");
            }
        }

        /// <summary>
        /// Handles task generation with immediate execution (generate task and run immediately)
        /// </summary>
        private static async Task HandleTaskGenerationRunResponse(TaskGeneratorResponse taskResponse, List<string> preSelectedElements)
        {
            try
            {
                // A null response and an empty TaskJson get different wording so the user can tell
                // a failed request from an unusable task.
                if (taskResponse == null)
                {
                    RevitBlazorCopilotSide.AddCopilotAssistantMessage("I couldn't process the task execution request. Please try again.");
                    return;
                }

                if (string.IsNullOrEmpty(taskResponse.TaskJson))
                {
                    RevitBlazorCopilotSide.AddCopilotAssistantMessage("I couldn't generate a valid task for execution. Please try rephrasing with more specific details.");
                    return;
                }

                // ExecuteGeneratedTask is public and repeats these checks for callers that reach
                // it directly rather than through this handler.
                await ExecuteGeneratedTask(taskResponse, preSelectedElements);
            }
            catch (Exception)
            {
                // Exceptions that escape ExecuteGeneratedTask's own catches end up here. Its
                // catches already cover most failures before queuing.
                RevitBlazorCopilotSide.AddCopilotAssistantMessage("I encountered an error while generating and running the task.");
            }
        }
        #endregion

        #region Task Execution Helper

        /// <summary>
        /// Executes a generated task with optional settings modifications and element pre-selection
        /// </summary>
        /// <param name="taskResponse">The task response containing the task JSON and settings modifications</param>
        /// <param name="preSelectedElements">Optional list of element names to use for execution</param>
        public static async Task ExecuteGeneratedTask(TaskGeneratorResponse taskResponse, List<string> preSelectedElements = null)
        {
            // Any error raised before queuing is turned into a chat message here. Errors raised
            // while the queued action runs are handled inside the lambda.
            try
            {
                // Settings modifications are applied to the raw JSON before parsing, so the parsed
                // task already carries the changed values.
                if (taskResponse == null)
                {
                    RevitBlazorCopilotSide.AddCopilotAssistantMessage("I couldn't process the task execution request. Please try again.");
                    return;
                }

                if (string.IsNullOrEmpty(taskResponse.TaskJson))
                {
                    RevitBlazorCopilotSide.AddCopilotAssistantMessage("I couldn't generate a valid task for execution. Please try rephrasing with more specific details.");
                    return;
                }

                // Apply settings modifications if any are specified
                var modifiedTaskJson = CopilotTaskProcessor.ApplySettingsModifications(taskResponse.SettingsToModify, taskResponse.TaskJson);

                // Generate C# CYROREXTask object from JSON AFTER applying modifications
                CYROREXItemList generatedCYROREXItemList = CopilotTaskProcessor.GetGeneratedCYROREXItemList(modifiedTaskJson);

                // The checks rely on short-circuit order: Tasks is read only when the list is
                // non-null, and Any() is called only when Tasks is non-null. A list with zero
                // tasks is rejected as invalid.
                if (generatedCYROREXItemList == null || generatedCYROREXItemList.Tasks == null || !generatedCYROREXItemList.Tasks.Any())
                {
                    RevitBlazorCopilotSide.AddCopilotAssistantMessage("I encountered an error while preparing the task for execution. The generated task format was invalid.");
                    return;
                }

                // Always single task from AI response
                CYROREXTask cyrorexTask = generatedCYROREXItemList.Tasks.FirstOrDefault();

                // Apply pre-selected elements if provided
                if (!CopilotElementMatcher.ApplyPreSelectedElementsToTask(cyrorexTask, preSelectedElements))
                {
                    // Element application failed - don't execute anything
                    RevitBlazorCopilotSide.AddCopilotAssistantMessage(GetRandomPrivacyElementMessage());
                    // When ApplyPreSelectedElementsToTask returns false, nothing is queued and one
                    // of the privacy messages is shown instead.
                    return; // Return early - EvraVio AI requires element pre-selection for copilot tasks
                }

                // Execute the task on the UI thread
                RevitExecutionQueue.Enqueue(() =>
                {
                    // If the queue runs the action after this method returns, the outer try no
                    // longer surrounds it. This inner catch is then the only place execution
                    // errors are reported.
                    try
                    {
                        // The sanitized query and the Explore page are passed along with the task,
                        // and the action is routed to ThreadRouter.Main.
                        TaskBundleExecuteHelper.ExecuteCopilotTask(cyrorexTask, taskResponse.SanitizedQuery, CYROREXCopilotPage.Explore);
                    }
                    catch (Exception)
                    {
                        RevitBlazorCopilotSide.AddCopilotAssistantMessage("I encountered an error while executing the task. Please check your Revit model and try again.");
                    }
                }, ThreadRouter.Main);
            }
            catch (JsonException)
            {
                // JsonException raised while applying settings or parsing the task JSON is
                // reported as an invalid task format.
                RevitBlazorCopilotSide.AddCopilotAssistantMessage("I encountered an error while preparing the task for execution. The generated task format was invalid.");
            }
            catch (Exception)
            {          
                // Other failures before or during queuing get a generic execution message. Nothing
                // has been queued when this runs.
                RevitBlazorCopilotSide.AddCopilotAssistantMessage("I encountered an error while executing the task. Please check the Revit model and try again.");
            }            
        }
        #endregion
    }
}
