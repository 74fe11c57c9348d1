using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;

using EvraVio.CYROREX.Core.State;
using EvraVio.CYROREX.Model.CommandSettings;
using EvraVio.CYROREX.Model.Models;
using EvraVio.CYROREX.Model.Settings.NamingScheme;
using EvraVio.CYROREX.Revit.Core.Commands;

using Xunit;

namespace EvraVio.CYROREX.Tests.Commands
{
    /// <summary>
    /// Builds stand-in documents for the command tests and runs a command the way the task
    /// dispatch does: one element unit per input id, then Execute(settings, units, progress).
    /// </summary>
    internal static class CommandTestDocument
    {
        /// <summary>
        /// The commands work on the one active document (RevitState.Document), so tests that run
        /// them join this collection and run one at a time.
        /// </summary>
        public const string Collection = "Commands on the active document";

        /// <summary>Opens a model file holding the given elements (JSON objects) and makes it the active document.</summary>
        public static Document Open(params string[] elements)
        {
            var doc = new Application("2024").OpenDocumentFromJson("{ \"title\": \"Commands\", \"elements\": [" + string.Join(",", elements) + "] }");
            RevitState.Document = doc;
            return doc;
        }

        public static T Get<T>(this Document doc, long id) where T : Element => (T)doc.GetElement(new ElementId(id));

        public static List<T> All<T>(this Document doc) where T : Element =>
            new FilteredElementCollector(doc).OfClass(typeof(T)).Cast<T>().ToList();

        public static List<CYROREXElementUnit> Units(params Element[] inputs) =>
            inputs.Select(e => new CYROREXElementUnit { InputUniqueIds = new List<string> { e.UniqueId } }).ToList();

        public static List<CYROREXElementUnit> Run(CYROREXExternalCommand command, ISDWTaskSettings settings, params Element[] inputs)
        {
            var progress = new List<int>();
            var result = command.Execute(settings, Units(inputs), progress.Add);
            Assert.Equal(100, progress.Last());
            return result;
        }

        /// <summary>A naming scheme of the given units: strings become user text, ints parameter ids.</summary>
        public static NamingScheme Naming(params object[] units)
        {
            var scheme = new NamingScheme { UseSeparators = true };
            scheme.UpdateNamingScheme(units.Select(u => u is int id ? (INamingUnit)new ParameterNamingUnit(id, id.ToString()) : new UserNamingUnit((string)u)).ToList());
            return scheme;
        }

        public static int ParameterId(this Element element, string name) => (int)element.LookupParameter(name).Id.Value;

        /// <summary>A number as a model file writes it.</summary>
        public static string Num(double value) => value.ToString(System.Globalization.CultureInfo.InvariantCulture);
    }
}

namespace EvraVio.CYROREX.Tests.Commands
{
    [CollectionDefinition(CommandTestDocument.Collection, DisableParallelization = true)]
    public class CommandTestCollection
    {
    }
}
