/*
 * Describes a ribbon push button abstractly and converts it implicitly into Revit PushButtonData.
 * The internal name comes from the text with non-word characters removed, the class name from the
 * command type's full name, and images are rendered at extra pixel density. A contextual help URL
 * is attached only when one is given.
 */
using Autodesk.Revit.UI;
using System;
using System.Drawing;
using System.Text.RegularExpressions;
using EvraVio.CYROREX.Core.Helpers;
using System.Windows;

namespace EvraVio.CYROREX.Core.Application.Ribbon
{
    public abstract class RibbonButton
    {
        /// <summary>
        /// Example: the text "Export Sheets!" yields the internal name "cmdExportSheets". Two texts
        /// that differ only in punctuation or spaces produce the same name.
        /// </summary>
        private static readonly Regex commandNonWordChars
            = new Regex(@"\W", RegexOptions.Compiled | RegexOptions.IgnoreCase | RegexOptions.Multiline);

        public abstract string Text { get; set; }
        public abstract Bitmap Icon { get; }
        public abstract string Tooltip { get; set; }
        public abstract Bitmap TooltipIcon { get; }
        public abstract Type Command { get; }
        public abstract string AssemblyPath { get; }
        public string AvailabilityClassName { get; set; }
        public string HelpUrl {  get; set; }

        internal static Bitmap RenderHighDpi(Image source, int logicalSize)
        {
            // The bitmap is four times the logical size and is tagged at 384 DPI (4 × 96), so it
            // still displays at the logical size but carries more detail. For example, 16 becomes
            // 64×64 pixels.
            var highRes = new Bitmap(source, logicalSize * 4, logicalSize * 4);
            highRes.SetResolution(384f, 384f);
            return highRes;
        }

        public static implicit operator PushButtonData(RibbonButton item)
        {
            var retVal = new PushButtonData(
                    name: "cmd" + commandNonWordChars.Replace(item.Text, string.Empty),
                    text: item.Text,
                    assemblyName: item.AssemblyPath,
                    className: item.Command.FullName)
            {
                LongDescription = "",
                ToolTip = item.Tooltip,
                AvailabilityClassName = item.AvailabilityClassName,
            };
            SetImages(retVal, item);
            // Help is attached only for a non-null, non-empty URL.
            if (item.HelpUrl != null && item.HelpUrl != "")
            {
                retVal.SetContextualHelp(new ContextualHelp(ContextualHelpType.Url, item.HelpUrl));
            }
            return retVal;
        }

        /// <summary>
        /// The button images are WPF images; where the WPF assemblies are absent (Mono) the button
        /// goes without them.
        /// </summary>
        private static void SetImages(PushButtonData data, RibbonButton item)
        {
            try
            {
                // The catch filter swallows only missing-assembly and type-load failures; any
                // other exception escapes the conversion.
                SetWpfImages(data, item);
            }
            catch (Exception ex) when (ex is System.IO.FileNotFoundException || ex is TypeLoadException)
            {
            }
        }

        /// <summary>
        /// NoInlining keeps the WPF-dependent code in its own method, so its assemblies are loaded
        /// when this method is called inside SetImages' try block, where the catch can see the
        /// failure.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static void SetWpfImages(PushButtonData data, RibbonButton item)
        {
            // The same Icon feeds both sizes: 16 for the small image and 32 for the large one. The
            // tooltip image is scaled to 192×192 without the DPI change.
            data.Image = item.Icon == null
                ? null : ImageUtil.ConvertFromImage(RenderHighDpi(item.Icon, 16));
            data.LargeImage = item.Icon == null
                ? null : ImageUtil.ConvertFromImage(RenderHighDpi(item.Icon, 32));
            data.ToolTipImage = item.TooltipIcon == null
                ? null : ImageUtil.ConvertFromImage(new Bitmap(item.TooltipIcon, 192, 192));
        }
    }
}
