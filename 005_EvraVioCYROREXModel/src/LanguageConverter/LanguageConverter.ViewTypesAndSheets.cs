/*
 * Returns fixed, translated display labels for view types, sheets, assembly documentation views,
 * schedules, sheet parameters and dialog buttons. Every public static method switches over a
 * LanguageType and returns a string literal for each of the eight languages it lists. Any value
 * without a case falls through to English text after the switch. Most methods read
 * CYROREXState.Instance.UILanguage directly. The view-type methods instead take an optional
 * language that overrides it, and the two button methods return the caller's own English text. No
 * state is stored and no method calls another, so calls can be made in any order.
 */
using EvraVio.CYROREX.Model.Enums;

namespace EvraVio.CYROREX.Model.LanguageConverter;

public static partial class LanguageConverter
{
    /// <summary>
    /// Label for the sheets category. Every method below has this shape: the switch has no default
    /// branch, and the return after it acts as one. Any LanguageType value without a case, NotSet
    /// included, therefore gets the English text.
    /// </summary>
    public static string SheetsString()
    {
        // The UI language is read on every call and the result is never cached, so a language
        // change in CYROREXState shows up on the next call.
        switch (CYROREXState.Instance.UILanguage)
        {
            // English_USA and English_GB are separate cases that return the same text. Changing
            // the English wording means editing both cases and the fallback return at the end of
            // the method.
            case LanguageType.English_USA:
                return "Sheets";
            case LanguageType.German:
                return "Pläne";
            case LanguageType.Spanish:
                return "Planos";
            case LanguageType.French:
                return "Feuilles";
            case LanguageType.Italian:
                return "Tavole";
            case LanguageType.Brazilian_Portuguese:
                return "Folhas";
            case LanguageType.English_GB:
                return "Sheets";
            case LanguageType.Polish:
                return "Arkusze";
        }

        // Worked case: with UILanguage set to Polish the switch returns "Arkusze". With NotSet no
        // case matches, so this line returns "Sheets".
        return "Sheets";
    }

    /// <summary>
    /// Label for the option that avoids duplicate views. It takes no argument, so a caller cannot
    /// ask for a language other than the current UI language.
    /// </summary>
    public static string AvoidDuplicateViews()
    {
        // Same lookup as SheetsString. For example, Italian returns "Evita viste duplicate".
        switch (CYROREXState.Instance.UILanguage)
        {
            case LanguageType.English_USA:
                return "Avoid Duplicate Views";
            case LanguageType.German:
                return "Doppelte Ansichten vermeiden";
            case LanguageType.Spanish:
                return "Evitar vistas duplicadas";
            case LanguageType.French:
                return "Éviter les vues en double";
            case LanguageType.Italian:
                return "Evita viste duplicate";
            case LanguageType.Brazilian_Portuguese:
                return "Evitar vistas duplicadas";
            case LanguageType.English_GB:
                return "Avoid Duplicate Views";
            case LanguageType.Polish:
                return "Unikaj duplikatów widoków";
        }

        // Reached only for a UILanguage value that has no case above.
        return "Avoid Duplicate Views";
    }

    /// <summary>
    /// Counterpart of AvoidDuplicateViews for sheets. The two are independent switches, so a
    /// wording change in one is not carried into the other.
    /// </summary>
    public static string AvoidDuplicateSheets()
    {
        // Example: French returns "Éviter les feuilles en double" and Polish returns "Unikaj
        // duplikatów arkuszy".
        switch (CYROREXState.Instance.UILanguage)
        {
            case LanguageType.English_USA:
                return "Avoid Duplicate Sheets";
            case LanguageType.German:
                return "Doppelte Pläne vermeiden";
            case LanguageType.Spanish:
                return "Evitar planos duplicados";
            case LanguageType.French:
                return "Éviter les feuilles en double";
            case LanguageType.Italian:
                return "Evita tavole duplicate";
            case LanguageType.Brazilian_Portuguese:
                return "Evitar folhas duplicadas";
            case LanguageType.English_GB:
                return "Avoid Duplicate Sheets";
            case LanguageType.Polish:
                return "Unikaj duplikatów arkuszy";
        }

        return "Avoid Duplicate Sheets";
    }

