using EvraVio.CYROREX.Core.Helpers;
using System;
using System.Drawing;

namespace EvraVio.CYROREX.Core.Application.Ribbon
{
    /// <summary>
    /// A ribbon button running TCommand. Its icons are the manifest resources named by the
    /// command's IconPath and TooltipIconPath, in the command's assembly; a path that is empty or
    /// not found gives no icon.
    /// </summary>
    public class CYROREXRibbonButton<TCommand> : RibbonButton where TCommand : EvraVioRevitCommand, new()
    {
        private readonly Lazy<Bitmap> icon;
        private readonly Lazy<Bitmap> tooltipIcon;

        public CYROREXRibbonButton()
        {
            icon = new Lazy<Bitmap>(() => LoadIcon(new TCommand().IconPath));
            tooltipIcon = new Lazy<Bitmap>(() => LoadIcon(new TCommand().TooltipIconPath));
        }

        public override string Text { get; set; }
        public override string Tooltip { get; set; }
        public override Bitmap Icon => icon.Value;
        public override Bitmap TooltipIcon => tooltipIcon.Value;
        public override Type Command => typeof(TCommand);
        public override string AssemblyPath => typeof(TCommand).Assembly.Location;

        private static Bitmap LoadIcon(string resourcePath)
        {
            if (string.IsNullOrEmpty(resourcePath))
                return null;
            var stream = AssemblyUtil.StreamResourceFromDLL(typeof(TCommand).Assembly, resourcePath);
            return stream == null ? null : new Bitmap(stream);
        }
    }
}
