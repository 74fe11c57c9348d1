/*
 * Renders a Revit Parameter's value as text according to its storage type, and returns the literal
 * "null" when the parameter itself is null.
 */
using System;
using Autodesk.Revit.DB;

namespace EvraVio.CYROREX.Core.Parameters
{
    public static class ParameterUtil
    {
        public static String ParameterToString(this Parameter p)
        {
            String s = "null";

            if (null != p)
            {
                switch (p.StorageType)
                {
                    case StorageType.None:
                        s = "none";
                        break;
                    case StorageType.Integer:
                        s = p.AsInteger().ToString();
                        break;
                    case StorageType.Double:
                        // Keeps at most four decimals and drops trailing zeros, using the current
                        // culture: 2.5 gives "2.5" and 1.234567 gives "1.2346".
                        s = p.AsDouble().ToString("0.####");
                        break;
                    case StorageType.String:
                        s = p.AsString();
                        break;
                    case StorageType.ElementId:
                        // Element ids go through AsValueString, the display text Revit derives,
                        // rather than the raw id number.
                        s = p.AsValueString();
                        break;
                }
            }

            return s;
        }
    }
}
