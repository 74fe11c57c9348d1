using System;
using System.Reflection;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace EvraVio.CYROREX.Core.Application
{
    /// <summary>
    /// What an add-in built on EvraVioExternalApplication exposes: its identity, the host it runs in
    /// and the cached active document and view.
    /// </summary>
    public interface IEvraVioExternalApplication
    {
        Assembly Assembly { get; }
        string AssemblyPath { get; }
        Guid AppGuid { get; }
        string AppName { get; }
        string AppVersion { get; }
        string BugSubmittalFormLink { get; }
        IntPtr RevitWindowHandle { get; }
        int RevitVersion { get; }
        UIDocument CurrentUIDocument { get; }
        Document CurrentDocument { get; }
        View CurrentActiveView { get; }
    }
}