    /// <summary>
    /// Label for creating a sheet inside an assembly. It has the same shape as the methods above,
    /// with no parameter and the UI language read on each call.
    /// </summary>
    public static string CreateSheetInsideAssembly()
    {
        // Example: Brazilian_Portuguese returns "Criar folha dentro da montagem" and Spanish
        // returns "Crear plano dentro del ensamblaje".
        switch (CYROREXState.Instance.UILanguage)
        {
            case LanguageType.English_USA:
                return "Create Sheet Inside Assembly";
            case LanguageType.German:
                return "Blatt innerhalb der Baugruppe erstellen";
            case LanguageType.Spanish:
                return "Crear plano dentro del ensamblaje";
            case LanguageType.French:
                return "Créer une feuille dans l'assemblage";
            case LanguageType.Italian:
                return "Crea tavola all'interno dell'assemblaggio";
            case LanguageType.Brazilian_Portuguese:
                return "Criar folha dentro da montagem";
            case LanguageType.English_GB:
                return "Create Sheet Inside Assembly";
            case LanguageType.Polish:
                return "Utwórz arkusz wewnątrz zespołu";
        }

        return "Create Sheet Inside Assembly";
    }

    /// <summary>
    /// Caption for a finish button. Unlike the other methods, the English text comes from the
    /// caller: both English cases and the fallback return englishFinish unchanged. Every other
    /// listed language returns its own literal and ignores the argument.
    /// </summary>
    public static string ConvertFinishButtonString(string englishFinish)
    {
        switch (CYROREXState.Instance.UILanguage)
        {
            // Example: with English_USA and an englishFinish of "Finish", the result is "Finish".
            // With German the result is "Fertig stellen" whatever was passed. The argument, null
            // or not, is returned as is only on the English and fallback paths.
            case LanguageType.English_USA:
                return englishFinish;

            case LanguageType.German:
                return "Fertig stellen";

            case LanguageType.Spanish:
                return "Finalizar";

            case LanguageType.French:
                return "Terminer";

            case LanguageType.Italian:
                return "Termina";

            case LanguageType.Brazilian_Portuguese:
                return "Concluir";

            case LanguageType.English_GB:
                return englishFinish;

            case LanguageType.Polish:
                return "Zakończ";
        }

        // Values without a case, such as NotSet, also get the caller's text back, so the button
        // keeps the English caption it was given.
        return englishFinish;
    }

    /// <summary>
    /// Same pattern as ConvertFinishButtonString, for a cancel caption. englishCancel passes
    /// through for both English cases and for unmatched values, and is ignored for the other six
    /// languages.
    /// </summary>
    public static string ConvertCancelButtonString(string englishCancel)
    {
        switch (CYROREXState.Instance.UILanguage)
        {
            case LanguageType.English_USA:
                return englishCancel;

            case LanguageType.German:
                return "Abbrechen";

            // Spanish and Brazilian_Portuguese return the same word but stay separate cases, so
            // either can be changed without affecting the other.
            case LanguageType.Spanish:
                return "Cancelar";

            case LanguageType.French:
                return "Annuler";

            case LanguageType.Italian:
                return "Annulla";

            case LanguageType.Brazilian_Portuguese:
                return "Cancelar";

            case LanguageType.English_GB:
                return englishCancel;

            case LanguageType.Polish:
                return "Anuluj";
        }

        // Fallback: a UILanguage with no case returns the caller's englishCancel rather than a
        // literal.
        return englishCancel;
    }

    /// <summary>
    /// The optional parameter lets a caller name the language explicitly instead of using the UI
    /// setting. NotSet, the default, means "use CYROREXState's UI language". Any other value is used
    /// even if it differs from the UI language, so one call can get a label in a language the user
    /// is not seeing.
    /// </summary>
    public static string FloorPlanString(LanguageType revitLanguage = LanguageType.NotSet)
    {
        // The conditional operator resolves the language before the switch runs. Example: with
        // UILanguage French, FloorPlanString() returns "Plan d'étage", while
        // FloorPlanString(LanguageType.German) returns "Grundriss". When an explicit value is
        // passed, CYROREXState.Instance is not evaluated at all, because only the chosen branch of
        // the conditional runs.
        switch (revitLanguage == LanguageType.NotSet ? CYROREXState.Instance.UILanguage : revitLanguage)
        {
            case LanguageType.English_USA:
                return "Floor Plan";
            case LanguageType.German:
                return "Grundriss";
            case LanguageType.Spanish:
                return "Plano de planta";
            case LanguageType.French:
                return "Plan d'étage";
            case LanguageType.Italian:
                return "Pianta del pavimento";
            case LanguageType.Brazilian_Portuguese:
                return "Planta de piso";
            case LanguageType.English_GB:
                return "Floor Plan";
            case LanguageType.Polish:
                return "Rzut";
        }

        // A NotSet argument is swapped for the UI language first, so this line is reached only
        // when that resolved value has no case, for example when UILanguage is itself NotSet.
        return "Floor Plan";
    }

