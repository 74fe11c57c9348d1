// Stand-in for the AI assistant's service (it can't be had here): answers the assistant's intake and
// execute-decisions requests on 127.0.0.1 from the request it is sent, by plain word rules. See README.
using Newtonsoft.Json.Linq;

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;

namespace EvraVio.CYROREX.Stubs
{
    /// <summary>
    /// POST /api/v1/copilot/intake {Query, ConversationHistory} gives the intake answer (allowed or
    /// blocked, route, element names); POST /api/v1/copilot/execute-decisions {Route, Query,
    /// ConversationHistory} gives the route's answer: a knowledge answer, or a task in the item-list
    /// JSON the add-in reads. A request outside drawing work is blocked.
    /// </summary>
    public class CopilotService : IDisposable
    {
        public const string IntakePath = "/api/v1/copilot/intake";
        public const string ExecuteDecisionsPath = "/api/v1/copilot/execute-decisions";

        private const string Model = "EvraVio.CYROREX.Model";

        private readonly HttpListener listener = new HttpListener();
        private readonly Thread thread;

        public string Address { get; }

        /// <summary>
        /// The task kinds the stand-in can write: views per level and per scope box.
        /// </summary>
        private class TaskKind
        {
            public string ProjectElement;
            public int CategoryId;
            public string CategoryName;
            public string Word;
            public string Plural;
        }

        private static readonly TaskKind[] TaskKinds =
        {
            new TaskKind { ProjectElement = "Level", CategoryId = -2000240, CategoryName = "Levels", Word = "level", Plural = "levels" },
            new TaskKind { ProjectElement = "ScopeBox", CategoryId = -2006000, CategoryName = "Scope Boxes", Word = "scope box", Plural = "scope boxes" },
        };

        /// <summary>
        /// The plan types a request can name, with the name the task gives its views.
        /// </summary>
        private static readonly (string pattern, string viewType, string name)[] PlanTypes =
        {
            ("floor plan", "Plan", "Floor Plan"),
            ("ceiling plan|rcp", "ReflectedCeilingPlan", "Ceiling Plan"),
            ("structural plan|framing plan", "StructuralPlan", "Structural Plan"),
            ("area plan", "AreaPlan", "Area Plan"),
        };

        private static readonly (string word, string answer)[] Topics =
        {
            ("view|plan", "Views: floor, ceiling, structural and area plans per level, scope box or room, and elevations, sections and 3D views per element or assembly."),
            ("sheet", "Sheets: sheets per level, scope box, room, category or assembly, sheets read from an Excel workbook, and views placed on sheets."),
            ("tag", "Tags: the elements of the chosen categories tagged in the selected views, placed to avoid collisions."),
            ("dimension", "Dimensions: walls, grids, columns and other categories dimensioned in plans, elevations and sections."),
            ("spot|coordinate", "Spot elevations and spot coordinates on the chosen elements in the selected views."),
            ("annotat", "Smart annotation: tags for pipes, ducts and cable trays placed along their runs."),
            ("bundle|task", "Tasks and bundles: a task is one configured step; a bundle runs several tasks in order, each on the previous one's output."),
        };

        private static readonly string[] DrawingWords =
        {
            "view", "plan", "sheet", "tag", "dimension", "level", "scope box", "room", "legend", "elevation",
            "section", "annotat", "spot", "bundle", "task", "drawing", "model", "cyrorex", "assembl",
            "wall", "grid", "door", "window", "schedule", "viewport", "title block", "ceiling", "floor",
        };

        private const string StopWords = @"(?:and|or|for|the|in|on|of|by|with|to|a|an|all|each|every|per)\b";

        public CopilotService(int port)
        {
            Address = $"http://127.0.0.1:{port}/";
            listener.Prefixes.Add(Address);
            listener.Start();
            thread = new Thread(Serve) { IsBackground = true };
            thread.Start();
        }

        private void Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try { context = listener.GetContext(); }
                catch (Exception) { return; }

