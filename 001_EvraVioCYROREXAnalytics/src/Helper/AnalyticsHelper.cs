using System;

namespace EvraVio.CYROREX.Analytics.Helper
{
    public static class AnalyticsHelper
    {
        // Método para limitar la longitud de una cadena
        public static string TrimErrorAndGetLine(this string value)
        {
            // A null value makes the first Replace throw, and the empty catch then returns null
            // from the final return.
            try
            {
                // Primero reemplazamos valores específicos
                value = value.Replace("EvraVio.CYROREX.", "");                               
                value = value.Replace("Revit.Commands.Sheets", "");                
                value = value.Replace("Autodesk.Revit.DB.", "");
                value = value.Replace("Revit.Commands.Views.CreateLegendsByCategoryCommand.Execute(Document doc, ISDWTaskSettings", ":wwer:");
                value = value.Replace("Revit.Commands.Views.CreateViewsByCategoryCommand.Execute(Document doc, ISDWTaskSettings", ":avvt:");
                value = value.Replace("Revit.Commands.Views.CreateViewsByLevelCommand.Execute(Document doc, ISDWTaskSettings", ":ba124:");
                value = value.Replace("Revit.Commands.Views.CreateViewsByRoomCommand.Execute(Document doc, ISDWTaskSettings", ":12ynml:");
                value = value.Replace("Revit.Commands.Views.CreateViewsByScopeBoxCommand.Execute(Document doc, ISDWTaskSettings", ":73ban:");
                value = value.Replace("Revit.Commands.Sheets.SheetCreationCommand.Execute(Document doc, ISDWTaskSettings", ":93kc:");
                value = value.Replace("Revit.Commands.Sheets.SheetPackCommand.Execute(Document doc, ISDWTaskSettings", ":loll:");
                value = value.Replace("Revit.Commands.Sheets.SheetImportCommand.Execute(Document doc, ISDWTaskSettings", ":1jnv:");
                value = value.Replace("Revit.Commands.Tags.TagViewsByCategoryCommand.Execute(Document doc, ISDWTaskSettings", ":basd9:");
                value = value.Replace("Revit.Commands.Dimensions.DimensionViewsByCategoryCommand.Execute(Document doc, ISDWTaskSettings taskSettings, List`1 cyrorexElementUnits, Action`1 updat", ":oeiu:");


                // Reemplazar textos comunes en errores con abreviaturas
                value = value.Replace("Referencia a objeto no establecida como instancia de un objeto", "nullObject");  // NullReferenceException (español)
                value = value.Replace("Object reference not set to an instance of an object", "nullObject");          // NullReferenceException (inglés)
                value = value.Replace("The given key was not present in the dictionary", "keyNotFound");              // KeyNotFoundException
                value = value.Replace("System.ThrowHelper.ThrowKeyNotFoundExce", "keyNotFound");                      // Variante de KeyNotFoundException
                value = value.Replace("Index was out of range. Must be non-negative and less than the size of the collection", "indexout"); // ArgumentOutOfRangeException (inglés)
                value = value.Replace("El índice estaba fuera del intervalo. Debe ser un valor no negativo e inferior al tamaño de", "indexout");  // ArgumentOutOfRangeException (español)
                value = value.Replace("The referenced object is not valid, possibly because it has been deleted from the database, o", "objnonvalid"); 
                

                // Extraer el número de línea del stack trace (búsqueda completa)
                string lineNumber = ExtractLineNumberFromStackTrace(value);

                // Si el valor tiene más de 98 caracteres
                if (value.Length > 98)
                {
                    // Si encontramos un número de línea, lo añadimos
                    if (!string.IsNullOrEmpty(lineNumber))
                    {
                        // Calculamos la longitud máxima del mensaje
                        int maxLength = 98 - lineNumber.Length - 1; // 1 para el espacio
                        // This needs lineNumber shorter than 87 characters. Otherwise the message
                        // is cut to 98 and the line number is lost. Example: a 150-character value
                        // with ":L123" gives maxLength 92, then 92 + 1 + 5 = 98.
                        if (maxLength > 10) // Mínimo 10 caracteres para el mensaje
                        {
                            // Sin ellipsis, simplemente truncar
                            return value.Substring(0, maxLength) + " " + lineNumber;
                        }
                    }
                    // Sin número de línea o sin espacio suficiente, simplemente truncar
                    return value.Substring(0, 98);
                }
                else
                {
                    // Si el valor es corto y tenemos número de línea, añadirlo si cabe
                    if (!string.IsNullOrEmpty(lineNumber))
                    {
                        // Short values keep their full text when the line number fits. Example: 60
                        // characters plus " :L45" gives 64.
                        string combined = value + " " + lineNumber;
                        if (combined.Length <= 98)
                        {
                            return combined;
                        }
                        // Si no cabe, truncar el valor original
                        int maxLength = 98 - lineNumber.Length - 1;
                        // This is reached when the value is 98 or less but adding the line number
                        // overflows. Example: 96 characters with ":L123" is cut to 92 and then
                        // gets " :L123".
                        if (maxLength > 10)
                        {
                            return value.Substring(0, maxLength) + " " + lineNumber;
                        }
                    }
                }
            }
            catch (Exception)
            {
                // En caso de error, devolver el valor original
            }

            // This returns the text unchanged when it is 98 or less and has no line number, when
            // the line number cannot fit, or when a step threw.
            return value; // Si no es mayor a 98, devolvemos el valor original
        }