    /// <summary>
    /// Label for structural plan views, with the same language resolution as FloorPlanString: an
    /// explicit argument wins, and NotSet defers to the UI language.
    /// </summary>
    public static string StructuralPlanString(LanguageType revitLanguage = LanguageType.NotSet)
    {
        // Example: StructuralPlanString(LanguageType.Polish) returns "Rzut konstrukcyjny" whatever
        // the UI language is. With no argument and a Spanish UI, it returns "Plano estructural".
        switch (revitLanguage == LanguageType.NotSet ? CYROREXState.Instance.UILanguage : revitLanguage)
        {
            case LanguageType.English_USA:
                return "Structural Plan";
            case LanguageType.German:
                return "Tragwerksplan";
            case LanguageType.Spanish:
                return "Plano estructural";
            case LanguageType.French:
                return "Plan de structure";
            case LanguageType.Italian:
                return "Pianta strutturale";
            case LanguageType.Brazilian_Portuguese:
                return "Planta estrutural";
            case LanguageType.English_GB:
                return "Structural Plan";
            case LanguageType.Polish:
                return "Rzut konstrukcyjny";
        }

        return "Structural Plan";
    }

    /// <summary>
    /// Label for area plan views. It takes the same optional override.
    /// </summary>
    public static string AreaPlanString(LanguageType revitLanguage = LanguageType.NotSet)
    {
        // Example: AreaPlanString(LanguageType.Spanish) returns "Plano de área". With no argument
        // and an Italian UI, it returns "Pianta delle aree".
        switch (revitLanguage == LanguageType.NotSet ? CYROREXState.Instance.UILanguage : revitLanguage)
        {
            case LanguageType.English_USA:
                return "Area Plan";
            case LanguageType.German:
                return "Flächenplan";
            case LanguageType.Spanish:
                return "Plano de área";
            case LanguageType.French:
                return "Plan de surface";
            case LanguageType.Italian:
                return "Pianta delle aree";
            case LanguageType.Brazilian_Portuguese:
                return "Planta de área";
            case LanguageType.English_GB:
                return "Area Plan";
            case LanguageType.Polish:
                return "Rzut powierzchni";
        }

        return "Area Plan";
    }

    /// <summary>
    /// Label for elevation views. The assembly elevation methods further down keep their own
    /// literals and do not call this method, so changing this text leaves them untouched.
    /// </summary>
    public static string ElevationString(LanguageType revitLanguage = LanguageType.NotSet)
    {
        // Example: ElevationString(LanguageType.Italian) returns "Prospetto". With no argument and
        // a German UI, it returns "Ansicht".
        switch (revitLanguage == LanguageType.NotSet ? CYROREXState.Instance.UILanguage : revitLanguage)
        {
            case LanguageType.English_USA:
                return "Elevation";
            case LanguageType.German:
                return "Ansicht";
            case LanguageType.Spanish:
                return "Alzado";
            case LanguageType.French:
                return "Elévation";
            case LanguageType.Italian:
                return "Prospetto";
            case LanguageType.Brazilian_Portuguese:
                return "Elevação";
            case LanguageType.English_GB:
                return "Elevation";
            case LanguageType.Polish:
                return "Elewacja";
        }

        return "Elevation";
    }

    /// <summary>
    /// Label for section views. AssemblySectionAString and AssemblySectionBString use the same word
    /// in their literals but do not derive them from this method.
    /// </summary>
    public static string SectionString(LanguageType revitLanguage = LanguageType.NotSet)
    {
        // Example: SectionString(LanguageType.French) returns "Coupe" and
        // SectionString(LanguageType.Brazilian_Portuguese) returns "Corte".
        switch (revitLanguage == LanguageType.NotSet ? CYROREXState.Instance.UILanguage : revitLanguage)
        {
            case LanguageType.English_USA:
                return "Section";
            case LanguageType.German:
                return "Schnitt";
            case LanguageType.Spanish:
                return "Sección";
            case LanguageType.French:
                return "Coupe";
            case LanguageType.Italian:
                return "Sezione";
            case LanguageType.Brazilian_Portuguese:
                return "Corte";
            case LanguageType.English_GB:
                return "Section";
            case LanguageType.Polish:
                return "Przekrój";
        }

        return "Section";
    }

