using Autodesk.Revit.DB;
using EvraVio.CYROREX.Model.SmartAnnotation;
using System;
using System.Collections.Generic;

namespace EvraVio.CYROREX.Revit.Commands.SmartAnnotation
{
    /// <summary>
    /// Measures what a tag's rendered extent will be in paper millimeters without actually committing
    /// the placement at the proposed spot. Two measurement strategies, in priority order:
    ///
    ///   1) Create the tag through IndependentTag.Create inside a SubTransaction, read its
    ///      BoundingBox against the view, map it to paper mm, then roll the SubTransaction back.
    ///   2) Fallback estimate from text length × a fixed average character advance. Used when
    ///      measurement is not possible or throws.
    ///
    /// Measured extents are cached per-(tag type, text length) so a run with many coordinated
    /// tags only issues a handful of SubTransactions.
    /// </summary>
    internal sealed class TagExtentMeasurer
    {
        private readonly Document doc;
        private readonly View view;
        private readonly SheetSpaceMapper mapper;
        /// <summary>
        /// Keyed by tag type unique id plus text length divided by five, so lengths 10 to 14 share
        /// one entry; entries live as long as this measurer instance.
        /// </summary>
        private readonly Dictionary<string, (double W, double H)> cache = new Dictionary<string, (double, double)>();
        /// <summary>
        /// Held in paper millimeters and fixed at construction; MeasureText scales every glyph and
        /// line from it.
        /// </summary>
        private double defaultTextSizeMm;

        // Unit conversion and fallback metrics.
        private const double FeetToMm = 304.8;
        /// <summary>
        /// Fallback width per character, so a 20-character tag is estimated at 44 mm wide, never
        /// below 8 mm.
        /// </summary>
        private const double FallbackCharWidthMm = 2.2;   // advance per char
        private const double FallbackLineHeightMm = 4.0;

        public TagExtentMeasurer(Document doc, View view, SheetSpaceMapper mapper)
        {
            this.doc = doc;
            this.view = view;
            this.mapper = mapper;

            // Resolve the document's active text note type size once. Stored as feet.
            defaultTextSizeMm = 2.5;
            try
            {
                var noteTypeId = doc.GetDefaultElementTypeId(ElementTypeGroup.TextNoteType);
                var noteType = doc.GetElement(noteTypeId) as TextNoteType;
                var p = noteType?.get_Parameter(BuiltInParameter.TEXT_SIZE);
                double v = p?.AsDouble() ?? 0.0;
                // TEXT_SIZE is in internal feet, so 0.0082 ft becomes about 2.5 mm.
                if (v > 0) defaultTextSizeMm = v * FeetToMm;
            }
            catch (Exception) { /* keep default */ }
        }

        /// <summary>Natural extent of a text note at the document's active size, in paper mm.</summary>
        public (double W, double H) MeasureText(string text)
        {
            // Null text counts as one empty line; the width then floors at 6 mm and the height at
            // 4 mm.
            string[] lines = (text ?? "").Split('\n');
            int maxChars = 1;
            foreach (var l in lines) if (l.Length > maxChars) maxChars = l.Length;
            // Glyph advance is 62% of the text size and line pitch 155%, so 2.5 mm text with 10
            // characters on 2 lines gives 15.5 mm by 7.75 mm.
            double charMm = defaultTextSizeMm * 0.62;          // advance estimate, mm per glyph
            double w = Math.Max(6.0, maxChars * charMm);
            double h = Math.Max(4.0, lines.Length * defaultTextSizeMm * 1.55);
            return (w, h);
        }

        /// <summary>Paper-mm extent of a tag with the given type against the given host.</summary>
        public (double W, double H) MeasureTag(Element host, string tagTypeUniqueId, int textLength)
        {
            // Cache key tolerates small length deltas — the tag wrap geometry only changes at
            // line-break boundaries, not per character.
            string key = tagTypeUniqueId + "|" + (textLength / 5);
            // A hit skips the SubTransaction entirely, so a failed measurement stays as the
            // fallback estimate for every later tag in the same bucket.
            if (cache.TryGetValue(key, out var hit)) return hit;

            (double W, double H) result = (Math.Max(8.0, textLength * FallbackCharWidthMm), FallbackLineHeightMm); // fallback

            try
            {
                var type = doc.GetElement(tagTypeUniqueId);
                if (type != null)
                {
                    // The SubTransaction runs inside the caller's open transaction, so nothing it
                    // does can outlive the rollback.
                    using (var st = new SubTransaction(doc))
                    {
                        st.Start();
                        try
                        {
                            // Hosts without a point location, such as line-based elements, are
                            // tagged at the view origin; the size still holds but the position
                            // does not.
                            var locPt = (host.Location as LocationPoint)?.Point ?? view.Origin;
                            var tag = IndependentTag.Create(doc, type.Id, view.Id, new Reference(host), /*addLeader*/ false,
                                                           TagOrientation.Horizontal, locPt);
                            var bb = tag.get_BoundingBox(view);
                            if (bb != null)
                            {
                                var r = mapper.ToPaper(bb);
                                // Extents of half a millimeter or less are treated as a failed
                                // read, keeping the fallback.
                                if (r.Width > 0.5 && r.Height > 0.5)
                                    result = (r.Width, r.Height);
                            }
                        }
                        finally
                        {
                            // Rolling back in finally removes the temporary tag even when bounding
                            // box or mapping throws.
                            st.RollBack();
                        }
                    }
                }
            }
            catch (Exception)
            {
                // SubTransaction measurement can fail for odd tag types (keynote-only, etc.).
                // Fallback above is the conservative estimate.
            }

            cache[key] = result;
            return result;
        }
    }
}
