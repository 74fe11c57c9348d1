// Stand-in for the Revit API (Autodesk.Revit.UI): only what this add-in calls; see README.
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;

namespace Autodesk.Revit.UI
{
    public enum ContextualHelpType
    {
        None = 0,
        Url = 1,
        ChmFile = 2,
        ContextId = 3,
    }

    public class ContextualHelp
    {
        public ContextualHelp(ContextualHelpType helpType, string helpPath)
        {
            HelpType = helpType;
            HelpPath = helpPath;
        }

        public ContextualHelpType HelpType { get; }

        public string HelpPath { get; set; }
    }

    /// <summary>Data for a ribbon item, before it is added to a panel.</summary>
    public abstract class RibbonItemData
    {
        protected RibbonItemData(string name)
        {
            Name = name;
        }

        public string Name { get; }

        public string ToolTip { get; set; } = string.Empty;

        public string LongDescription { get; set; } = string.Empty;

        // Kept as object so that the type loads where the WPF assemblies are absent (Mono).
        internal object _toolTipImage;

        public ImageSource ToolTipImage { get => (ImageSource)_toolTipImage; set => _toolTipImage = value; }

        internal ContextualHelp ContextualHelp { get; private set; }

        public void SetContextualHelp(ContextualHelp contextualHelp) => ContextualHelp = contextualHelp;

        public ContextualHelp GetContextualHelp() => ContextualHelp;
    }

    public abstract class ButtonData : RibbonItemData
    {
        protected ButtonData(string name, string text)
            : base(name)
        {
            Text = text;
        }

        public string Text { get; set; }

        // Kept as object so that the type loads where the WPF assemblies are absent (Mono).
        internal object _image;

        public ImageSource Image { get => (ImageSource)_image; set => _image = value; }

        // Kept as object so that the type loads where the WPF assemblies are absent (Mono).
        internal object _largeImage;

        public ImageSource LargeImage { get => (ImageSource)_largeImage; set => _largeImage = value; }
    }

    public class PushButtonData : ButtonData
    {
        public PushButtonData(string name, string text, string assemblyName, string className)
            : base(name, text)
        {
            AssemblyName = assemblyName;
            ClassName = className;
        }

        public string AssemblyName { get; set; }

        public string ClassName { get; set; }

        public string AvailabilityClassName { get; set; }
    }

    /// <summary>An item on a ribbon panel.</summary>
    public class RibbonItem
    {
        internal RibbonItem(RibbonPanel panel, string name)
        {
            Panel = panel;
            Name = name;
        }

        internal RibbonPanel Panel { get; }

        public string Name { get; }

        public string ItemText { get; set; } = string.Empty;

        public string ToolTip { get; set; } = string.Empty;

        public string LongDescription { get; set; } = string.Empty;

        // Kept as object so that the type loads where the WPF assemblies are absent (Mono).
        internal object _toolTipImage;

        public ImageSource ToolTipImage { get => (ImageSource)_toolTipImage; set => _toolTipImage = value; }

        public bool Visible { get; set; } = true;

        public bool Enabled { get; set; } = true;

        public RibbonItemType ItemType { get; internal set; } = RibbonItemType.PushButton;

        /// <summary>The id the host's ribbon gives the control ("CustomCtrl_%CustomCtrl_%tab%panel%name").</summary>
        internal string ControlId => "CustomCtrl_%CustomCtrl_%" + Panel.TabName + "%" + Panel.Name + "%" + Name;

        public void SetContextualHelp(ContextualHelp contextualHelp) => ContextualHelp = contextualHelp;

        public ContextualHelp GetContextualHelp() => ContextualHelp;

        internal ContextualHelp ContextualHelp { get; private set; }
    }

    public enum RibbonItemType
    {
        PushButton = 0,
        PulldownButton = 1,
        SplitButton = 2,
        ToggleButton = 3,
        RadioButtonGroup = 4,
        ComboBox = 5,
        TextBox = 6,
    }

    /// <summary>A button running an external command.</summary>
    public class PushButton : RibbonItem
    {
        internal PushButton(RibbonPanel panel, PushButtonData data)
            : base(panel, data.Name)
        {
            ItemText = data.Text;
            ToolTip = data.ToolTip;
            LongDescription = data.LongDescription;
            _toolTipImage = data._toolTipImage;
            _image = data._image;
            _largeImage = data._largeImage;
            AssemblyName = data.AssemblyName;
            ClassName = data.ClassName;
            AvailabilityClassName = data.AvailabilityClassName;
            if (data.ContextualHelp != null)
            {
                SetContextualHelp(data.ContextualHelp);
            }
        }

        // Kept as object so that the type loads where the WPF assemblies are absent (Mono).
        internal object _image;

        public ImageSource Image { get => (ImageSource)_image; set => _image = value; }

        // Kept as object so that the type loads where the WPF assemblies are absent (Mono).
        internal object _largeImage;

        public ImageSource LargeImage { get => (ImageSource)_largeImage; set => _largeImage = value; }

        public string AssemblyName { get; }

        public string ClassName { get; }

        public string AvailabilityClassName { get; set; }
    }

    /// <summary>A panel of a ribbon tab.</summary>
    public class RibbonPanel
    {
        private readonly List<RibbonItem> items = new List<RibbonItem>();

        internal RibbonPanel(string tabName, string name)
        {
            TabName = tabName;
            Name = name;
            Title = name;
        }

        internal string TabName { get; }

        public string Name { get; set; }

        public string Title { get; set; }

        public bool Visible { get; set; } = true;

        public bool Enabled { get; set; } = true;

        public RibbonItem AddItem(RibbonItemData itemData)
        {
            if (items.Any(i => i.Name == itemData.Name))
            {
                throw new Autodesk.Revit.Exceptions.ArgumentException("An item with this name is already in the panel.");
            }
            RibbonItem item = itemData is PushButtonData push ? new PushButton(this, push) : new RibbonItem(this, itemData.Name);
            items.Add(item);
            Autodesk.Windows.ComponentManager.Ribbon.AddItem(TabName, Name, item.ControlId, item.Name, item.ItemText);
            return item;
        }

        public IList<RibbonItem> AddStackedItems(RibbonItemData item1, RibbonItemData item2) =>
            new List<RibbonItem> { AddItem(item1), AddItem(item2) };

        public IList<RibbonItem> AddStackedItems(RibbonItemData item1, RibbonItemData item2, RibbonItemData item3) =>
            new List<RibbonItem> { AddItem(item1), AddItem(item2), AddItem(item3) };

        public void AddSeparator() { }

        public void AddSlideOut() { }

        public IList<RibbonItem> GetItems() => items.ToList();
    }
}