    /// <summary>
    /// Label for ceiling plan views. It accepts the same optional language override as the other
    /// view-type methods.
    /// </summary>
    public static string CeilingPlanString(LanguageType revitLanguage = LanguageType.NotSet)
    {
        // Example: CeilingPlanString(LanguageType.German) returns "Deckenplan". With no argument
        // and a Polish UI, it returns "Odwrócony rzut stropu".
        switch (revitLanguage == LanguageType.NotSet ? CYROREXState.Instance.UILanguage : revitLanguage)
        {
            case LanguageType.English_USA:
                return "Ceiling Plan";
            case LanguageType.German:
                return "Deckenplan";
            case LanguageType.Spanish:
                return "Plano de techo reflejado";
            case LanguageType.French:
                return "Plan de faux-plafond";
            case LanguageType.Italian:
                return "Pianta del controsoffitto";
            case LanguageType.Brazilian_Portuguese:
                return "Planta de forro";
            case LanguageType.English_GB:
                return "Ceiling Plan";
            case LanguageType.Polish:
                return "Odwrócony rzut stropu";
        }

        return "Ceiling Plan";
    }

    /// <summary>
    /// Label for drafting views, with the same override rule as the other view-type methods.
    /// </summary>
    public static string DraftingViewString(LanguageType revitLanguage = LanguageType.NotSet)
    {
        switch (revitLanguage == LanguageType.NotSet ? CYROREXState.Instance.UILanguage : revitLanguage)
        {
            // The two English cases are stacked so they share one return. This behaves exactly
            // like the separate English cases in the earlier methods and keeps a single English
            // literal inside the switch.
            case LanguageType.English_USA:
            case LanguageType.English_GB:
                return "Drafting View";
            case LanguageType.German:
                return "Zeichenansicht";
            case LanguageType.Spanish:
                return "Vista de diseño";
            case LanguageType.French:
                return "Vue de dessin";
            case LanguageType.Italian:
                return "Vista di disegno";
            case LanguageType.Brazilian_Portuguese:
                return "Vista de desenho";
            case LanguageType.Polish:
                return "Widok kreślarski";
        }

        // The English literal still appears a second time here for unmatched values, so an English
        // wording change must touch both places.
        return "Drafting View";
    }

    /// <summary>
    /// Label for rendering views. The English text is "Rendering" rather than the method's own
    /// name, so callers get that exact wording.
    /// </summary>
    public static string RenderString(LanguageType revitLanguage = LanguageType.NotSet)
    {
        // Example: RenderString(LanguageType.French) returns "Rendu". With no argument and a
        // Spanish UI, it returns "Renderización".
        switch (revitLanguage == LanguageType.NotSet ? CYROREXState.Instance.UILanguage : revitLanguage)
        {
            case LanguageType.English_USA:
            case LanguageType.English_GB:
                return "Rendering";
            case LanguageType.German:
                return "Rendering von";
            case LanguageType.Spanish:
                return "Renderización";
            case LanguageType.French:
                return "Rendu";
            case LanguageType.Italian:
                return "Rendering di";
            case LanguageType.Brazilian_Portuguese:
                return "Renderizando";
            case LanguageType.Polish:
                return "Renderowanie";
        }

        return "Rendering";
    }

    /// <summary>
    /// Label for detail views, resolved with the same explicit-argument-or-UI-language rule.
    /// </summary>
    public static string DetailViewString(LanguageType revitLanguage = LanguageType.NotSet)
    {
        // Example: DetailViewString(LanguageType.German) returns "Detailansicht" and
        // DetailViewString(LanguageType.Polish) returns "Widok szczegółu".
        switch (revitLanguage == LanguageType.NotSet ? CYROREXState.Instance.UILanguage : revitLanguage)
        {
            case LanguageType.English_USA:
            case LanguageType.English_GB:
                return "Detail View";
            case LanguageType.German:
                return "Detailansicht";
            case LanguageType.Spanish:
                return "Vista de detalle";
            case LanguageType.French:
                return "Vues de détail";
            case LanguageType.Italian:
                return "Viste di dettaglio";
            case LanguageType.Brazilian_Portuguese:
                return "Vista detalhada";
            case LanguageType.Polish:
                return "Widok szczegółu";
        }

        return "Detail View";
    }

