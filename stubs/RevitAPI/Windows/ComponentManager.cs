// Stand-in for the Revit API's ribbon library (Autodesk.Windows): only what this add-in calls; see README.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;

namespace Autodesk.Windows
{
    /// <summary>The host's ribbon and its UI events.</summary>
    public static class ComponentManager
    {
        public static RibbonControl Ribbon { get; } = new RibbonControl();

        /// <summary>Raised when a ribbon control is activated (hovered or clicked).</summary>
        public static event EventHandler<UIElementActivatedEventArgs> UIElementActivated;

        /// <summary>Stand-in host hook: raises UIElementActivated for the control with this id.</summary>
        public static void RaiseUIElementActivated(string controlId)
        {
            RibbonItem item = Ribbon.FindItemById(controlId) ?? new RibbonItem { Id = controlId };
            UIElementActivated?.Invoke(null, new UIElementActivatedEventArgs(item));
        }
    }

    public class UIElementActivatedEventArgs : EventArgs
    {
        public UIElementActivatedEventArgs(RibbonItem item)
        {
            Item = item;
        }

        public RibbonItem Item { get; }

        public object UIElement => null;
    }

    public class RibbonControl
    {
        public List<RibbonTab> Tabs { get; } = new List<RibbonTab>();

        public RibbonTab FindTab(string id) => Tabs.FirstOrDefault(t => t.Id == id);

        internal RibbonTab EnsureTab(string name)
        {
            RibbonTab tab = FindTab(name);
            if (tab == null)
            {
                tab = new RibbonTab { Id = name, Title = name, Name = name };
                Tabs.Add(tab);
            }
            return tab;
        }

        internal void AddItem(string tabName, string panelName, string id, string name, string text)
        {
            RibbonTab tab = EnsureTab(tabName);
            RibbonPanel panel = tab.Panels.FirstOrDefault(p => p.Source.Title == panelName);
            if (panel == null)
            {
                panel = new RibbonPanel { Source = new RibbonPanelSource { Title = panelName, Id = panelName, Name = panelName } };
                tab.Panels.Add(panel);
            }
            panel.Source.Items.Add(new RibbonItem { Id = id, Name = name, Text = text });
        }

        internal RibbonItem FindItemById(string id) =>
            Tabs.SelectMany(t => t.Panels).SelectMany(p => p.Source.Items).FirstOrDefault(i => i.Id == id);
    }

    public class RibbonTab
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string Title { get; set; }
        public bool IsVisible { get; set; } = true;
        public List<RibbonPanel> Panels { get; } = new List<RibbonPanel>();
    }

    public class RibbonPanel
    {
        public RibbonPanelSource Source { get; set; }
        public bool IsVisible { get; set; } = true;
    }

    public class RibbonPanelSource
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string Title { get; set; }
        public List<RibbonItem> Items { get; } = new List<RibbonItem>();
    }

    /// <summary>A control of the host's ribbon.</summary>
    public class RibbonItem
    {
        public string Id { get; set; } = string.Empty;
        public string Name { get; set; } = string.Empty;
        public string Text { get; set; } = string.Empty;
        public object ToolTip { get; set; }
        // Kept as object so that the type loads where the WPF assemblies are absent (Mono).
        private object _image;

        public ImageSource Image { get => (ImageSource)_image; set => _image = value; }
        // Kept as object so that the type loads where the WPF assemblies are absent (Mono).
        private object _largeImage;

        public ImageSource LargeImage { get => (ImageSource)_largeImage; set => _largeImage = value; }
        public bool IsVisible { get; set; } = true;
        public bool IsEnabled { get; set; } = true;
        public bool ShowText { get; set; } = true;
        public bool ShowImage { get; set; } = true;
    }
}
