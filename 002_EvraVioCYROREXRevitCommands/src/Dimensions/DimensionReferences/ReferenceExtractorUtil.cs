/*
 * Turns selected edges, faces and elements into dimension references, including ones inside linked
 * models. It does this by building stable representation strings and parsing them back in the host
 * document. It also has geometry helpers for flattening lines and extending curves to find where
 * they cross. One routine tests which layer indices of a compound wall give usable references: it
 * creates throwaway dimensions inside a transaction group that is rolled back at the end. The MEP
 * and structural extractors call GetElementReference, GetEdgeReference and
 * GetStableRepresentationString from here.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using EvraVio.CYROREX.Core.Elements;
using EvraVio.CYROREX.Core.Helpers;
using EvraVio.CYROREX.Core.Helpers.Extensions;
using EvraVio.CYROREX.Core.State;
using EvraVio.CYROREX.Revit.Commands.Dimensions.Helpers;
using Floor = Autodesk.Revit.DB.Floor;
using View = Autodesk.Revit.DB.View;
using Wall = Autodesk.Revit.DB.Wall;

namespace EvraVio.CYROREX.Revit.Commands.Dimensions.DimensionReferences
{
    public  static class ReferenceExtractorUtil
    {

        /// <summary>
        /// Items whose edge reference resolves to null are left out, so the array can be shorter
        /// than the input list.
        /// </summary>
        public static ReferenceArray GetEdgeReferences(IList<DimElement> dimElements)
        {
            var referenceArray = new ReferenceArray();

            foreach (var dimElement in dimElements)
            {
                Reference reference = GetEdgeReference(dimElement);
                if (reference != null)
                {
                    referenceArray.Append(reference);
                }
            }

            return referenceArray;
        }
        
        /// <summary>
        /// The element's Edge must be set. Local elements, and items with no ModelElement, return
        /// that edge's reference directly. Linked elements go through a string rebuild so the
        /// reference is valid in the host document.
        /// </summary>
        public static Reference GetEdgeReference(DimElement element)
        {
            if (element.ModelElement == null || !element.ModelElement.IsLinkedElement)
            {
                return element.Edge.Reference;
            }

            var linkDocument = element.ModelElement.RevitLinkInstance.GetLinkDocument();
            string stableRepresentationString = element.Edge.Reference.ConvertToStableRepresentation(linkDocument);
            // Drops as many leading characters as the link instance's UniqueId has, takes the two
            // characters after the next one, and strips colons. For example, if the remainder
            // begins ":5:" this yields "5", and ":12:" yields "12".
            string edgeId = stableRepresentationString.Remove(0, element.ModelElement.RevitLinkInstance.UniqueId.Length).Substring(1, 2).Replace(":", "");
            string stableRepresentation = GetStableRepresentationString(element.ModelElement, Convert.ToInt32(edgeId));

            return Reference.ParseFromStableRepresentation(RevitState.Document, stableRepresentation);
        }

        /// <summary>
        /// Adds one entry for each input, in order, with no null filtering or de-duplication. Each
        /// item must have a Face.
        /// </summary>
        public static ReferenceArray GetFaceReferences(IList<DimElement> dimElements)
        {
            var referenceArray = new ReferenceArray();

            foreach (var dimElement in dimElements)
            {
                Reference reference = dimElement.Face.Reference;
                referenceArray.Append(reference);
            }

            return referenceArray;
        }

        /// <summary>
        /// References are de-duplicated by their stable string in the host document, so two items
        /// pointing at the same element, such as the same grid selected twice, add only one entry.
        /// The first one seen is kept.
        /// </summary>
        public static ReferenceArray GetElementReferences(IList<DimElement> dimElements, View view)
        {
            var referenceArray = new ReferenceArray();
            var seenRepresentations = new HashSet<string>();
            foreach (var dimElement in dimElements)
            {
                Reference reference = GetElementReference(dimElement, view);
                if (reference != null)
                {
                    string stableRep = reference.ConvertToStableRepresentation(RevitState.Document);
                    if (seenRepresentations.Add(stableRep))
                    {
                        referenceArray.Append(reference);
                    }
                }
            }
            return referenceArray;
        }
        
        /// <summary>
        /// Linked elements get a reference parsed from the link-based string with id 0. Grids and
        /// levels try for their datum line in the view. Anything else, or a datum with no line,
        /// falls back to a whole-element reference.
        /// </summary>
        public static Reference GetElementReference(DimElement dimElement, View view)
        {
            if (dimElement.ModelElement.IsLinkedElement)
            {
                return Reference.ParseFromStableRepresentation(RevitState.Document, GetStableRepresentationString(dimElement.ModelElement, 0));
            }

            Element element = dimElement.ModelElement.Element;
            if (element?.Category != null)
            {
                // The category's integer id is cast to BuiltInCategory so it can be compared with
                // the grid and level categories.
                BuiltInCategory builtInCategory = (BuiltInCategory)FamilyElementUtil.GetElementIdInteger(element.Category.Id);
                if (builtInCategory == BuiltInCategory.OST_Grids ||
                    builtInCategory == BuiltInCategory.OST_Levels)
                {
                    Reference lineReference = TryGetDatumLineReference(element, view);
                    if (lineReference != null)
                    {
                        return lineReference;
                    }
                }
            }
            
            return new Reference(element);
        }
        
        /// <summary>
        /// Returns the reference of the first top-level Line in the element's view geometry that
        /// has a reference. Hidden objects are excluded here, unlike the MEP vertical-curve lookup.
        /// It returns null when either input is null, there is no geometry, or no line qualifies.
        /// </summary>
        private static Reference TryGetDatumLineReference(Element element, View view)
        {
            
            if (element == null || view == null)
            {
                return null;
            }
            using  var options = new Options
            {
                View = view,
                ComputeReferences = true,
                IncludeNonVisibleObjects = false
            };
                
            GeometryElement geometryElement = element.get_Geometry(options);
            if (geometryElement == null)
            {
                return null;
            }

            foreach (GeometryObject geomObj in geometryElement)
            {
                if (geomObj is Line line && line.Reference != null)
                {
                    return line.Reference;
                }
            }

            return null;
        }

        /// <summary>
        /// For a linked element this produces
        /// "linkUniqueId:0:RVTLINK:elementId:faceOrLayerId:SURFACE". For a local element it
        /// produces "elementUniqueId:-9999:faceOrLayerId". The id is inserted as given.
        /// </summary>
        public static string GetStableRepresentationString(ModelElement modelElement, int faceOrLayerId)
        {
            string stableRepresentation;
            if (modelElement.IsLinkedElement)
            {
                
                string format = "{0}:{1}:{2}:{3}:{4}";
                string object0 = modelElement.RevitLinkInstance.UniqueId;
                string object1 = "0:RVTLINK";
                string object2 = "SURFACE";
                string object3 = modelElement.Element.Id.ToString();
                // The arguments are passed out of name order, so object3 (the element id) fills
                // slot {2} and object2 fills slot {4}.
                stableRepresentation = string.Format(format,
                    object0,
                    object1,
                    object3,
                    faceOrLayerId,
                    object2);
                
            }
            else
            {
                stableRepresentation = $"{modelElement.Element.UniqueId}:{-9999}:{faceOrLayerId}";
            }
            return stableRepresentation;
        }

        /// <summary>
        /// Returns a new bound line with the same X and Y but Z set to 0 at both ends. The input
        /// line is not changed.
        /// </summary>
        public static Line MoveLineToZeroZ(Line line)
        {
            return Line.CreateBound(new XYZ(line.GetEndPoint(0).X, line.GetEndPoint(0).Y,0),
                new XYZ(line.GetEndPoint(1).X, line.GetEndPoint(1).Y,0));
        }

        /// <summary>
        /// Each curve is replaced by a straight line whose endpoints are pushed 100 units outward
        /// along its Direction(), so the intersection is found even where the original segments
        /// stop short of each other.
        /// </summary>
        public static IList<XYZ> FindIntersectionWithWallAndDimensionLine(Curve wallCurve, Curve dimensionLine)
        {
            return CurveUtil.FindIntersectionsWithCurves(Line.CreateBound(wallCurve.GetEndPoint(0).MovePointByVectorAndDistance(wallCurve.Direction().Negate(), 100),
                wallCurve.GetEndPoint(1).MovePointByVectorAndDistance(wallCurve.Direction(), 100)), Line.CreateBound(dimensionLine.GetEndPoint(0).MovePointByVectorAndDistance(dimensionLine.Direction().Negate(), 100),
                dimensionLine.GetEndPoint(1).MovePointByVectorAndDistance(dimensionLine.Direction(), 100)) );
        }
        
        /// <summary>
        /// Picks the (interior, core) layer index pair of a wall to use together with the given
        /// exterior reference. It must run where a transaction group can be started, and the model
        /// is left as it was. validReferenceFound reports whether a usable pair was found.
        /// </summary>
        public static (int, int) FindOutCorrectCoreExteriorInteriorSpecialCase(View view, Line line, ModelElement modelElement, Reference exteriorReference,
            string exteriorNumber, out bool validReferenceFound)
        {
            Wall wall = (Wall)modelElement.Element;
            CompoundStructure compoundStructure = wall.WallType.GetCompoundStructure();
            
            validReferenceFound = false;
            
            // A single-layer wall is settled without testing: exterior "7" gives (7, 6), and
            // anything else gives (6, 7).
            if (compoundStructure.LayerCount == 1)
            {
                validReferenceFound = true;
                return exteriorNumber.Equals("7") ? (7, 6) : (6, 7);
            }
            
            string wallId = wall.UniqueId;
            
            // Candidates are tried in this order, and the first one that works wins. For example,
            // if (2, 3) throws or gives unavailable references and (3, 4) works, the result is (3,
            // 4) and (2, 4) is never tried.
            List<(int, int)> possibleValues = new List<(int, int)>()
            {
                (2, 3),
                (3, 4),
                (2, 4),
            };

            (int, int) correctValue = (6, 7);
            
            using TransactionGroup transactionGroup = new TransactionGroup(view.Document);
            // Each test dimension is committed in its own transaction inside this group. Rolling
            // back the group afterwards discards them all.
            transactionGroup.Start("test references");
            
            
            
            foreach (var value in possibleValues)
            {
                int interiorReferenceId  = value.Item1;
                Reference interiorReference = Reference.ParseFromStableRepresentation(RevitState.Document, GetStableRepresentationString(modelElement, interiorReferenceId));
                
                int coreId  = value.Item2;
                Reference coreReference = Reference.ParseFromStableRepresentation(RevitState.Document, GetStableRepresentationString(modelElement, coreId));
                
                ReferenceArray testArray = new ReferenceArray();
                testArray.Append(exteriorReference);
                testArray.Append(interiorReference);
                testArray.Append(coreReference);
                
                using Transaction dimensionCreationTransaction = TransactionUtilities.SetFailureHandling(new Transaction(view.Document));
                

                try
                {
                    
                    dimensionCreationTransaction.Start("Create Dimension");    
                    Dimension testDimension = view.Document.Create.NewDimension(view, line, testArray);
                    
                    // The dimension is deleted either way. Only when its references are available
                    // is the pair recorded and the loop stopped.
                    if (!testDimension.AreReferencesAvailable)
                    {
                        view.Document.Delete(testDimension.Id);
                        dimensionCreationTransaction.Commit();
                    }
                    else
                    {
                        view.Document.Delete(testDimension.Id);
                        dimensionCreationTransaction.Commit();
                        correctValue = value;
                        validReferenceFound = true;
                        break;
                    }
                }
                catch (Exception e)
                {
                    // A candidate that throws rolls back its own transaction, if it was started,
                    // and the next pair is tried.
                    if (dimensionCreationTransaction.HasStarted())
                    {
                        dimensionCreationTransaction.RollBack();
                    }
                }
            }

            transactionGroup.RollBack();

            // With no working candidate, the same exterior-based default as the single-layer case
            // is returned, and validReferenceFound stays false.
            if (!validReferenceFound)
            {
                correctValue = exteriorNumber.Equals("7")? (7, 6) : (6, 7);
            }

            return correctValue;

        }

    }
}