    /// <summary>
    /// Label for 3D views, with the same optional override as the other view-type methods.
    /// </summary>
    public static string ThreeDViewString(LanguageType revitLanguage = LanguageType.NotSet)
    {
        // Spanish, Italian and Brazilian_Portuguese all return "Vista 3D" from separate cases.
        // Changing one of them does not change the others.
        switch (revitLanguage == LanguageType.NotSet ? CYROREXState.Instance.UILanguage : revitLanguage)
        {
            case LanguageType.English_USA:
            case LanguageType.English_GB:
                return "3D View";
            case LanguageType.German:
                return "3D-Ansicht";
            case LanguageType.Spanish:
                return "Vista 3D";
            case LanguageType.French:
                return "Vue 3D";
            case LanguageType.Italian:
                return "Vista 3D";
            case LanguageType.Brazilian_Portuguese:
                return "Vista 3D";
            case LanguageType.Polish:
                return "widoku 3D";
        }

        return "3D View";
    }

    /// <summary>
    /// Label for schedule views. The English text matches the word used in the English assembly
    /// schedule labels below, but those are separate literals.
    /// </summary>
    public static string ScheduleString(LanguageType revitLanguage = LanguageType.NotSet)
    {
        // Example: ScheduleString(LanguageType.French) returns "Nomenclature" and
        // ScheduleString(LanguageType.Italian) returns "Abaco".
        switch (revitLanguage == LanguageType.NotSet ? CYROREXState.Instance.UILanguage : revitLanguage)
        {
            case LanguageType.English_USA:
            case LanguageType.English_GB:
                return "Schedule";
            case LanguageType.German:
                return "Bauteilliste";
            case LanguageType.Spanish:
                return "Tabla de planificación";
            case LanguageType.French:
                return "Nomenclature";
            case LanguageType.Italian:
                return "Abaco";
            case LanguageType.Brazilian_Portuguese:
                return "Tabela";
            case LanguageType.Polish:
                return "Zestawienie";
        }

        return "Schedule";
    }

    /// <summary>
    /// Label for legend views. It is the last method that accepts an optional language argument.
    /// </summary>
    public static string LegendString(LanguageType revitLanguage = LanguageType.NotSet)
    {
        // Italian, Brazilian_Portuguese and Polish all return "Legenda", each from its own case.
        switch (revitLanguage == LanguageType.NotSet ? CYROREXState.Instance.UILanguage : revitLanguage)
        {
            case LanguageType.English_USA:
                return "Legend";
            case LanguageType.German:
                return "Legende";
            case LanguageType.Spanish:
                return "Leyenda";
            case LanguageType.French:
                return "Légende";
            case LanguageType.Italian:
                return "Legenda";
            case LanguageType.Brazilian_Portuguese:
                return "Legenda";
            case LanguageType.English_GB:
                return "Legend";
            case LanguageType.Polish:
                return "Legenda";
        }

        return "Legend";
    }

    // Assembly Documentation String Methods
    public static string AssemblySectionAString()
    {
        // The assembly methods take no language argument, unlike the view-type methods above, so
        // they always follow the UI language. Example: with German this returns "Schnitt A".
        switch (CYROREXState.Instance.UILanguage)
        {
            case LanguageType.English_USA:
                return "Section A";
            case LanguageType.German:
                return "Schnitt A";
            case LanguageType.Spanish:
                return "Sección A";
            case LanguageType.French:
                return "Coupe A";
            case LanguageType.Italian:
                return "Sezione A";
            case LanguageType.Brazilian_Portuguese:
                return "Corte A";
            case LanguageType.English_GB:
                return "Section A";
            case LanguageType.Polish:
                return "Przekrój A";
        }

        return "Section A";
    }

    public static string AssemblySectionBString()
    {
        // Pairs with AssemblySectionAString. In every language only the trailing letter differs,
        // for example "Corte B" for Brazilian_Portuguese.
        switch (CYROREXState.Instance.UILanguage)
        {
            case LanguageType.English_USA:
                return "Section B";
            case LanguageType.German:
                return "Schnitt B";
            case LanguageType.Spanish:
                return "Sección B";
            case LanguageType.French:
                return "Coupe B";
            case LanguageType.Italian:
                return "Sezione B";
            case LanguageType.Brazilian_Portuguese:
                return "Corte B";
            case LanguageType.English_GB:
                return "Section B";
            case LanguageType.Polish:
                return "Przekrój B";
        }

        return "Section B";
    }