        // Método auxiliar para extraer números de línea del stack trace
        private static string ExtractLineNumberFromStackTrace(string stackTrace)
        {
            try
            {
                // This returns null for both null and empty input, so the caller appends nothing.
                if (string.IsNullOrEmpty(stackTrace))
                {
                    return null;
                }

                // Búsqueda 1: ":line 123" personalizado
                var lineMatch = System.Text.RegularExpressions.Regex.Match(
                    stackTrace,
                    @":line\s+(\d+)"
                );

                // The patterns run in order and the first success wins. Each one is looser than
                // the one before it.
                if (lineMatch.Success)
                {
                    // Results are always ":L" plus the captured digits, so the suffix format stays
                    // the same whichever pattern matched.
                    return ":L" + lineMatch.Groups[1].Value;
                }

                // Búsqueda 2: Stack trace estándar ".cs:line 123" o "in ...cs:line 123"
                var csMatch = System.Text.RegularExpressions.Regex.Match(
                    stackTrace,
                    @"at\s+[^)]+\)\s+in\s+[^:]+:line\s+(\d+)"
                );

                // This matches the "at Method(...) in path:line N" frame shape. The path may not
                // contain a colon.
                if (csMatch.Success)
                {
                    return ":L" + csMatch.Groups[1].Value;
                }

                // Búsqueda 3: Cualquier archivo .cs:número
                var fileMatch = System.Text.RegularExpressions.Regex.Match(
                    stackTrace,
                    @"\.cs:(\d+)"
                );

                // This covers "file.cs:123" with no "line" keyword.
                if (fileMatch.Success)
                {
                    return ":L" + fileMatch.Groups[1].Value;
                }

                // Búsqueda 4: Cualquier "line" o "Line" seguido de número (fallback final)
                var anyLineMatch = System.Text.RegularExpressions.Regex.Match(
                    stackTrace,
                    @"(?:line|Line)[\s:]+(\d+)",
                    System.Text.RegularExpressions.RegexOptions.IgnoreCase
                );

                // This is the loosest fallback. It can pick up any "line" followed by digits, not
                // only a stack-frame number.
                if (anyLineMatch.Success)
                {
                    return ":L" + anyLineMatch.Groups[1].Value;
                }
            }
            catch (Exception)
            {
                // Si falla la regex, no añadir información de línea
            }

            return null;
        }

    }
}
