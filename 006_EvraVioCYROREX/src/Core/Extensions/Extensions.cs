using Autodesk.Revit.DB;
using EvraVio.CYROREX.Core.UI;
using EvraVio.CYROREX.Model;
using System;
using System.Linq;


namespace EvraVio.CYROREX.Core.Extensions
{
    public static class Extensions
    {
        /// <summary>
        /// For a reference into a linked model, returns the element id inside the link and sets
        /// linkInstanceId to the link instance in the host. Otherwise linkInstanceId stays
        /// InvalidElementId.
        /// </summary>
        public static ElementId GetElementId(this Autodesk.Revit.DB.Reference elementRef, out ElementId linkInstanceId)
        {
            linkInstanceId = ElementId.InvalidElementId;
            if (elementRef.LinkedElementId != null && elementRef.LinkedElementId != ElementId.InvalidElementId)
            {
                linkInstanceId = elementRef.ElementId;
                return elementRef.LinkedElementId;
            }
            return elementRef.ElementId;
        }

        /// <summary>
        /// linkedDocument is null for host elements. For linked elements the instance must be a
        /// RevitLinkInstance whose document is loaded.
        /// </summary>
        public static Element GetElement(this Document doc, Autodesk.Revit.DB.Reference elementRef, out Document linkedDocument)
        {
            linkedDocument = null;
            ElementId linkInstanceId;
            ElementId elementId = GetElementId(elementRef, out linkInstanceId);

            if (linkInstanceId == ElementId.InvalidElementId)
            {
                return doc.GetElement(elementId);
            }
            else
            {
                RevitLinkInstance rli = doc.GetElement(linkInstanceId) as RevitLinkInstance;
                linkedDocument = rli.GetLinkDocument();
                return linkedDocument.GetElement(elementId);
            }
        }

        /// <summary>
        /// Boxes the raw stored value as int, double, string or ElementId, or null for
        /// StorageType.None. A null raw string falls back to the display string.
        /// </summary>
        public static object GetValue(this Parameter p)
        {
            object value = null;
            switch (p.StorageType)
            {
                case StorageType.Integer:
                    value = p.AsInteger();
                    break;
                case StorageType.Double:
                    value = p.AsDouble();
                    break;
                case StorageType.String:
                    value = p.AsString() == null ? p.AsValueString() : p.AsString();
                    break;
                case StorageType.ElementId:
                    value = p.AsElementId();
                    break;
            }
            return value;
        }

        /// <summary>
        /// Try set parameter from Inject document prevent error when Types not equal
        /// </summary>
        public static bool Set(this Parameter p, object o)
        {
            // Read-only parameters are refused before any cast is attempted.
            if (p.IsReadOnly)
            {
                return false;
            }
            // A value of the wrong boxed type makes the cast throw. The catch reports it and
            // returns whatever ShowRevitParameterError returns.
            try
            {
                switch (p.StorageType)
                {
                    case StorageType.None:
                        return false;
                    case StorageType.Integer:
                        // Unboxing needs the exact type, so a boxed long or short fails this cast
                        // even when the number fits in an int.
                        return p.Set((int)o);
                    case StorageType.Double:
                        return p.Set((double)o);
                    case StorageType.String:
                        return p.Set(o.ToString());
                    case StorageType.ElementId:

                        //That is a specific logic we had to put on our code, where Revit API doesn't help us, but lead us to errors
                        //Because of that we have to consider in our code that we can have other parameters as Element Id
                        //This will mainly help on parameter import/export

                        //At least until returned API throws same type of exception (InvalidStorageTypeException)
                        //https://forums.autodesk.com/t5/revit-api-forum/parameter-set-elementid-bug/td-p/11808300
                        return o is ElementId
                            ? p.Set((ElementId)o)
                            : p.Set(((int)o).ToElementId());
                }
                return false;
            }
            catch (Exception)
            {
                //Could not allocate parameter for current element. FamilyParameter = null, for FamilyType
                //return the fixed message otherwise users would see Revit API message. This message can be changed by Revit as it is not
                //handles as an exception but a validation happening under the hood in the library
                return UIUtil.ShowRevitParameterError(p, o);
            }
        }

        /// <summary>
        /// The value is read from oldParameter by newParam's storage type, so both need the same
        /// storage type. For None the value stays null and Set(object) returns false.
        /// </summary>
        public static bool Set(this Parameter newParam, Parameter oldParameter)
        {
            object value = null;
            switch (newParam.StorageType)
            {
                case StorageType.Integer:
                    value = oldParameter.AsInteger();
                    break;
                case StorageType.Double:
                    value = oldParameter.AsDouble();
                    break;
                case StorageType.String:
                    value = oldParameter.AsString() ?? string.Empty;
                    break;
                case StorageType.ElementId:
                    value = oldParameter.AsElementId();
                    break;
            }
            try
            {
                return newParam.Set(value);
            }
            catch (Exception e)
            {
                UIUtil.ShowRevitDialogExceptionError(e);
                return false;
            }
        }

        /// <summary>
        /// Wraps the int id, then searches the element and after that its type.
        /// </summary>
        public static Parameter GetParameterById(this Element e, int elementId)
        {
            var CYROREXElementId = ToEvraVioElementId(elementId);
            return e.GetParameterById(CYROREXElementId.ToElementId());
        }

        public static EvraVioElementId ToEvraVioElementId(int id)
        {
            return new EvraVioElementId(id);
        }

        public static ElementId ToElementId(this EvraVioElementId id)
        {
            return new ElementId((long)id.Id);
        }

        /// <summary>
        /// Instance parameters win. The type is searched only when the element has no parameter
        /// with that id. Returns null when neither has it or the element has no type.
        /// </summary>
        public static Parameter GetParameterById(this Element e, ElementId elementId)
        {
            Parameter elementParameter = e.Parameters.Cast<Parameter>().FirstOrDefault(p => p.Id.Equals(elementId));

            if (elementParameter is null)
            {
                Element elementType = e.Document.GetElement(e.GetTypeId());
                if (elementType is null)
                {
                    return null;
                }
                elementParameter = elementType.Parameters.Cast<Parameter>().FirstOrDefault(p => p.Id.Equals(elementId));
            }

            return elementParameter;
        }
    }
}