    public static string AssemblyElevationTopString()
    {
        // One of six direction labels (Top, Bottom, Left, Right, Front, Back). Each is a separate
        // method with its own switch and its own fallback. Example: Spanish returns "Alzado
        // Superior".
        switch (CYROREXState.Instance.UILanguage)
        {
            case LanguageType.English_USA:
                return "Elevation Top";
            case LanguageType.German:
                return "Ansicht Oben";
            case LanguageType.Spanish:
                return "Alzado Superior";
            case LanguageType.French:
                return "Élévation Haut";
            case LanguageType.Italian:
                return "Prospetto Alto";
            case LanguageType.Brazilian_Portuguese:
                return "Elevação Superior";
            case LanguageType.English_GB:
                return "Elevation Top";
            case LanguageType.Polish:
                return "Elewacja Góra";
        }

        return "Elevation Top";
    }

    public static string AssemblyElevationBottomString()
    {
        // Bottom counterpart of AssemblyElevationTopString. Example: Italian returns "Prospetto
        // Basso".
        switch (CYROREXState.Instance.UILanguage)
        {
            case LanguageType.English_USA:
                return "Elevation Bottom";
            case LanguageType.German:
                return "Ansicht Unten";
            case LanguageType.Spanish:
                return "Alzado Inferior";
            case LanguageType.French:
                return "Élévation Bas";
            case LanguageType.Italian:
                return "Prospetto Basso";
            case LanguageType.Brazilian_Portuguese:
                return "Elevação Inferior";
            case LanguageType.English_GB:
                return "Elevation Bottom";
            case LanguageType.Polish:
                return "Elewacja Dół";
        }

        return "Elevation Bottom";
    }

    public static string AssemblyElevationLeftString()
    {
        // Left direction label. Example: French returns "Élévation Gauche".
        switch (CYROREXState.Instance.UILanguage)
        {
            case LanguageType.English_USA:
                return "Elevation Left";
            case LanguageType.German:
                return "Ansicht Links";
            case LanguageType.Spanish:
                return "Alzado Izquierdo";
            case LanguageType.French:
                return "Élévation Gauche";
            case LanguageType.Italian:
                return "Prospetto Sinistra";
            case LanguageType.Brazilian_Portuguese:
                return "Elevação Esquerda";
            case LanguageType.English_GB:
                return "Elevation Left";
            case LanguageType.Polish:
                return "Elewacja Lewo";
        }

        return "Elevation Left";
    }

    public static string AssemblyElevationRightString()
    {
        // Right direction label. Example: Polish returns "Elewacja Prawo".
        switch (CYROREXState.Instance.UILanguage)
        {
            case LanguageType.English_USA:
                return "Elevation Right";
            case LanguageType.German:
                return "Ansicht Rechts";
            case LanguageType.Spanish:
                return "Alzado Derecho";
            case LanguageType.French:
                return "Élévation Droite";
            case LanguageType.Italian:
                return "Prospetto Destra";
            case LanguageType.Brazilian_Portuguese:
                return "Elevação Direita";
            case LanguageType.English_GB:
                return "Elevation Right";
            case LanguageType.Polish:
                return "Elewacja Prawo";
        }

        return "Elevation Right";
    }

    public static string AssemblyElevationFrontString()
    {
        // Front direction label. Example: German returns "Ansicht Vorne".
        switch (CYROREXState.Instance.UILanguage)
        {
            case LanguageType.English_USA:
                return "Elevation Front";
            case LanguageType.German:
                return "Ansicht Vorne";
            case LanguageType.Spanish:
                return "Alzado Frontal";
            case LanguageType.French:
                return "Élévation Avant";
            case LanguageType.Italian:
                return "Prospetto Frontale";
            case LanguageType.Brazilian_Portuguese:
                return "Elevação Frontal";
            case LanguageType.English_GB:
                return "Elevation Front";
            case LanguageType.Polish:
                return "Elewacja Przód";
        }

        return "Elevation Front";
    }

    public static string AssemblyElevationBackString()
    {
        // Back direction label, the last of the six. Example: Brazilian_Portuguese returns
        // "Elevação Posterior".
        switch (CYROREXState.Instance.UILanguage)
        {
            case LanguageType.English_USA:
                return "Elevation Back";
            case LanguageType.German:
                return "Ansicht Hinten";
            case LanguageType.Spanish:
                return "Alzado Posterior";
            case LanguageType.French:
                return "Élévation Arrière";
            case LanguageType.Italian:
                return "Prospetto Posteriore";
            case LanguageType.Brazilian_Portuguese:
                return "Elevação Posterior";
            case LanguageType.English_GB:
                return "Elevation Back";
            case LanguageType.Polish:
                return "Elewacja Tył";
        }

        return "Elevation Back";
    }

