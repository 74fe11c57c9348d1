using System;
using System.Linq;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.UI;
using EvraVio.CYROREX.Revit;

namespace RevitHost
{
    /// <summary>
    /// Plays the host's part and no more: starts the add-in as the host does at launch, opens the model given
    /// as the first argument, activates its view, runs the idle step (the raised external events) and, when a
    /// ribbon button's name is given as the second argument, presses that button. Then prints the ribbon and
    /// the document's elements by category.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length < 1)
            {
                Console.Error.WriteLine("usage: RevitHost.exe <model.json> [ribbon button name]");
                return 2;
            }

            // Dialogs the add-in shows are printed, as the host would show them.
            TaskDialog.Echo = true;
            var uiapp = new UIApplication(new Application("2024"));
            var controlledApp = new UIControlledApplication(uiapp);

            var addIn = new CYROREXExtApp();
            Console.WriteLine($"OnStartup: {addIn.OnStartup(controlledApp)}");

            var uidoc = uiapp.OpenAndActivateDocument(args[0]);
            Console.WriteLine($"Opened \"{uidoc.Document.Title}\", active view \"{uidoc.ActiveView?.Name}\"");
            Console.WriteLine($"Idle step ran {uiapp.RunPendingExternalEvents()} external event(s)");

            if (args.Length > 1)
            {
                var button = controlledApp.FindPushButton(args[1]);
                if (button == null)
                {
                    Console.Error.WriteLine($"No ribbon button named \"{args[1]}\"");
                    return 1;
                }

                try
                {
                    var result = uiapp.RunCommand(button, out var message);
                    Console.WriteLine($"Pressed \"{button.ItemText}\" ({button.ClassName}): {result} {message}".TrimEnd());
                }
                catch (Exception ex)
                {
                    // As the host does, a command that throws is reported and the session goes on.
                    Console.WriteLine($"Pressed \"{button.ItemText}\" ({button.ClassName}): failed: {ex.GetType().Name}: {ex.Message}");
                }
                Console.WriteLine($"Idle step ran {uiapp.RunPendingExternalEvents()} external event(s)");
            }

            Console.WriteLine("Ribbon:");
            foreach (var panel in controlledApp.AllRibbonPanels)
            {
                Console.WriteLine($"  panel {panel.Name}");
                foreach (var item in panel.GetItems())
                {
                    Console.WriteLine($"    {item.Name} \"{item.ItemText}\"{(item.Visible ? "" : " (hidden)")}");
                }
            }

            Console.WriteLine("Elements by category:");
            foreach (var group in uidoc.Document.GetAllElements()
                         .GroupBy(e => e.Category?.Name ?? "(" + e.GetType().Name + ")")
                         .OrderBy(g => g.Key))
            {
                Console.WriteLine($"  {group.Key}: {string.Join(", ", group.Select(e => e.Name))}");
            }

            return 0;
        }
    }
}