                int status = 200;
                string body;
                try
                {
                    var request = JObject.Parse(new StreamReader(context.Request.InputStream, Encoding.UTF8).ReadToEnd());
                    string query = (string)request["Query"] ?? "";
                    var history = request["ConversationHistory"] as JArray ?? new JArray();
                    string path = context.Request.Url.AbsolutePath.TrimEnd('/');

                    if (context.Request.HttpMethod != "POST")
                    {
                        status = 405;
                        body = "{}";
                    }
                    else if (path == IntakePath)
                    {
                        body = Intake(query, history).ToString();
                    }
                    else if (path == ExecuteDecisionsPath)
                    {
                        JObject answer = ExecuteDecision((string)request["Route"] ?? "", query, history);
                        status = answer == null ? 400 : 200;
                        body = answer?.ToString() ?? "{}";
                    }
                    else
                    {
                        status = 404;
                        body = "{}";
                    }
                }
                catch (Exception)
                {
                    status = 400;
                    body = "{}";
                }

                byte[] bytes = Encoding.UTF8.GetBytes(body);
                context.Response.StatusCode = status;
                context.Response.ContentType = "application/json";
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.Close();
            }
        }

        /// <summary>
        /// A request naming a task kind (or naming elements after an earlier request that named one)
        /// gets the task-generation-run route with the element names; a question or a request about
        /// drawing work gets the knowledge route; anything else is blocked.
        /// </summary>
        public JObject Intake(string query, JArray history)
        {
            string sanitized = Regex.Replace(query ?? "", @"\s+", " ").Trim();
            TaskKind kind = FindTaskKind(sanitized, history, out string taskText);
            bool aboutDrawings = DrawingWords.Any(w => sanitized.ToLowerInvariant().Contains(w));

            var answer = new JObject
            {
                ["SanitizedQuery"] = taskText ?? sanitized,
                ["UserMessageIfBlocked"] = "",
                ["ElementsIfTaskGenerationRun"] = new JArray(),
            };

            if (kind != null)
            {
                var names = FindElementNames(sanitized, kind);
                answer["Allowed"] = true;
                answer["Category"] = "task";
                answer["Route"] = "task_generation_run";
                answer["AssistantUIResponse"] = $"Creating {PlanNames(taskText)} per {kind.Word}" +
                    (names.Any() ? " for " + string.Join(", ", names) : "") + "...";
                answer["ElementsIfTaskGenerationRun"] = new JArray(names);
            }
            else if (aboutDrawings)
            {
                answer["Allowed"] = true;
                answer["Category"] = "knowledge";
                answer["Route"] = "knowledge";
                answer["AssistantUIResponse"] = "Looking that up...";
            }
            else
            {
                string excerpt = sanitized.Length > 60 ? sanitized.Substring(0, 60) + "..." : sanitized;
                answer["Allowed"] = false;
                answer["Category"] = "off_topic";
                answer["Route"] = "";
                answer["AssistantUIResponse"] = "";
                answer["UserMessageIfBlocked"] = $"I can only help with drawing work in your model: views, sheets, tags, " +
                    $"dimensions and annotations. \"{excerpt}\" is outside that, so I won't run anything for it.";
            }
            return answer;
        }

        /// <summary>
        /// The route's answer for the (sanitized) query, or null for a route it does not know.
        /// </summary>
        public JObject ExecuteDecision(string route, string query, JArray history)
        {
            switch ((route ?? "").ToLowerInvariant())
            {
                case "knowledge":
                case "hybrid":
                    return Knowledge(query);
                case "task_generation":
                case "task_generation_run":
                    TaskKind kind = FindTaskKind(query, history, out string taskText);
                    if (kind == null)
                        return new JObject { ["SanitizedQuery"] = query, ["Message"] = "No task kind was named.", ["TaskJson"] = "" };
                    var settingsToModify = new JObject();
                    foreach (var (viewType, name) in PlansAsked(taskText))
                        settingsToModify[ViewFamilyTypePlaceholder(viewType)] = new JObject { ["SettingPath"] = "ViewFamilyTypeId", ["DesiredValue"] = name };
                    return new JObject
                    {
                        ["SanitizedQuery"] = query,
                        ["Message"] = $"Here is a task that creates {PlanNames(taskText)} per {kind.Word}.",
                        ["TaskJson"] = ItemList(kind, taskText).ToString(Newtonsoft.Json.Formatting.None),
                        ["SettingsToModify"] = settingsToModify,
                    };
                default:
                    return null;
            }
        }

        private static JObject Knowledge(string query)
        {
            string lower = (query ?? "").ToLowerInvariant();
            var found = Topics.Where(t => Regex.IsMatch(lower, t.word)).Select(t => t.answer).ToList();
            if (!found.Any()) found = Topics.Select(t => t.answer).ToList();
            return new JObject
            {
                ["SanitizedQuery"] = query,
                ["ResponseType"] = "answer",
                ["Category"] = "knowledge",
                ["Answer"] = "What CYROREX does here: " + string.Join(" ", found) +
                             " Ask me to run one, for example \"Create floor plans for Level 1\".",
                ["NextAction"] = "ask_for_task",
            };
        }

        /// <summary>
        /// The task kind the query names: views or plans to create per level or scope box. A query
        /// that only names elements takes the kind of the latest user turn in the history that named
        /// one; taskText is the text the kind was read from.
        /// </summary>
        private static TaskKind FindTaskKind(string query, JArray history, out string taskText)
        {
            taskText = null;
            var texts = new List<string> { query ?? "" };
            texts.AddRange((history ?? new JArray())
                .Where(m => (string)m["role"] == "user")
                .Select(m => (string)m["content"] ?? "")
                .Reverse());

            for (int i = 0; i < texts.Count; i++)
            {
                string lower = texts[i].ToLowerInvariant();
                bool asksToCreate = Regex.IsMatch(lower, @"\b(create|make|generate|add|set up|draw)\b")
                                    && Regex.IsMatch(lower, @"\b(views?|plans?|rcps?)\b");
                if (!asksToCreate) continue;
                TaskKind kind = TaskKinds.FirstOrDefault(k => lower.Contains(k.Word));
                if (kind == null) continue;
                if (i > 0 && !FindElementNames(query, kind).Any()) return null;
                taskText = i == 0 ? query : texts[i] + " " + query;
                return kind;
            }
            return null;
        }

        /// <summary>
        /// Element names as the request writes them: quoted names, "Level 2", and lists such as
        /// "levels 1, 2 and 3".
        /// </summary>
        private static List<string> FindElementNames(string query, TaskKind kind)
        {
            var names = new List<string>();
            string token = @"(?!" + StopWords + @")[A-Za-z0-9][\w.\-]*";
            foreach (Match m in Regex.Matches(query ?? "", "[\"']([^\"']+)[\"']"))
                names.Add(m.Groups[1].Value.Trim());
            foreach (Match m in Regex.Matches(query ?? "", @"\b" + kind.Word + @"\s+(" + token + ")", RegexOptions.IgnoreCase))
                names.Add(m.Value);
            foreach (Match m in Regex.Matches(query ?? "", @"\b" + kind.Plural + @"\s+(" + token + @"(?:\s*(?:,|and|or)\s*" + token + ")*)", RegexOptions.IgnoreCase))
                names.AddRange(Regex.Split(m.Groups[1].Value, @"\s*(?:,|\band\b|\bor\b)\s*")
                    .Where(s => s != "")
                    .Select(s => char.ToUpper(kind.Word[0]) + kind.Word.Substring(1) + " " + s));
            return names.Distinct(StringComparer.OrdinalIgnoreCase).ToList();
        }

        private static List<(string viewType, string name)> PlansAsked(string text)
        {
            string lower = (text ?? "").ToLowerInvariant();
            var asked = PlanTypes.Where(p => Regex.IsMatch(lower, p.pattern)).Select(p => (p.viewType, p.name)).ToList();
            if (!asked.Any()) asked.Add(("Plan", "Floor Plan"));
            return asked;
        }

        private static string PlanNames(string text)
        {
            return string.Join(" and ", PlansAsked(text).Select(p => p.name.ToLowerInvariant() + "s"));
        }

        /// <summary>
        /// Stands in the task for the view type's view family type; SettingsToModify names the type
        /// the add-in matches against the model's own types ("Floor Plan", ...).
        /// </summary>
        private static string ViewFamilyTypePlaceholder(string viewType) => "{{ViewFamilyTypeId:" + viewType + "}}";

        /// <summary>
        /// The item list as the add-in reads it ({"taskList":[...],"bundleList":[]}): one create-views
        /// task per level or scope box with a plan setting for each plan type asked (its view family
        /// type a placeholder), each view named after its element, and an empty selection list of the
        /// element category for the names the add-in matches.
        /// </summary>
        private static JObject ItemList(TaskKind kind, string text)
        {
            var creationSettings = new JArray();
            foreach (var (viewType, name) in PlansAsked(text))
            {
                creationSettings.Add(new JObject
                {
                    ["$type"] = $"{Model}.CommandSettings.Views.ViewCreationSetting, {Model}",
                    ["ViewType"] = viewType,
                    ["MakeView"] = true,
                    ["ViewFamilyTypeId"] = ViewFamilyTypePlaceholder(viewType),
                    ["ViewTemplate"] = "-1",
                    ["ViewNaming"] = new JObject
                    {
                        ["$type"] = $"{Model}.Settings.NamingScheme.NamingScheme, {Model}",
                        ["CategoryEnum"] = kind.CategoryId,
                        ["namingUnits"] = new JArray
                        {
                            new JObject
                            {
                                ["$type"] = $"{Model}.Settings.NamingScheme.ParameterNamingUnit, {Model}",
                                ["ParameterId"] = -1002500,
                                ["ParameterName"] = "Name",
                            },
                            new JObject
                            {
                                ["$type"] = $"{Model}.Settings.NamingScheme.UserNamingUnit, {Model}",
                                ["Value"] = name,
                                ["IsSeparator"] = false,
                            },
                        },
                    },
                });
            }

            var task = new JObject
            {
                ["$type"] = $"{Model}.Task.CYROREXTask, {Model}",
                ["Action"] = "Create",
                ["ActionObject"] = "View",
                ["ProjectElement"] = kind.ProjectElement,
                ["CYROREXItemId"] = Guid.NewGuid().ToString(),
                ["Name"] = $"Create {PlanNames(text)} by {kind.Word}",
                ["Description"] = $"Created by the assistant from: {text}",
                ["TabHost"] = "Generic",
                ["Settings"] = new JObject
                {
                    ["$type"] = $"{Model}.CommandSettings.Views.ViewCreationSettings, {Model}",
                    ["creationSettings"] = creationSettings,
                },
                ["ElementSelectionLists"] = new JArray
                {
                    new JObject
                    {
                        ["$type"] = $"{Model}.Selection.ElementSelectionList, {Model}",
                        ["CategoryId"] = kind.CategoryId,
                        ["CategoryName"] = kind.CategoryName,
                        ["AllowCategoryChange"] = false,
                        ["IndexOrderList"] = "1",
                    },
                },
            };
            return new JObject { ["taskList"] = new JArray { task }, ["bundleList"] = new JArray() };
        }

        public void Dispose()
        {
            listener.Close();
        }

        /// <summary>
        /// CopilotService [PORT]: serves until Enter is pressed or the process ends.
        /// </summary>
        public static void Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 5090;
            using (var service = new CopilotService(port))
            {
                Console.WriteLine($"Assistant service on {service.Address}");
                if (Console.IsInputRedirected) Thread.Sleep(Timeout.Infinite);
                Console.ReadLine();
            }
        }
    }
}