    /// <summary>
    /// Label for the assembly part list schedule. Both English variants share one stacked case.
    /// </summary>
    public static string AssemblyPartListString()
    {
        // Example: with an Italian UI this returns "Abaco Elenco Parti". Any unmatched value falls
        // through to "Part List Schedule".
        switch (CYROREXState.Instance.UILanguage)
        {
            case LanguageType.English_USA:
            case LanguageType.English_GB:
                return "Part List Schedule";
            case LanguageType.German:
                return "Stückliste (Bauteilliste)";
            case LanguageType.Spanish:
                return "Tabla de Lista de Piezas";
            case LanguageType.French:
                return "Nomenclature de Liste des Pièces";
            case LanguageType.Italian:
                return "Abaco Elenco Parti";
            case LanguageType.Brazilian_Portuguese:
                return "Tabela de Lista de Peças";
            case LanguageType.Polish:
                return "Zestawienie Listy Części";
        }

        return "Part List Schedule";
    }

    /// <summary>
    /// Label for the assembly material takeoff schedule, with the same shape as
    /// AssemblyPartListString.
    /// </summary>
    public static string AssemblyMaterialTakeOffString()
    {
        // Example: Spanish returns "Tabla de Levantamiento de Materiales" and French returns
        // "Nomenclature de Relevé de Matériaux".
        switch (CYROREXState.Instance.UILanguage)
        {
            case LanguageType.English_USA:
            case LanguageType.English_GB:
                return "Material Take Off Schedule";
            case LanguageType.German:
                return "Materialabzug (Bauteilliste)";
            case LanguageType.Spanish:
                return "Tabla de Levantamiento de Materiales";
            case LanguageType.French:
                return "Nomenclature de Relevé de Matériaux";
            case LanguageType.Italian:
                return "Abaco Computo Materiali";
            case LanguageType.Brazilian_Portuguese:
                return "Tabela de Levantamento de Materiais";
            case LanguageType.Polish:
                return "Zestawienie Materiałów (Abakus)";
        }

        return "Material Take Off Schedule";
    }

    /// <summary>
    /// Label for a schedule organised by category. It reads only the UI language.
    /// </summary>
    public static string CategoryScheduleString()
    {
        // Example: Brazilian_Portuguese returns "Tabela por categoria" and German returns
        // "Kategoriebauteilliste".
        switch (CYROREXState.Instance.UILanguage)
        {
            case LanguageType.English_USA:
            case LanguageType.English_GB:
                return "Category Schedule";
            case LanguageType.German:
                return "Kategoriebauteilliste";
            case LanguageType.Spanish:
                return "Tabla de planificación por categoría";
            case LanguageType.French:
                return "Nomenclature par catégorie";
            case LanguageType.Italian:
                return "Abaco per categoria";
            case LanguageType.Brazilian_Portuguese:
                return "Tabela por categoria";
            case LanguageType.Polish:
                return "Zestawienie kategorii";
        }

        return "Category Schedule";
    }

    /// <summary>
    /// Label for configuring category schedules. It has no String suffix in its name but works like
    /// the other parameterless methods.
    /// </summary>
    public static string ConfigureCategorySchedules()
    {
        // Example: Polish returns "Konfiguruj zestawienia kategorii". A UILanguage without a case
        // gets "Configure Category Schedules".
        switch (CYROREXState.Instance.UILanguage)
        {
            case LanguageType.English_USA:
            case LanguageType.English_GB:
                return "Configure Category Schedules";
            case LanguageType.German:
                return "Kategorie-Bauteillisten konfigurieren";
            case LanguageType.Spanish:
                return "Configurar tablas por categoría";
            case LanguageType.French:
                return "Configurer les nomenclatures par catégorie";
            case LanguageType.Italian:
                return "Configura abachi per categoria";
            case LanguageType.Brazilian_Portuguese:
                return "Configurar tabelas por categoria";
            case LanguageType.Polish:
                return "Konfiguruj zestawienia kategorii";
        }

        return "Configure Category Schedules";
    }

    // Sheet related UI strings
    public static string SheetNameParameterString()
    {
        // Label for the sheet name parameter. Example: with an Italian UI this returns "Nome della
        // tavola".
        switch (CYROREXState.Instance.UILanguage)
        {
            case LanguageType.English_USA:
                return "Sheet Name";

            case LanguageType.German:
                return "Planname";

            case LanguageType.Spanish:
                return "Nombre de plano";

            case LanguageType.French:
                return "Nom de la feuille";

            case LanguageType.Italian:
                return "Nome della tavola";

            case LanguageType.Brazilian_Portuguese:
                return "Nome da folha";

            case LanguageType.English_GB:
                return "Sheet Name";

            case LanguageType.Polish:
                return "Nazwa arkusza";
        }

        return "Sheet Name";
    }

