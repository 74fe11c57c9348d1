using Autodesk.Revit.UI;
using EvraVio.CYROREX.Core.Helpers;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;

namespace EvraVio.CYROREX.Core.Application.Ribbon
{
    /// <summary>
    /// Builds the add-in's ribbon on the UIControlledApplication that EvraVioExternalApplication
    /// keeps from startup.
    /// </summary>
    public static class RibbonHelper
    {
        private const string AddInsTabName = "Add-Ins";

        /// <summary>
        /// Tabs created here, searched by GetOrCreateRibbonPanel; the host API cannot list tabs.
        /// </summary>
        private static readonly List<string> tabNames = new List<string>();

        private static UIControlledApplication UiApp => EvraVioExternalApplication.UiControlledApplication;

        /// <summary>
        /// Breaks a button label into two lines at the space nearest its middle, e.g.
        /// "Create Views By Level" gives "Create Views\nBy Level". A label without a space is kept.
        /// </summary>
        public static string SplitButtonNameIntoTwoSentences(string buttonName)
        {
            if (string.IsNullOrWhiteSpace(buttonName))
                return buttonName;

            var name = buttonName.Trim();
            var middle = name.Length / 2;
            var split = -1;
            for (var i = 0; i < name.Length; i++)
            {
                if (name[i] == ' ' && (split < 0 || System.Math.Abs(i - middle) < System.Math.Abs(split - middle)))
                    split = i;
            }

            return split < 0 ? name : name.Substring(0, split) + "\n" + name.Substring(split + 1).TrimStart();
        }

        /// <summary>
        /// Sets the icon of the push button with this name from a base64 image, plain or as a data
        /// URI. isIconSvg tells whether the image is an SVG; only raster images (PNG, JPEG, BMP) are
        /// drawn here, an SVG leaves the button's icon as it was.
        /// </summary>
        public static void UpdateRibbonItemIcon(string iconBase64, string ribbonItemName, out bool isIconSvg)
        {
            isIconSvg = false;
            if (string.IsNullOrEmpty(iconBase64))
                return;

            var payload = iconBase64;
            var mime = string.Empty;
            if (iconBase64.StartsWith("data:", StringComparison.OrdinalIgnoreCase))
            {
                var comma = iconBase64.IndexOf(',');
                mime = comma < 0 ? string.Empty : iconBase64.Substring(5, comma - 5);
                payload = comma < 0 ? string.Empty : iconBase64.Substring(comma + 1);
            }

            var bytes = System.Convert.FromBase64String(payload);
            isIconSvg = mime.IndexOf("svg", StringComparison.OrdinalIgnoreCase) >= 0
                        || Encoding.UTF8.GetString(bytes).TrimStart().StartsWith("<", StringComparison.Ordinal);
            if (isIconSvg)
                return;

            var button = AllPanels().SelectMany(p => p.GetItems()).OfType<PushButton>().FirstOrDefault(b => b.Name == ribbonItemName);
            if (button == null)
                return;

            using (var stream = new MemoryStream(bytes))
            using (var icon = new Bitmap(stream))
            {
                button.Image = ImageUtil.ConvertFromImage(RibbonButton.RenderHighDpi(icon, 16));
                button.LargeImage = ImageUtil.ConvertFromImage(RibbonButton.RenderHighDpi(icon, 32));
            }
        }

        /// <summary>
        /// The panel with this name on the given tab or, without a tab, on any tab created here or
        /// the Add-Ins tab. A missing panel is created on the given tab, else on the first tab
        /// created here, else on the Add-Ins tab.
        /// </summary>
        public static RibbonPanel GetOrCreateRibbonPanel(string panelName, string tabName = null)
        {
            var candidates = tabName == null ? AllPanels() : PanelsOf(tabName);
            var panel = candidates.FirstOrDefault(p => p.Name == panelName);
            if (panel != null)
                return panel;

            var targetTab = tabName ?? tabNames.FirstOrDefault();
            return targetTab == null || targetTab == AddInsTabName
                ? UiApp.CreateRibbonPanel(panelName)
                : UiApp.CreateRibbonPanel(targetTab, panelName);
        }

        public static RibbonItem AddSingleRibbonButton(RibbonPanel panel, RibbonButton button)
        {
            return panel.AddItem((PushButtonData)button);
        }

        /// <summary>
        /// Adds the buttons, in order, to the panel on the tab; both are created when missing.
        /// </summary>
        public static void AddButtons(IEnumerable<RibbonButton> buttons, string tabName, string panelName)
        {
            EnsureTab(tabName);
            var panel = GetOrCreateRibbonPanel(panelName, tabName);
            foreach (var button in buttons)
            {
                AddSingleRibbonButton(panel, button);
            }
        }

        private static void EnsureTab(string tabName)
        {
            if (tabName == AddInsTabName || tabNames.Contains(tabName))
                return;
            try
            {
                UiApp.CreateRibbonTab(tabName);
            }
            catch (Autodesk.Revit.Exceptions.ArgumentException)
            {
                // The tab exists already, e.g. made by another add-in.
            }
            tabNames.Add(tabName);
        }

        private static IEnumerable<RibbonPanel> PanelsOf(string tabName)
        {
            return tabName == AddInsTabName ? UiApp.GetRibbonPanels() : UiApp.GetRibbonPanels(tabName);
        }

        private static IEnumerable<RibbonPanel> AllPanels()
        {
            return tabNames.SelectMany(PanelsOf).Concat(UiApp.GetRibbonPanels());
        }
    }
}