    public static string SheetNumberParameterString()
    {
        // Label for the sheet number parameter. Example: Spanish returns "Número de plano" and
        // Polish returns "Numer arkusza".
        switch (CYROREXState.Instance.UILanguage)
        {
            case LanguageType.English_USA:
                return "Sheet Number";

            case LanguageType.German:
                return "Plannummer";

            case LanguageType.Spanish:
                return "Número de plano";

            case LanguageType.French:
                return "Numéro de la feuille";

            case LanguageType.Italian:
                return "Numero della tavola";

            case LanguageType.Brazilian_Portuguese:
                return "Número da folha";

            case LanguageType.English_GB:
                return "Sheet Number";

            case LanguageType.Polish:
                return "Numer arkusza";
        }

        return "Sheet Number";
    }

    public static string StartingSheetNumberString()
    {
        // Label for the starting sheet number. Example: with a German UI this returns
        // "Anfangs-Plannummer".
        switch (CYROREXState.Instance.UILanguage)
        {
            case LanguageType.English_USA:
                return "Starting Sheet Number";

            case LanguageType.German:
                return "Anfangs-Plannummer";

            case LanguageType.Spanish:
                return "Número de plano inicial";

            case LanguageType.French:
                return "Numéro de feuille de départ";

            case LanguageType.Italian:
                return "Numero tavola iniziale";

            case LanguageType.Brazilian_Portuguese:
                return "Número da folha inicial";

            case LanguageType.English_GB:
                return "Starting Sheet Number";

            case LanguageType.Polish:
                return "Początkowy numer arkusza";
        }

        return "Starting Sheet Number";
    }

    public static string GenericTaskString()
    {
        // Label for a generic task. It follows the same UI-language lookup. Example: French
        // returns "Tâche générique".
        switch (CYROREXState.Instance.UILanguage)
        {
            case LanguageType.English_USA:
                return "Generic Task";

            case LanguageType.German:
                return "Allgemeine Aufgabe";

            case LanguageType.Spanish:
                return "Tarea genérica";

            case LanguageType.French:
                return "Tâche générique";

            case LanguageType.Italian:
                return "Attività generica";

            case LanguageType.Brazilian_Portuguese:
                return "Tarefa genérica";

            case LanguageType.English_GB:
                return "Generic Task";

            case LanguageType.Polish:
                return "Zadanie ogólne";
        }

        return "Generic Task";
    }

    public static string NumberOfSheetsString()
    {
        // Label for a count of sheets. Example: Italian returns "Numero di tavole".
        switch (CYROREXState.Instance.UILanguage)
        {
            case LanguageType.English_USA:
                return "Number of Sheets";

            case LanguageType.German:
                return "Anzahl der Pläne";

            case LanguageType.Spanish:
                return "Número de planos";

            case LanguageType.French:
                return "Nombre de feuilles";

            case LanguageType.Italian:
                return "Numero di tavole";

            case LanguageType.Brazilian_Portuguese:
                return "Número de folhas";

            case LanguageType.English_GB:
                return "Number of Sheets";

            case LanguageType.Polish:
                return "Liczba arkuszy";
        }

        return "Number of Sheets";
    }

    public static string NumberOfSheetsPerElementString()
    {
        // Label for the number of sheets per selected element. Example: Brazilian_Portuguese
        // returns "Número de folhas por elemento selecionado".
        switch (CYROREXState.Instance.UILanguage)
        {
            case LanguageType.English_USA:
                return "Number of Sheets per Element Selected";

            case LanguageType.German:
                return "Anzahl Pläne pro ausgewähltem Element";

            case LanguageType.Spanish:
                return "Número de planos por elemento seleccionado";

            case LanguageType.French:
                return "Nombre de feuilles par élément sélectionné";

            case LanguageType.Italian:
                return "Numero di tavole per elemento selezionato";

            case LanguageType.Brazilian_Portuguese:
                return "Número de folhas por elemento selecionado";

            case LanguageType.English_GB:
                return "Number of Sheets per Element Selected";

            case LanguageType.Polish:
                return "Liczba arkuszy na wybrany element";
        }

        // Fallback for any UILanguage with no case above, such as NotSet. It returns the English
        // label.
        return "Number of Sheets per Element Selected";
    }
}
