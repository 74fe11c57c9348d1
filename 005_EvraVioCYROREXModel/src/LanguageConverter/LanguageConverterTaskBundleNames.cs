/*
 * Returns display names for tasks and task bundles in the user's current interface language. Every
 * public method has the same shape. It reads the shared CYROREXState.Instance.UILanguage, switches
 * on it, and returns a fixed string literal for that language. English_USA and any LanguageType
 * value without its own case share one English branch. The methods keep no state of their own and
 * need no particular call order; the language setting on that singleton is their only input. If a
 * member is added to LanguageType, each method needs a new case, or that language quietly gets US
 * English.
 */
using EvraVio.CYROREX.Analytics;
using EvraVio.CYROREX.Model.Enums;
using Newtonsoft.Json;

namespace EvraVio.CYROREX.Model.LanguageConverter
{
    /// <summary>
    /// Localized default names for tasks and task bundles.
    /// </summary>
    public static class LanguageConverterTaskBundleNames
    {
        /// <summary>
        /// Every method in this class reads CYROREXState.Instance.UILanguage on each call and never
        /// caches the result, so a label fetched after the user switches language comes back in the
        /// new language. Labels already shown or stored elsewhere keep the language they were built
        /// in.
        /// </summary>
        public static string CreateViewsByLevel()
        {
            // The switch expression is evaluated once per call, so every label test in this method
            // compares against the same value. If CYROREXState.Instance were null, this member
            // access would throw NullReferenceException before any label is chosen.
            switch (CYROREXState.Instance.UILanguage)
            {
                // English_USA and default are stacked labels on one section, so US English also
                // serves as the fallback. A LanguageType member with no case below, or a value
                // cast from an integer outside the declared members, returns the US text instead
                // of throwing. Removing the English_USA label would not change any result, because
                // default would still catch it.
                case LanguageType.English_USA:
                default:
                    return "Create Views by Level";

                // C# tests every explicit case label before it uses default, whatever order the
                // labels are written in. So German and the cases after it are still reached even
                // though default appears above them. Example: with UILanguage = German, the next
                // line's German string is returned.
                case LanguageType.German:
                    return "Ansichten nach Ebene erstellen";

                case LanguageType.Spanish:
                    return "Crear vistas por nivel";

                case LanguageType.French:
                    return "Créer des vues par niveau";

                case LanguageType.Italian:
                    return "Crea viste per livello";

                case LanguageType.Brazilian_Portuguese:
                    return "Criar vistas por nível";

                // English_GB has its own section, so editing its text affects only GB users.
                // Deleting this case would send GB to the default branch, which returns the same
                // US string today.
                case LanguageType.English_GB:
                    return "Create Views by Level";

                // Each section ends in return, so no section runs into the next. A new language
                // section must also end with return or break, because C# rejects fall-through out
                // of a non-empty section.
                case LanguageType.Polish:
                    return "Utwórz widoki według poziomu";
            }
        }
        /// <summary>
        /// Same switch pattern as the level label above. 'Create Views by Scope Boxes' is both the
        /// English_USA result and the fallback, and English_GB returns an identical copy. The
        /// German text uses the Bildausschnitt term that every scope-box label in this class uses,
        /// so a terminology change in German touches all of them. Example: with UILanguage =
        /// Spanish, the result is 'Crear vistas por cajas de referencia'.
        /// </summary>
        public static string CreateViewsByScopeBoxes()
        {
            switch (CYROREXState.Instance.UILanguage)
            {
                case LanguageType.English_USA:
                default:
                    return "Create Views by Scope Boxes";

                case LanguageType.German:
                    return "Ansichten nach Bildausschnitt erstellen";

                case LanguageType.Spanish:
                    return "Crear vistas por cajas de referencia";

                case LanguageType.French:
                    return "Créer des vues par zones de définition";

                case LanguageType.Italian:
                    return "Crea viste per riquadri di definizione";

                case LanguageType.Brazilian_Portuguese:
                    return "Criar vistas por caixas de escopo";

                case LanguageType.English_GB:
                    return "Create Views by Scope Boxes";

                case LanguageType.Polish:
                    return "Utwórz widoki według zakresów modelu";
            }
        }
        /// <summary>
        /// Returns the rooms-based view label. With UILanguage = Italian the result is 'Crea viste
        /// per locali'; with English_GB, or any language without a case, it is 'Create Views by
        /// Rooms'. CreateSheetsByRoom uses the singular noun in each language, so its text is not
        /// just this one with 'Views' swapped for 'Sheets'.
        /// </summary>
        public static string CreateViewsByRooms()
        {
            switch (CYROREXState.Instance.UILanguage)
            {
                case LanguageType.English_USA:
                default:
                    return "Create Views by Rooms";

                case LanguageType.German:
                    return "Ansichten nach Räumen erstellen";

                case LanguageType.Spanish:
                    return "Crear vistas por habitaciones";

                case LanguageType.French:
                    return "Créer des vues par pièces";

                case LanguageType.Italian:
                    return "Crea viste per locali";

                case LanguageType.Brazilian_Portuguese:
                    return "Criar vistas por ambientes";

                case LanguageType.English_GB:
                    return "Create Views by Rooms";

                case LanguageType.Polish:
                    return "Utwórz widoki według pomieszczeń";
            }
        }
        /// <summary>
        /// Category-based view label. Each of the eight listed languages has exactly one literal.
        /// String literals are interned, so repeated calls for the same language return the same
        /// string instance. Reference and ordinal comparisons against an earlier result therefore
        /// agree.
        /// </summary>
        public static string CreateViewsByCategory()
        {
            switch (CYROREXState.Instance.UILanguage)
            {
                case LanguageType.English_USA:
                default:
                    return "Create Views by Category";

                case LanguageType.German:
                    return "Ansichten nach Kategorie erstellen";

                case LanguageType.Spanish:
                    return "Crear vistas por categoría";

                case LanguageType.French:
                    return "Créer des vues par catégorie";

                case LanguageType.Italian:
                    return "Crea viste per categoria";

                case LanguageType.Brazilian_Portuguese:
                    return "Criar vistas por categoria";

                case LanguageType.English_GB:
                    return "Create Views by Category";

                case LanguageType.Polish:
                    return "Utwórz widoki według kategorii";
            }
        }
        /// <summary>
        /// Legend counterpart of CreateViewsByCategory, built the same way. Example: with
        /// UILanguage = Polish it returns 'Utwórz legendy według kategorii', and with
        /// Brazilian_Portuguese it returns 'Criar legendas por categoria'. Only the shared language
        /// setting affects the result, so the method needs no setup beyond CYROREXState.Instance
        /// being available.
        /// </summary>
        public static string CreateLegendsByCategory()
        {
            switch (CYROREXState.Instance.UILanguage)
            {
                case LanguageType.English_USA:
                default:
                    return "Create Legends by Category";

                case LanguageType.German:
                    return "Legenden nach Kategorie erstellen";

                case LanguageType.Spanish:
                    return "Crear leyendas por categoría";

                case LanguageType.French:
                    return "Créer des légendes par catégorie";

                case LanguageType.Italian:
                    return "Crea legende per categoria";

                case LanguageType.Brazilian_Portuguese:
                    return "Criar legendas por categoria";

                case LanguageType.English_GB:
                    return "Create Legends by Category";

                case LanguageType.Polish:
                    return "Utwórz legendy według kategorii";
            }
        }
        /// <summary>
        /// Label for dimensioning views by category. The strings are returned exactly as written,
        /// with no formatting, trimming or case change. Any punctuation or capitalisation change
        /// must therefore be made in the literal itself. Example: French returns 'Coter les vues
        /// par catégorie'.
        /// </summary>
        public static string DimensionViewsByCategory()
        {
            switch (CYROREXState.Instance.UILanguage)
            {
                case LanguageType.English_USA:
                default:
                    return "Dimension Views by Category";

                case LanguageType.German:
                    return "Ansichten nach Kategorie bemaßen";

                case LanguageType.Spanish:
                    return "Acotar vistas por categoría";

                case LanguageType.French:
                    return "Coter les vues par catégorie";

                case LanguageType.Italian:
                    return "Quota viste per categoria";

                case LanguageType.Brazilian_Portuguese:
                    return "Cotar vistas por categoria";

                case LanguageType.English_GB:
                    return "Dimension Views by Category";

                case LanguageType.Polish:
                    return "Wymiaruj widoki według kategorii";
            }
        }
        /// <summary>
        /// Sheet version of DimensionViewsByCategory. The Spanish and German texts reuse the sheet
        /// words found elsewhere in this class ('planos', 'Pläne'). With UILanguage = Spanish the
        /// result is 'Acotar planos por categoría'. English_GB and the fallback both give
        /// 'Dimension Sheets by Category'.
        /// </summary>
        public static string DimensionSheetsByCategory()
        {
            switch (CYROREXState.Instance.UILanguage)
            {
                case LanguageType.English_USA:
                default:
                    return "Dimension Sheets by Category";

                case LanguageType.German:
                    return "Pläne nach Kategorie bemaßen";

                case LanguageType.Spanish:
                    return "Acotar planos por categoría";

                case LanguageType.French:
                    return "Coter les feuilles par catégorie";

                case LanguageType.Italian:
                    return "Quota tavole per categoria";

                case LanguageType.Brazilian_Portuguese:
                    return "Cotar folhas por categoria";

                case LanguageType.English_GB:
                    return "Dimension Sheets by Category";

                case LanguageType.Polish:
                    return "Wymiaruj arkusze według kategorii";
            }
        }
        /// <summary>
        /// Despite the Task suffix in its name, this returns the same kind of plain label as its
        /// neighbours. US, GB and any language without a case get 'Tag Views by Category'. Example:
        /// UILanguage = French gives 'Étiqueter les vues par catégorie', which starts with an
        /// accented capital, so whatever displays it must handle Unicode.
        /// </summary>
        public static string TagViewsByCategoryTask()
        {
            switch (CYROREXState.Instance.UILanguage)
            {
                case LanguageType.English_USA:
                default:
                    return "Tag Views by Category";

                case LanguageType.German:
                    return "Ansichten nach Kategorie beschriften";

                case LanguageType.Spanish:
                    return "Etiquetar vistas por categoría";

                case LanguageType.French:
                    return "Étiqueter les vues par catégorie";

                case LanguageType.Italian:
                    return "Etichetta viste per categoria";

                case LanguageType.Brazilian_Portuguese:
                    return "Etiquetar vistas por categoria";

                case LanguageType.English_GB:
                    return "Tag Views by Category";

                case LanguageType.Polish:
                    return "Oznacz widoki według kategorii";
            }
        }
        /// <summary>
        /// Tagging label for sheets, parallel to TagViewsByCategoryTask. Example: with UILanguage =
        /// Italian it returns 'Etichetta tavole per categoria'. As in every method here, only
        /// values named in no case reach the English fallback. German, Spanish and the other listed
        /// languages therefore never see English text.
        /// </summary>
        public static string TagSheetsByCategory()
        {
            switch (CYROREXState.Instance.UILanguage)
            {
                case LanguageType.English_USA:
                default:
                    return "Tag Sheets by Category";

                case LanguageType.German:
                    return "Pläne nach Kategorie beschriften";

                case LanguageType.Spanish:
                    return "Etiquetar planos por categoría";

                case LanguageType.French:
                    return "Étiqueter les feuilles par catégorie";

                case LanguageType.Italian:
                    return "Etichetta tavole per categoria";

                case LanguageType.Brazilian_Portuguese:
                    return "Etiquetar folhas por categoria";

                case LanguageType.English_GB:
                    return "Tag Sheets by Category";

                case LanguageType.Polish:
                    return "Oznacz arkusze według kategorii";
            }
        }
        /// <summary>
        /// Returns the per-level sheet-creation label. Trace: UILanguage = Brazilian_Portuguese
        /// matches that case and returns 'Criar folhas por nível'. UILanguage = English_USA matches
        /// the first section and returns 'Create Sheets by Level'. The method never returns null or
        /// an empty string, because every path ends in a non-empty literal.
        /// </summary>
        public static string CreateSheetsByLevel()
        {
            switch (CYROREXState.Instance.UILanguage)
            {
                case LanguageType.English_USA:
                default:
                    return "Create Sheets by Level";

                case LanguageType.German:
                    return "Pläne nach Ebene erstellen";

                case LanguageType.Spanish:
                    return "Crear planos por nivel";

                case LanguageType.French:
                    return "Créer des feuilles par niveau";

                case LanguageType.Italian:
                    return "Crea tavole per livello";

                case LanguageType.Brazilian_Portuguese:
                    return "Criar folhas por nível";

                case LanguageType.English_GB:
                    return "Create Sheets by Level";

                case LanguageType.Polish:
                    return "Utwórz arkusze według poziomu";
            }
        }
        /// <summary>
        /// Scope-box sheet label. It uses the singular 'Scope Box' where CreateViewsByScopeBoxes
        /// uses the plural, and the translations follow the same split: Spanish 'caja' here,
        /// 'cajas' there. Code that matches labels across the two methods must allow for this
        /// number difference as well as the sheets/views noun.
        /// </summary>
        public static string CreateSheetsByScopeBox()
        {
            switch (CYROREXState.Instance.UILanguage)
            {
                case LanguageType.English_USA:
                default:
                    return "Create Sheets by Scope Box";

                case LanguageType.German:
                    return "Pläne nach Bildausschnitt erstellen";

                case LanguageType.Spanish:
                    return "Crear planos por caja de referencia";

                case LanguageType.French:
                    return "Créer des feuilles par zone de définition";

                case LanguageType.Italian:
                    return "Crea tavole per riquadro di definizione";

                case LanguageType.Brazilian_Portuguese:
                    return "Criar folhas por caixa de escopo";

                case LanguageType.English_GB:
                    return "Create Sheets by Scope Box";

                case LanguageType.Polish:
                    return "Utwórz arkusze według zakresu modelu";
            }
        }
        /// <summary>
        /// Room-based sheet label in the singular. With UILanguage = Polish the result is 'Utwórz
        /// arkusze według pomieszczenia'; with German it is 'Pläne nach Raum erstellen'. A
        /// LanguageType value without a case, including one added to the enum later, returns
        /// 'Create Sheets by Room'.
        /// </summary>
        public static string CreateSheetsByRoom()
        {
            switch (CYROREXState.Instance.UILanguage)
            {
                case LanguageType.English_USA:
                default:
                    return "Create Sheets by Room";

                case LanguageType.German:
                    return "Pläne nach Raum erstellen";

                case LanguageType.Spanish:
                    return "Crear planos por habitación";

                case LanguageType.French:
                    return "Créer des feuilles par pièce";

                case LanguageType.Italian:
                    return "Crea tavole per locale";

                case LanguageType.Brazilian_Portuguese:
                    return "Criar folhas por ambiente";

                case LanguageType.English_GB:
                    return "Create Sheets by Room";

                case LanguageType.Polish:
                    return "Utwórz arkusze według pomieszczenia";
            }
        }
        /// <summary>
        /// Here the US and GB branches differ. English_USA and the default return 'Create Sheets by
        /// Category/Generic', while English_GB returns 'Create Sheets by Category'. So a language
        /// missing from the switch shows the longer text with the slash. Code that compares labels
        /// across English variants gets two distinct strings for this task.
        /// </summary>
        public static string CreateSheetsByCategory()
        {
            switch (CYROREXState.Instance.UILanguage)
            {
                case LanguageType.English_USA:
                default:
                    return "Create Sheets by Category/Generic";

                case LanguageType.German:
                    return "Pläne nach Kategorie erstellen";

                case LanguageType.Spanish:
                    return "Crear planos por categoría";

                case LanguageType.French:
                    return "Créer des feuilles par catégorie";

                case LanguageType.Italian:
                    return "Crea tavole per categoria";

                case LanguageType.Brazilian_Portuguese:
                    return "Criar folhas por categoria";

                case LanguageType.English_GB:
                    return "Create Sheets by Category";

                case LanguageType.Polish:
                    return "Utwórz arkusze według kategorii";
            }
        }
        /// <summary>
        /// Assembly-based sheet label. Example: with UILanguage = Spanish it returns 'Crear planos
        /// por ensamblaje'. AssemblyDocumentationBundle uses a different Spanish noun
        /// ('conjuntos'), so this task and that bundle do not share wording in Spanish.
        /// </summary>
        public static string CreateSheetsByAssembly()
        {
            switch (CYROREXState.Instance.UILanguage)
            {
                case LanguageType.English_USA:
                default:
                    return "Create Sheets by Assembly";

                case LanguageType.German:
                    return "Pläne nach Baugruppe erstellen";

                case LanguageType.Spanish:
                    return "Crear planos por ensamblaje";

                case LanguageType.French:
                    return "Créer des feuilles par assemblage";

                case LanguageType.Italian:
                    return "Crea tavole per assemblaggio";

                case LanguageType.Brazilian_Portuguese:
                    return "Criar folhas por montagem";

                case LanguageType.English_GB:
                    return "Create Sheets by Assembly";

                case LanguageType.Polish:
                    return "Utwórz arkusze według zespołu";
            }
        }
        /// <summary>
        /// Label for importing sheets from Excel. The name Excel appears in every branch, and
        /// Polish inflects it as 'Excela'. Example: German returns 'Pläne aus Excel importieren';
        /// US, GB and the fallback return 'Import Sheets by Excel'.
        /// </summary>
        public static string ImportSheetsByExcel()
        {
            switch (CYROREXState.Instance.UILanguage)
            {
                case LanguageType.English_USA:
                default:
                    return "Import Sheets by Excel";

                case LanguageType.German:
                    return "Pläne aus Excel importieren";

                case LanguageType.Spanish:
                    return "Importar planos desde Excel";

                case LanguageType.French:
                    return "Importer des feuilles depuis Excel";

                case LanguageType.Italian:
                    return "Importa tavole da Excel";

                case LanguageType.Brazilian_Portuguese:
                    return "Importar folhas do Excel";

                case LanguageType.English_GB:
                    return "Import Sheets by Excel";

                case LanguageType.Polish:
                    return "Importuj arkusze z Excela";
            }
        }
        /// <summary>
        /// Label for placing sheet views. The English text 'Place Sheets Views by Sheet' is
        /// returned exactly as written for English_USA, English_GB and the fallback. Example: with
        /// UILanguage = German it returns 'Planansichten nach Plan platzieren'.
        /// </summary>
        public static string PlaceSheetsViewsBySheet()
        {
            switch (CYROREXState.Instance.UILanguage)
            {
                case LanguageType.English_USA:
                default:
                    return "Place Sheets Views by Sheet";

                case LanguageType.German:
                    return "Planansichten nach Plan platzieren";

                case LanguageType.Spanish:
                    return "Colocar vistas de planos por plano";

                case LanguageType.French:
                    return "Placer des vues de feuilles par feuille";

                case LanguageType.Italian:
                    return "Posiziona viste tavole per tavola";

                case LanguageType.Brazilian_Portuguese:
                    return "Posicionar vistas de folhas por folha";

                case LanguageType.English_GB:
                    return "Place Sheets Views by Sheet";

                case LanguageType.Polish:
                    return "Umieść widoki arkuszy według arkusza";
            }
        }
        /// <summary>
        /// Curtain-wall elevation label. French uses 'mur-rideau' in this method, in
        /// TagCurtainPanels and in CurtainWallElevationsBundle. The German 'Fassaden' stem likewise
        /// appears in all three. A terminology change in either language therefore usually means
        /// editing all three methods.
        /// </summary>
        public static string CreateCurtainWallElevations()
        {
            switch (CYROREXState.Instance.UILanguage)
            {
                case LanguageType.English_USA:
                default:
                    return "Create Curtain Wall Elevations";

                case LanguageType.German:
                    return "Fassadenansichten erstellen";

                case LanguageType.Spanish:
                    return "Crear alzados de muro cortina";

                case LanguageType.French:
                    return "Créer des élévations de mur-rideau";

                case LanguageType.Italian:
                    return "Crea prospetti di facciata continua";

                case LanguageType.Brazilian_Portuguese:
                    return "Criar elevações de parede cortina";

                case LanguageType.English_GB:
                    return "Create Curtain Wall Elevations";

                case LanguageType.Polish:
                    return "Utwórz elewacje ścian osłonowych";
            }
        }
        /// <summary>
        /// Room callout label. Example: with UILanguage = French it returns 'Créer des détails de
        /// pièce', and with Italian 'Crea richiami di locale'. The value is chosen from the enum
        /// alone, so the switch does no parsing and has no exception path of its own.
        /// </summary>
        public static string CreateRoomCallouts()
        {
            switch (CYROREXState.Instance.UILanguage)
            {
                case LanguageType.English_USA:
                default:
                    return "Create Room Callouts";

                case LanguageType.German:
                    return "Raumausschnitte erstellen";

                case LanguageType.Spanish:
                    return "Crear llamadas de habitación";

                case LanguageType.French:
                    return "Créer des détails de pièce";

                case LanguageType.Italian:
                    return "Crea richiami di locale";

                case LanguageType.Brazilian_Portuguese:
                    return "Criar chamadas de ambiente";

                case LanguageType.English_GB:
                    return "Create Room Callouts";

                case LanguageType.Polish:
                    return "Utwórz wywołania pomieszczeń";
            }
        }
        /// <summary>
        /// Room elevation label. It is separate from InteriorElevations at the end of the class,
        /// and each method has its own eight-way switch, so editing one leaves the other unchanged.
        /// Example: German returns 'Raumansichten erstellen'.
        /// </summary>
        public static string CreateRoomElevations()
        {
            switch (CYROREXState.Instance.UILanguage)
            {
                case LanguageType.English_USA:
                default:
                    return "Create Room Elevations";

                case LanguageType.German:
                    return "Raumansichten erstellen";

                case LanguageType.Spanish:
                    return "Crear alzados de habitación";

                case LanguageType.French:
                    return "Créer des élévations de pièce";

                case LanguageType.Italian:
                    return "Crea prospetti di locale";

                case LanguageType.Brazilian_Portuguese:
                    return "Criar elevações de ambiente";

                case LanguageType.English_GB:
                    return "Create Room Elevations";

                case LanguageType.Polish:
                    return "Utwórz elewacje pomieszczeń";
            }
        }
        /// <summary>
        /// A noun phrase rather than a verb phrase like the Create and Tag labels. Example: with
        /// UILanguage = Italian it returns 'Quotatura muri esterni'. InteriorWallDimensions is its
        /// pair and follows the same pattern in every language.
        /// </summary>
        public static string ExteriorWallDimensions()
        {
            switch (CYROREXState.Instance.UILanguage)
            {
                case LanguageType.English_USA:
                default:
                    return "Exterior Wall Dimensions";

                case LanguageType.German:
                    return "Außenwandbemaßung";

                case LanguageType.Spanish:
                    return "Acotación de muros exteriores";

                case LanguageType.French:
                    return "Cotation des murs extérieurs";

                case LanguageType.Italian:
                    return "Quotatura muri esterni";

                case LanguageType.Brazilian_Portuguese:
                    return "Cotagem de paredes externas";

                case LanguageType.English_GB:
                    return "Exterior Wall Dimensions";

                case LanguageType.Polish:
                    return "Wymiary ścian zewnętrznych";
            }
        }
        /// <summary>
        /// Pair of ExteriorWallDimensions with the same structure. Trace: English_GB is listed
        /// explicitly and returns 'Interior Wall Dimensions', the same text as English_USA. A
        /// LanguageType value with no case goes through default to that same text.
        /// </summary>
        public static string InteriorWallDimensions()
        {
            switch (CYROREXState.Instance.UILanguage)
            {
                case LanguageType.English_USA:
                default:
                    return "Interior Wall Dimensions";

                case LanguageType.German:
                    return "Innenwandbemaßung";

                case LanguageType.Spanish:
                    return "Acotación de muros interiores";

                case LanguageType.French:
                    return "Cotation des murs intérieurs";

                case LanguageType.Italian:
                    return "Quotatura muri interni";

                case LanguageType.Brazilian_Portuguese:
                    return "Cotagem de paredes internas";

                case LanguageType.English_GB:
                    return "Interior Wall Dimensions";

                case LanguageType.Polish:
                    return "Wymiary ścian wewnętrznych";
            }
        }
        /// <summary>
        /// Room dimension label. Example: Brazilian_Portuguese returns 'Cotagem de ambientes',
        /// using the same 'ambiente' noun as the room view and room sheet labels in that language.
        /// Italian likewise uses 'locali' throughout those labels.
        /// </summary>
        public static string RoomDimensions()
        {
            switch (CYROREXState.Instance.UILanguage)
            {
                case LanguageType.English_USA:
                default:
                    return "Room Dimensions";

                case LanguageType.German:
                    return "Raumbemaßung";

                case LanguageType.Spanish:
                    return "Acotación de habitaciones";

                case LanguageType.French:
                    return "Cotation des pièces";

                case LanguageType.Italian:
                    return "Quotatura locali";

                case LanguageType.Brazilian_Portuguese:
                    return "Cotagem de ambientes";

                case LanguageType.English_GB:
                    return "Room Dimensions";

                case LanguageType.Polish:
                    return "Wymiary pomieszczeń";
            }
        }
        /// <summary>
        /// Label for dimensioning wall sections. Example: Polish returns 'Wymiary przekrojów
        /// ścian'. The method takes no argument, so the only way to get this label in another
        /// language is to change CYROREXState.Instance.UILanguage before calling it.
        /// </summary>
        public static string WallSectionDimensions()
        {
            switch (CYROREXState.Instance.UILanguage)
            {
                case LanguageType.English_USA:
                default:
                    return "Wall Section Dimensions";

                case LanguageType.German:
                    return "Wandschnittbemaßung";

                case LanguageType.Spanish:
                    return "Acotación de secciones de muro";

                case LanguageType.French:
                    return "Cotation des coupes de mur";

                case LanguageType.Italian:
                    return "Quotatura sezioni di muro";

                case LanguageType.Brazilian_Portuguese:
                    return "Cotagem de seções de parede";

                case LanguageType.English_GB:
                    return "Wall Section Dimensions";

                case LanguageType.Polish:
                    return "Wymiary przekrojów ścian";
            }
        }
        /// <summary>
        /// Curtain panel tagging label. Example: with UILanguage = Spanish it returns 'Etiquetar
        /// paneles de muro cortina'. US, GB and the fallback all return 'Tag Curtain Panels'.
        /// </summary>
        public static string TagCurtainPanels()
        {
            switch (CYROREXState.Instance.UILanguage)
            {
                case LanguageType.English_USA:
                default:
                    return "Tag Curtain Panels";

                case LanguageType.German:
                    return "Fassadenpanels beschriften";

                case LanguageType.Spanish:
                    return "Etiquetar paneles de muro cortina";

                case LanguageType.French:
                    return "Étiqueter les panneaux de mur-rideau";

                case LanguageType.Italian:
                    return "Etichetta pannelli di facciata continua";

                case LanguageType.Brazilian_Portuguese:
                    return "Etiquetar painéis de parede cortina";

                case LanguageType.English_GB:
                    return "Tag Curtain Panels";

                case LanguageType.Polish:
                    return "Oznacz panele ścian osłonowych";
            }
        }
        /// <summary>
        /// Combined tagging label for walls, windows, rooms and doors. The English text uses the
        /// singular 'Room' and is returned exactly as written. TagWindowsRoomsAndDoors further down
        /// is a separate, similar label without walls. The two exist side by side, so the text
        /// depends on which method is called, not on any shared key.
        /// </summary>
        public static string TagWallsWindowsRoomAndDoors()
        {
            switch (CYROREXState.Instance.UILanguage)
            {
                case LanguageType.English_USA:
                default:
                    return "Tag Walls, Windows, Room and Doors";

                case LanguageType.German:
                    return "Wände, Fenster, Räume und Türen beschriften";

                case LanguageType.Spanish:
                    return "Etiquetar muros, ventanas, habitaciones y puertas";

                case LanguageType.French:
                    return "Étiqueter murs, fenêtres, pièces et portes";

                case LanguageType.Italian:
                    return "Etichetta muri, finestre, locali e porte";

                case LanguageType.Brazilian_Portuguese:
                    return "Etiquetar paredes, janelas, ambientes e portas";

                case LanguageType.English_GB:
                    return "Tag Walls, Windows, Room and Doors";

                case LanguageType.Polish:
                    return "Oznacz ściany, okna, pomieszczenia i drzwi";
            }
        }
        /// <summary>
        /// Combined dimension label for walls and grids. Example: Spanish returns 'Acotar muros y
        /// ejes', using the same grid noun 'ejes' as GridDimensions. US, GB and the fallback return
        /// 'Dimension Walls and Grids'.
        /// </summary>
        public static string DimensionWallsAndGrids()
        {
            switch (CYROREXState.Instance.UILanguage)
            {
                case LanguageType.English_USA:
                default:
                    return "Dimension Walls and Grids";

                case LanguageType.German:
                    return "Wände und Raster bemaßen";

                case LanguageType.Spanish:
                    return "Acotar muros y ejes";

                case LanguageType.French:
                    return "Coter murs et grilles";

                case LanguageType.Italian:
                    return "Quota muri e griglie";

                case LanguageType.Brazilian_Portuguese:
                    return "Cotar paredes e grades";

                case LanguageType.English_GB:
                    return "Dimension Walls and Grids";

                case LanguageType.Polish:
                    return "Wymiaruj ściany i siatki";
            }
        }
        /// <summary>
        /// Structural plan label by level. Unlike the electrical, mechanical, plumbing and fire
        /// protection plan labels further down, this one keeps the leading verb in every language.
        /// Example: Italian returns 'Crea piani strutturali per livello'.
        /// </summary>
        public static string CreateStructuralPlansByLevel()
        {
            switch (CYROREXState.Instance.UILanguage)
            {
                case LanguageType.English_USA:
                default:
                    return "Create Structural Plans by Level";

                case LanguageType.German:
                    return "Tragwerkspläne nach Ebene erstellen";

                case LanguageType.Spanish:
                    return "Crear planos estructurales por nivel";

                case LanguageType.French:
                    return "Créer des plans de structure par niveau";

                case LanguageType.Italian:
                    return "Crea piani strutturali per livello";

                case LanguageType.Brazilian_Portuguese:
                    return "Criar plantas estruturais por nível";

                case LanguageType.English_GB:
                    return "Create Structural Plans by Level";

                case LanguageType.Polish:
                    return "Utwórz plany konstrukcyjne według poziomu";
            }
        }
        /// <summary>
        /// Scope-box counterpart of CreateStructuralPlansByLevel, also with the verb kept. Example:
        /// with UILanguage = Italian it returns 'Crea piani strutturali per riquadro di
        /// definizione'. The fallback is 'Create Structural Plans by Scope Box'.
        /// </summary>
        public static string CreateStructuralPlansByScopeBox()
        {
            switch (CYROREXState.Instance.UILanguage)
            {
                case LanguageType.English_USA:
                default:
                    return "Create Structural Plans by Scope Box";

                case LanguageType.German:
                    return "Tragwerkspläne nach Bildausschnitt erstellen";

                case LanguageType.Spanish:
                    return "Crear planos estructurales por caja de referencia";

                case LanguageType.French:
                    return "Créer des plans de structure par zone de définition";

                case LanguageType.Italian:
                    return "Crea piani strutturali per riquadro di definizione";

                case LanguageType.Brazilian_Portuguese:
                    return "Criar plantas estruturais por caixa de escopo";

                case LanguageType.English_GB:
                    return "Create Structural Plans by Scope Box";

                case LanguageType.Polish:
                    return "Utwórz plany konstrukcyjne według zakresu modelu";
            }
        }
        /// <summary>
        /// Column dimension label. Example: French returns 'Cotation des poteaux', using the same
        /// noun as TagColumns ('Étiqueter les poteaux'). Brazilian_Portuguese uses 'pilares' in
        /// both methods.
        /// </summary>
        public static string ColumnDimensions()
        {
            switch (CYROREXState.Instance.UILanguage)
            {
                case LanguageType.English_USA:
                default:
                    return "Column Dimensions";

                case LanguageType.German:
                    return "Stützenbemaßung";

                case LanguageType.Spanish:
                    return "Acotación de columnas";

                case LanguageType.French:
                    return "Cotation des poteaux";

                case LanguageType.Italian:
                    return "Quotatura pilastri";

                case LanguageType.Brazilian_Portuguese:
                    return "Cotagem de pilares";

                case LanguageType.English_GB:
                    return "Column Dimensions";

                case LanguageType.Polish:
                    return "Wymiary słupów";
            }
        }
        /// <summary>
        /// Foundation dimension label. Example: German returns 'Fundamentbemaßung' and Spanish
        /// 'Acotación de cimentaciones'. TagStructuralFoundations uses the same foundation nouns in
        /// those languages.
        /// </summary>
        public static string StructuralFoundationDimensions()
        {
            switch (CYROREXState.Instance.UILanguage)
            {
                case LanguageType.English_USA:
                default:
                    return "Structural Foundation Dimensions";

                case LanguageType.German:
                    return "Fundamentbemaßung";

                case LanguageType.Spanish:
                    return "Acotación de cimentaciones";

                case LanguageType.French:
                    return "Cotation des fondations";

                case LanguageType.Italian:
                    return "Quotatura fondazioni";

                case LanguageType.Brazilian_Portuguese:
                    return "Cotagem de fundações";

                case LanguageType.English_GB:
                    return "Structural Foundation Dimensions";

                case LanguageType.Polish:
                    return "Wymiary fundamentów";
            }
        }
        /// <summary>
        /// Framing dimension label. Example: French returns "Cotation de l'ossature", which
        /// contains an apostrophe. Inside a double-quoted C# string the apostrophe needs no
        /// escaping, but any place that embeds the label in single-quoted text must handle it.
        /// </summary>
        public static string StructuralFramingDimensions()
        {
            switch (CYROREXState.Instance.UILanguage)
            {
                case LanguageType.English_USA:
                default:
                    return "Structural Framing Dimensions";

                case LanguageType.German:
                    return "Tragwerksbemaßung";

                case LanguageType.Spanish:
                    return "Acotación de estructura";

                case LanguageType.French:
                    return "Cotation de l'ossature";

                case LanguageType.Italian:
                    return "Quotatura ossatura strutturale";

                case LanguageType.Brazilian_Portuguese:
                    return "Cotagem de estrutura";

                case LanguageType.English_GB:
                    return "Structural Framing Dimensions";

                case LanguageType.Polish:
                    return "Wymiary konstrukcji nośnej";
            }
        }
        /// <summary>
        /// Short tagging label for columns. Example: with UILanguage = German it returns 'Stützen
        /// beschriften'; a language without a case returns 'Tag Columns'. No casing or culture
        /// conversion is applied to the literal.
        /// </summary>
        public static string TagColumns()
        {
            switch (CYROREXState.Instance.UILanguage)
            {
                case LanguageType.English_USA:
                default:
                    return "Tag Columns";

                case LanguageType.German:
                    return "Stützen beschriften";

                case LanguageType.Spanish:
                    return "Etiquetar columnas";

                case LanguageType.French:
                    return "Étiqueter les poteaux";

                case LanguageType.Italian:
                    return "Etichetta pilastri";

                case LanguageType.Brazilian_Portuguese:
                    return "Etiquetar pilares";

                case LanguageType.English_GB:
                    return "Tag Columns";

                case LanguageType.Polish:
                    return "Oznacz słupy";
            }
        }
        /// <summary>
        /// Grid dimension label. Example: Polish returns 'Wymiary siatek', and Brazilian_Portuguese
        /// returns 'Cotagem de grades'. The 'grades' noun is shared with DimensionWallsAndGrids in
        /// that language.
        /// </summary>
        public static string GridDimensions()
        {
            switch (CYROREXState.Instance.UILanguage)
            {
                case LanguageType.English_USA:
                default:
                    return "Grid Dimensions";

                case LanguageType.German:
                    return "Rasterbemaßung";

                case LanguageType.Spanish:
                    return "Acotación de ejes";

                case LanguageType.French:
                    return "Cotation des grilles";

                case LanguageType.Italian:
                    return "Quotatura griglie";

                case LanguageType.Brazilian_Portuguese:
                    return "Cotagem de grades";

                case LanguageType.English_GB:
                    return "Grid Dimensions";

                case LanguageType.Polish:
                    return "Wymiary siatek";
            }
        }
        /// <summary>
        /// The name says Create, but the returned text has no verb in any language. English_USA,
        /// English_GB and the fallback give 'Electrical Plans by Level', and German gives
        /// 'Elektropläne nach Ebene'. The mechanical, plumbing and fire protection plan methods
        /// below use the same verbless form.
        /// </summary>
        public static string CreateElectricalPlansByLevel()
        {
            switch (CYROREXState.Instance.UILanguage)
            {
                case LanguageType.English_USA:
                default:
                    return "Electrical Plans by Level";

                case LanguageType.German:
                    return "Elektropläne nach Ebene";

                case LanguageType.Spanish:
                    return "Planos eléctricos por nivel";

                case LanguageType.French:
                    return "Plans électriques par niveau";

                case LanguageType.Italian:
                    return "Piani elettrici per livello";

                case LanguageType.Brazilian_Portuguese:
                    return "Plantas elétricas por nível";

                case LanguageType.English_GB:
                    return "Electrical Plans by Level";

                case LanguageType.Polish:
                    return "Plany elektryczne według poziomu";
            }
        }
        /// <summary>
        /// Verbless scope-box label for electrical plans. Example: Brazilian_Portuguese returns
        /// 'Plantas elétricas por caixa de escopo', with the 'caixa de escopo' phrase that every
        /// scope-box label in that language uses.
        /// </summary>
        public static string CreateElectricalPlansByScopeBox()
        {
            switch (CYROREXState.Instance.UILanguage)
            {
                case LanguageType.English_USA:
                default:
                    return "Electrical Plans by Scope Box";

                case LanguageType.German:
                    return "Elektropläne nach Bildausschnitt";

                case LanguageType.Spanish:
                    return "Planos eléctricos por caja de referencia";

                case LanguageType.French:
                    return "Plans électriques par zone de définition";

                case LanguageType.Italian:
                    return "Piani elettrici per riquadro di definizione";

                case LanguageType.Brazilian_Portuguese:
                    return "Plantas elétricas por caixa de escopo";

                case LanguageType.English_GB:
                    return "Electrical Plans by Scope Box";

                case LanguageType.Polish:
                    return "Plany elektryczne według zakresu modelu";
            }
        }
        /// <summary>
        /// Mechanical plan label by level. The German branch uses the hyphenated abbreviation 'HLK'
        /// ('HLK-Pläne nach Ebene'), which TagMechanicalEquipment also uses. The other languages
        /// spell the discipline out.
        /// </summary>
        public static string CreateMechanicalPlansByLevel()
        {
            switch (CYROREXState.Instance.UILanguage)
            {
                case LanguageType.English_USA:
                default:
                    return "Mechanical Plans by Level";

                case LanguageType.German:
                    return "HLK-Pläne nach Ebene";

                case LanguageType.Spanish:
                    return "Planos mecánicos por nivel";

                case LanguageType.French:
                    return "Plans mécaniques par niveau";

                case LanguageType.Italian:
                    return "Piani meccanici per livello";

                case LanguageType.Brazilian_Portuguese:
                    return "Plantas mecânicas por nível";

                case LanguageType.English_GB:
                    return "Mechanical Plans by Level";

                case LanguageType.Polish:
                    return "Plany mechaniczne według poziomu";
            }
        }
        /// <summary>
        /// Scope-box counterpart of CreateMechanicalPlansByLevel, verbless like it. Example: with
        /// UILanguage = French it returns 'Plans mécaniques par zone de définition'. The fallback
        /// is 'Mechanical Plans by Scope Box'.
        /// </summary>
        public static string CreateMechanicalPlansByScopeBox()
        {
            switch (CYROREXState.Instance.UILanguage)
            {
                case LanguageType.English_USA:
                default:
                    return "Mechanical Plans by Scope Box";

                case LanguageType.German:
                    return "HLK-Pläne nach Bildausschnitt";

                case LanguageType.Spanish:
                    return "Planos mecánicos por caja de referencia";

                case LanguageType.French:
                    return "Plans mécaniques par zone de définition";

                case LanguageType.Italian:
                    return "Piani meccanici per riquadro di definizione";

                case LanguageType.Brazilian_Portuguese:
                    return "Plantas mecânicas por caixa de escopo";

                case LanguageType.English_GB:
                    return "Mechanical Plans by Scope Box";

                case LanguageType.Polish:
                    return "Plany mechaniczne według zakresu modelu";
            }
        }
        /// <summary>
        /// Plumbing plan label by level. Example: Spanish returns 'Planos de fontanería por nivel'
        /// and Italian 'Piani idraulici per livello'. As with every method here, the result depends
        /// only on the enum value at the moment of the call.
        /// </summary>
        public static string CreatePlumbingPlansByLevel()
        {
            switch (CYROREXState.Instance.UILanguage)
            {
                case LanguageType.English_USA:
                default:
                    return "Plumbing Plans by Level";

                case LanguageType.German:
                    return "Sanitärpläne nach Ebene";

                case LanguageType.Spanish:
                    return "Planos de fontanería por nivel";

                case LanguageType.French:
                    return "Plans de plomberie par niveau";

                case LanguageType.Italian:
                    return "Piani idraulici per livello";

                case LanguageType.Brazilian_Portuguese:
                    return "Plantas hidráulicas por nível";

                case LanguageType.English_GB:
                    return "Plumbing Plans by Level";

                case LanguageType.Polish:
                    return "Plany hydrauliczne według poziomu";
            }
        }
        /// <summary>
        /// Scope-box plumbing plan label. The Spanish branch joins its parts with ' - ' ('Planos de
        /// fontanería - caja de referencia') instead of the 'por' used in the other Spanish
        /// scope-box labels. A search for 'por caja' therefore finds every Spanish scope-box label
        /// except this one.
        /// </summary>
        public static string CreatePlumbingPlansByScopeBox()
        {
            switch (CYROREXState.Instance.UILanguage)
            {
                case LanguageType.English_USA:
                default:
                    return "Plumbing Plans by Scope Box";

                case LanguageType.German:
                    return "Sanitärpläne nach Bildausschnitt";

                case LanguageType.Spanish:
                    return "Planos de fontanería - caja de referencia";

                case LanguageType.French:
                    return "Plans de plomberie par zone de définition";

                case LanguageType.Italian:
                    return "Piani idraulici per riquadro di definizione";

                case LanguageType.Brazilian_Portuguese:
                    return "Plantas hidráulicas por caixa de escopo";

                case LanguageType.English_GB:
                    return "Plumbing Plans by Scope Box";

                case LanguageType.Polish:
                    return "Plany hydrauliczne według zakresu modelu";
            }
        }
        /// <summary>
        /// The method name starts with the verb, but the English text is the noun phrase 'Lighting
        /// Fixtures Dimensions'. German returns 'Beleuchtungskörper Bemaßung', while
        /// TagLightingFixtures uses 'Leuchten' for the same fixtures, so the two labels do not
        /// share a German noun.
        /// </summary>
        public static string DimensionLightingFixtures()
        {
            switch (CYROREXState.Instance.UILanguage)
            {
                case LanguageType.English_USA:
                default:
                    return "Lighting Fixtures Dimensions";

                case LanguageType.German:
                    return "Beleuchtungskörper Bemaßung";

                case LanguageType.Spanish:
                    return "Acotación de luminarias";

                case LanguageType.French:
                    return "Cotation des luminaires";

                case LanguageType.Italian:
                    return "Quotatura apparecchi illuminanti";

                case LanguageType.Brazilian_Portuguese:
                    return "Cotagem de luminárias";

                case LanguageType.English_GB:
                    return "Lighting Fixtures Dimensions";

                case LanguageType.Polish:
                    return "Wymiary opraw oświetleniowych";
            }
        }
        /// <summary>
        /// Plumbing fixture dimension label, again a noun phrase: 'Plumbing Fixtures Dimensions'
        /// for US, GB and the fallback. Example: Italian returns 'Quotatura apparecchi sanitari',
        /// with the same noun as TagPlumbingFixtures.
        /// </summary>
        public static string DimensionPlumbingFixtures()
        {
            switch (CYROREXState.Instance.UILanguage)
            {
                case LanguageType.English_USA:
                default:
                    return "Plumbing Fixtures Dimensions";

                case LanguageType.German:
                    return "Sanitärobjekte Bemaßung";

                case LanguageType.Spanish:
                    return "Acotación de aparatos sanitarios";

                case LanguageType.French:
                    return "Cotation des appareils sanitaires";

                case LanguageType.Italian:
                    return "Quotatura apparecchi sanitari";

                case LanguageType.Brazilian_Portuguese:
                    return "Cotagem de aparelhos sanitários";

                case LanguageType.English_GB:
                    return "Plumbing Fixtures Dimensions";

                case LanguageType.Polish:
                    return "Wymiary urządzeń sanitarnych";
            }
        }
        /// <summary>
        /// Generic model dimension label. Example: with UILanguage = French it returns 'Cotation
        /// des modèles génériques'. The English result, 'Generic Models Dimensions', follows the
        /// noun-first order of the two fixture methods above.
        /// </summary>
        public static string DimensionGenericModels()
        {
            switch (CYROREXState.Instance.UILanguage)
            {
                case LanguageType.English_USA:
                default:
                    return "Generic Models Dimensions";

                case LanguageType.German:
                    return "Allgemeine Modelle Bemaßung";

                case LanguageType.Spanish:
                    return "Acotación de modelos genéricos";

                case LanguageType.French:
                    return "Cotation des modèles génériques";

                case LanguageType.Italian:
                    return "Quotatura modelli generici";

                case LanguageType.Brazilian_Portuguese:
                    return "Cotagem de modelos genéricos";

                case LanguageType.English_GB:
                    return "Generic Models Dimensions";

                case LanguageType.Polish:
                    return "Wymiary modeli ogólnych";
            }
        }
        /// <summary>
        /// First of the bundle names. Each string ends or begins with 'Bundle' or its local word:
        /// German 'Paket', Spanish 'Paquete', French 'Lot', Italian 'Pacchetto', Polish 'Pakiet'.
        /// The translations here capitalise each main word, for example Spanish 'Paquete de Planos
        /// Ampliados'. The documentation bundles further down use sentence case instead.
        /// </summary>
        public static string EnlargedPlansBundle()
        {
            switch (CYROREXState.Instance.UILanguage)
            {
                case LanguageType.English_USA:
                default:
                    return "Enlarged Plans Bundle";

                case LanguageType.German:
                    return "Vergrößerte Pläne Paket";

                case LanguageType.Spanish:
                    return "Paquete de Planos Ampliados";

                case LanguageType.French:
                    return "Lot de Plans Agrandis";

                case LanguageType.Italian:
                    return "Pacchetto Piante Ingrandite";

                case LanguageType.Brazilian_Portuguese:
                    return "Pacote de Plantas Ampliadas";

                case LanguageType.English_GB:
                    return "Enlarged Plans Bundle";

                case LanguageType.Polish:
                    return "Pakiet Powiększonych Planów";
            }
        }
        /// <summary>
        /// Bundle label for floor plan annotation. Example: German returns 'Grundrisse Beschriften
        /// Paket' and Polish 'Pakiet Adnotacji Rzutów'. The French literal, "Lot d'Annotation de
        /// Plans d'Étage", contains two apostrophes and is returned unchanged.
        /// </summary>
        public static string AnnotateFloorPlansBundle()
        {
            switch (CYROREXState.Instance.UILanguage)
            {
                case LanguageType.English_USA:
                default:
                    return "Annotate Floor Plans Bundle";

                case LanguageType.German:
                    return "Grundrisse Beschriften Paket";

                case LanguageType.Spanish:
                    return "Paquete de Anotación de Plantas";

                case LanguageType.French:
                    return "Lot d'Annotation de Plans d'Étage";

                case LanguageType.Italian:
                    return "Pacchetto Annotazione Piante";

                case LanguageType.Brazilian_Portuguese:
                    return "Pacote de Anotação de Plantas";

                case LanguageType.English_GB:
                    return "Annotate Floor Plans Bundle";

                case LanguageType.Polish:
                    return "Pakiet Adnotacji Rzutów";
            }
        }
        /// <summary>
        /// The method name mentions elevations, but the English text for US, GB and the fallback is
        /// 'Curtain Wall Bundle'. Example: German returns 'Fassaden Paket' and Spanish 'Paquete de
        /// Muros Cortina'. The Fassaden and muro cortina stems are the same as in
        /// CreateCurtainWallElevations.
        /// </summary>
        public static string CurtainWallElevationsBundle()
        {
            switch (CYROREXState.Instance.UILanguage)
            {
                case LanguageType.English_USA:
                default:
                    return "Curtain Wall Bundle";

                case LanguageType.German:
                    return "Fassaden Paket";

                case LanguageType.Spanish:
                    return "Paquete de Muros Cortina";

                case LanguageType.French:
                    return "Lot de Murs-Rideaux";

                case LanguageType.Italian:
                    return "Pacchetto Facciate Continue";

                case LanguageType.Brazilian_Portuguese:
                    return "Pacote de Paredes Cortina";

                case LanguageType.English_GB:
                    return "Curtain Wall Bundle";

                case LanguageType.Polish:
                    return "Pakiet Ścian Osłonowych";
            }
        }
        /// <summary>
        /// Scope-box bundle label, using the same terms as the individual scope-box labels: German
        /// 'Bildausschnitt Paket', Polish 'Pakiet Zakresów Modelu'. The fallback is 'Scope Box
        /// Bundle'.
        /// </summary>
        public static string ScopeBoxBundle()
        {
            switch (CYROREXState.Instance.UILanguage)
            {
                case LanguageType.English_USA:
                default:
                    return "Scope Box Bundle";

                case LanguageType.German:
                    return "Bildausschnitt Paket";

                case LanguageType.Spanish:
                    return "Paquete de Cajas de Referencia";

                case LanguageType.French:
                    return "Lot de Zones de Définition";

                case LanguageType.Italian:
                    return "Pacchetto Riquadri di Definizione";

                case LanguageType.Brazilian_Portuguese:
                    return "Pacote de Caixas de Escopo";

                case LanguageType.English_GB:
                    return "Scope Box Bundle";

                case LanguageType.Polish:
                    return "Pakiet Zakresów Modelu";
            }
        }
        /// <summary>
        /// Floor tagging label. Example: Spanish returns 'Etiquetar suelos', and FloorDimensions
        /// also uses 'suelos'. Brazilian_Portuguese uses 'pisos' in both methods.
        /// </summary>
        public static string TagFloors()
        {
            switch (CYROREXState.Instance.UILanguage)
            {
                case LanguageType.English_USA:
                default:
                    return "Tag Floors";

                case LanguageType.German:
                    return "Böden beschriften";

                case LanguageType.Spanish:
                    return "Etiquetar suelos";

                case LanguageType.French:
                    return "Étiqueter les sols";

                case LanguageType.Italian:
                    return "Etichetta pavimenti";

                case LanguageType.Brazilian_Portuguese:
                    return "Etiquetar pisos";

                case LanguageType.English_GB:
                    return "Tag Floors";

                case LanguageType.Polish:
                    return "Oznacz stropy";
            }
        }
        /// <summary>
        /// Ceiling tagging label. Example: Italian returns 'Etichetta soffitti', and
        /// CeilingDimensions also uses 'soffitti'. German uses 'Decken' here and in
        /// 'Deckenmaßlinien'.
        /// </summary>
        public static string TagCeilings()
        {
            switch (CYROREXState.Instance.UILanguage)
            {
                case LanguageType.English_USA:
                default:
                    return "Tag Ceilings";

                case LanguageType.German:
                    return "Decken beschriften";

                case LanguageType.Spanish:
                    return "Etiquetar techos";

                case LanguageType.French:
                    return "Étiqueter les plafonds";

                case LanguageType.Italian:
                    return "Etichetta soffitti";

                case LanguageType.Brazilian_Portuguese:
                    return "Etiquetar tetos";

                case LanguageType.English_GB:
                    return "Tag Ceilings";

                case LanguageType.Polish:
                    return "Oznacz sufity";
            }
        }
        /// <summary>
        /// Casework dimension label. Example: Brazilian_Portuguese returns 'Cotagem de marcenaria'.
        /// The German text 'Einbaumöbel Bemaßung' puts a space before 'Bemaßung', the same style as
        /// the fixture and generic model labels.
        /// </summary>
        public static string CaseworkDimensions()
        {
            switch (CYROREXState.Instance.UILanguage)
            {
                case LanguageType.English_USA:
                default:
                    return "Casework Dimensions";

                case LanguageType.German:
                    return "Einbaumöbel Bemaßung";

                case LanguageType.Spanish:
                    return "Acotación de carpintería";

                case LanguageType.French:
                    return "Cotation de la menuiserie";

                case LanguageType.Italian:
                    return "Quotatura arredamento fisso";

                case LanguageType.Brazilian_Portuguese:
                    return "Cotagem de marcenaria";

                case LanguageType.English_GB:
                    return "Casework Dimensions";

                case LanguageType.Polish:
                    return "Wymiary zabudowy stałej";
            }
        }
        /// <summary>
        /// The English, German and French literals contain an ampersand: 'Door &amp; Window
        /// Dimensions', 'Türen &amp; Fenster Bemaßung', 'Cotation portes &amp; fenêtres'. Any place
        /// that builds markup or a format string from these labels must escape that character. The
        /// other languages spell the conjunction out.
        /// </summary>
        public static string DoorWindowDimensions()
        {
            switch (CYROREXState.Instance.UILanguage)
            {
                case LanguageType.English_USA:
                default:
                    return "Door & Window Dimensions";

                case LanguageType.German:
                    return "Türen & Fenster Bemaßung";

                case LanguageType.Spanish:
                    return "Acotación de puertas y ventanas";

                case LanguageType.French:
                    return "Cotation portes & fenêtres";

                case LanguageType.Italian:
                    return "Quotatura porte e finestre";

                case LanguageType.Brazilian_Portuguese:
                    return "Cotagem de portas e janelas";

                case LanguageType.English_GB:
                    return "Door & Window Dimensions";

                case LanguageType.Polish:
                    return "Wymiary drzwi i okien";
            }
        }
        /// <summary>
        /// Framing tagging label. Example: French returns "Étiqueter l'ossature", with the same
        /// noun as StructuralFramingDimensions. Polish returns 'Oznacz konstrukcję nośną'.
        /// </summary>
        public static string TagStructuralFraming()
        {
            switch (CYROREXState.Instance.UILanguage)
            {
                case LanguageType.English_USA:
                default:
                    return "Tag Structural Framing";

                case LanguageType.German:
                    return "Tragwerk beschriften";

                case LanguageType.Spanish:
                    return "Etiquetar estructura";

                case LanguageType.French:
                    return "Étiqueter l'ossature";

                case LanguageType.Italian:
                    return "Etichetta ossatura strutturale";

                case LanguageType.Brazilian_Portuguese:
                    return "Etiquetar estrutura";

                case LanguageType.English_GB:
                    return "Tag Structural Framing";

                case LanguageType.Polish:
                    return "Oznacz konstrukcję nośną";
            }
        }
        /// <summary>
        /// Foundation tagging label. Example: German returns 'Fundamente beschriften'. The
        /// English_GB case gives 'Tag Structural Foundations', identical to the US and fallback
        /// result.
        /// </summary>
        public static string TagStructuralFoundations()
        {
            switch (CYROREXState.Instance.UILanguage)
            {
                case LanguageType.English_USA:
                default:
                    return "Tag Structural Foundations";

                case LanguageType.German:
                    return "Fundamente beschriften";

                case LanguageType.Spanish:
                    return "Etiquetar cimentaciones";

                case LanguageType.French:
                    return "Étiqueter les fondations";

                case LanguageType.Italian:
                    return "Etichetta fondazioni";

                case LanguageType.Brazilian_Portuguese:
                    return "Etiquetar fundações";

                case LanguageType.English_GB:
                    return "Tag Structural Foundations";

                case LanguageType.Polish:
                    return "Oznacz fundamenty";
            }
        }
        /// <summary>
        /// Mechanical equipment tagging label. Example: with UILanguage = Italian it returns
        /// 'Etichetta apparecchiature meccaniche'. MechanicalEquipmentDimensions uses
        /// 'attrezzature' in Italian, so the two labels for this equipment use different Italian
        /// nouns.
        /// </summary>
        public static string TagMechanicalEquipment()
        {
            switch (CYROREXState.Instance.UILanguage)
            {
                case LanguageType.English_USA:
                default:
                    return "Tag Mechanical Equipment";

                case LanguageType.German:
                    return "HLK-Geräte beschriften";

                case LanguageType.Spanish:
                    return "Etiquetar equipos mecánicos";

                case LanguageType.French:
                    return "Étiqueter les équipements mécaniques";

                case LanguageType.Italian:
                    return "Etichetta apparecchiature meccaniche";

                case LanguageType.Brazilian_Portuguese:
                    return "Etiquetar equipamentos mecânicos";

                case LanguageType.English_GB:
                    return "Tag Mechanical Equipment";

                case LanguageType.Polish:
                    return "Oznacz urządzenia mechaniczne";
            }
        }
        /// <summary>
        /// Duct dimension label. Example: French returns 'Cotation des gaines' and German
        /// 'Kanalbemaßung'. Nothing is cached between calls, so switching UILanguage from German to
        /// French changes the next result from the first text to the second.
        /// </summary>
        public static string DuctDimensions()
        {
            switch (CYROREXState.Instance.UILanguage)
            {
                case LanguageType.English_USA:
                default:
                    return "Duct Dimensions";

                case LanguageType.German:
                    return "Kanalbemaßung";

                case LanguageType.Spanish:
                    return "Acotación de conductos";

                case LanguageType.French:
                    return "Cotation des gaines";

                case LanguageType.Italian:
                    return "Quotatura canali";

                case LanguageType.Brazilian_Portuguese:
                    return "Cotagem de dutos";

                case LanguageType.English_GB:
                    return "Duct Dimensions";

                case LanguageType.Polish:
                    return "Wymiary kanałów";
            }
        }
        /// <summary>
        /// Air terminal dimension label. Example: French returns "Cotation des bouches d'aération",
        /// whose apostrophe is part of the literal. The fallback and both English cases return 'Air
        /// Terminal Dimensions'.
        /// </summary>
        public static string AirTerminalDimensions()
        {
            switch (CYROREXState.Instance.UILanguage)
            {
                case LanguageType.English_USA:
                default:
                    return "Air Terminal Dimensions";

                case LanguageType.German:
                    return "Luftauslass Bemaßung";

                case LanguageType.Spanish:
                    return "Acotación de terminales de aire";

                case LanguageType.French:
                    return "Cotation des bouches d'aération";

                case LanguageType.Italian:
                    return "Quotatura terminali aria";

                case LanguageType.Brazilian_Portuguese:
                    return "Cotagem de terminais de ar";

                case LanguageType.English_GB:
                    return "Air Terminal Dimensions";

                case LanguageType.Polish:
                    return "Wymiary nawiewników";
            }
        }
        /// <summary>
        /// Label for MEP fabrication dimensions. The abbreviation MEP stays in every language, for
        /// example Italian 'Quotatura prefabbricati MEP' and Polish 'Wymiary prefabrykatów MEP'.
        /// MEPDocumentationBundle keeps it the same way.
        /// </summary>
        public static string MEPFabricationDimensions()
        {
            switch (CYROREXState.Instance.UILanguage)
            {
                case LanguageType.English_USA:
                default:
                    return "MEP Fabrication Dimensions";

                case LanguageType.German:
                    return "MEP Fertigteile Bemaßung";

                case LanguageType.Spanish:
                    return "Acotación de fabricación MEP";

                case LanguageType.French:
                    return "Cotation fabrication MEP";

                case LanguageType.Italian:
                    return "Quotatura prefabbricati MEP";

                case LanguageType.Brazilian_Portuguese:
                    return "Cotagem de fabricação MEP";

                case LanguageType.English_GB:
                    return "MEP Fabrication Dimensions";

                case LanguageType.Polish:
                    return "Wymiary prefabrykatów MEP";
            }
        }
        /// <summary>
        /// Verbless like the other discipline plan labels, despite Create in its name. Example:
        /// Spanish returns 'Planos de protección contra incendios por nivel', and German returns
        /// 'Brandschutzpläne nach Ebene'.
        /// </summary>
        public static string CreateFireProtectionPlansByLevel()
        {
            switch (CYROREXState.Instance.UILanguage)
            {
                case LanguageType.English_USA:
                default:
                    return "Fire Protection Plans by Level";

                case LanguageType.German:
                    return "Brandschutzpläne nach Ebene";

                case LanguageType.Spanish:
                    return "Planos de protección contra incendios por nivel";

                case LanguageType.French:
                    return "Plans de protection incendie par niveau";

                case LanguageType.Italian:
                    return "Piani antincendio per livello";

                case LanguageType.Brazilian_Portuguese:
                    return "Plantas de proteção contra incêndio por nível";

                case LanguageType.English_GB:
                    return "Fire Protection Plans by Level";

                case LanguageType.Polish:
                    return "Plany ochrony przeciwpożarowej według poziomu";
            }
        }
        /// <summary>
        /// Scope-box fire protection plan label. Example: Brazilian_Portuguese returns 'Plantas de
        /// proteção contra incêndio por caixa de escopo'. German returns 'Brandschutzpläne nach
        /// Bildausschnitt', with no verb, as in the by-level variant.
        /// </summary>
        public static string CreateFireProtectionPlansByScopeBox()
        {
            switch (CYROREXState.Instance.UILanguage)
            {
                case LanguageType.English_USA:
                default:
                    return "Fire Protection Plans by Scope Box";

                case LanguageType.German:
                    return "Brandschutzpläne nach Bildausschnitt";

                case LanguageType.Spanish:
                    return "Planos de protección contra incendios por caja de referencia";

                case LanguageType.French:
                    return "Plans de protection incendie par zone de définition";

                case LanguageType.Italian:
                    return "Piani antincendio per riquadro di definizione";

                case LanguageType.Brazilian_Portuguese:
                    return "Plantas de proteção contra incêndio por caixa de escopo";

                case LanguageType.English_GB:
                    return "Fire Protection Plans by Scope Box";

                case LanguageType.Polish:
                    return "Plany ochrony przeciwpożarowej według zakresu modelu";
            }
        }
        /// <summary>
        /// Electrical equipment tagging label. Example: German returns 'Elektrische Geräte
        /// beschriften'. ElectricalEquipmentDimensions uses 'Elektroinstallation' in German, so the
        /// two labels for this equipment do not share a German noun.
        /// </summary>
        public static string TagElectricalEquipment()
        {
            switch (CYROREXState.Instance.UILanguage)
            {
                case LanguageType.English_USA:
                default:
                    return "Tag Electrical Equipment";

                case LanguageType.German:
                    return "Elektrische Geräte beschriften";

                case LanguageType.Spanish:
                    return "Etiquetar equipos eléctricos";

                case LanguageType.French:
                    return "Étiqueter les équipements électriques";

                case LanguageType.Italian:
                    return "Etichetta apparecchiature elettriche";

                case LanguageType.Brazilian_Portuguese:
                    return "Etiquetar equipamentos elétricos";

                case LanguageType.English_GB:
                    return "Tag Electrical Equipment";

                case LanguageType.Polish:
                    return "Oznacz urządzenia elektryczne";
            }
        }
        /// <summary>
        /// Lighting fixture tagging label. Example: Italian returns 'Etichetta apparecchi
        /// illuminanti', with the same noun as DimensionLightingFixtures. In German the two methods
        /// use different nouns.
        /// </summary>
        public static string TagLightingFixtures()
        {
            switch (CYROREXState.Instance.UILanguage)
            {
                case LanguageType.English_USA:
                default:
                    return "Tag Lighting Fixtures";

                case LanguageType.German:
                    return "Leuchten beschriften";

                case LanguageType.Spanish:
                    return "Etiquetar luminarias";

                case LanguageType.French:
                    return "Étiqueter les luminaires";

                case LanguageType.Italian:
                    return "Etichetta apparecchi illuminanti";

                case LanguageType.Brazilian_Portuguese:
                    return "Etiquetar luminárias";

                case LanguageType.English_GB:
                    return "Tag Lighting Fixtures";

                case LanguageType.Polish:
                    return "Oznacz oprawy oświetleniowe";
            }
        }
        /// <summary>
        /// Cable tray dimension label. Example: Brazilian_Portuguese returns 'Cotagem de
        /// eletrocalhas' and Polish 'Wymiary drabinek kablowych'. US, GB and the fallback return
        /// 'Cable Tray Dimensions'.
        /// </summary>
        public static string CableTrayDimensions()
        {
            switch (CYROREXState.Instance.UILanguage)
            {
                case LanguageType.English_USA:
                default:
                    return "Cable Tray Dimensions";

                case LanguageType.German:
                    return "Kabelbahn Bemaßung";

                case LanguageType.Spanish:
                    return "Acotación de bandejas de cables";

                case LanguageType.French:
                    return "Cotation des chemins de câbles";

                case LanguageType.Italian:
                    return "Quotatura passerelle cavi";

                case LanguageType.Brazilian_Portuguese:
                    return "Cotagem de eletrocalhas";

                case LanguageType.English_GB:
                    return "Cable Tray Dimensions";

                case LanguageType.Polish:
                    return "Wymiary drabinek kablowych";
            }
        }
        /// <summary>
        /// Electrical equipment dimension label. Its German text, 'Elektroinstallation Bemaßung',
        /// is close in wording to ElectricalFixtureDimensions' 'Maßlinien für
        /// Elektroinstallationen'. The two German labels differ mainly in form, so check both when
        /// editing either.
        /// </summary>
        public static string ElectricalEquipmentDimensions()
        {
            switch (CYROREXState.Instance.UILanguage)
            {
                case LanguageType.English_USA:
                default:
                    return "Electrical Equipment Dimensions";

                case LanguageType.German:
                    return "Elektroinstallation Bemaßung";

                case LanguageType.Spanish:
                    return "Acotación de equipos eléctricos";

                case LanguageType.French:
                    return "Cotation des équipements électriques";

                case LanguageType.Italian:
                    return "Quotatura apparecchiature elettriche";

                case LanguageType.Brazilian_Portuguese:
                    return "Cotagem de equipamentos elétricos";

                case LanguageType.English_GB:
                    return "Electrical Equipment Dimensions";

                case LanguageType.Polish:
                    return "Wymiary urządzeń elektrycznych";
            }
        }
        /// <summary>
        /// Plumbing fixture tagging label. Example: French returns 'Étiqueter les appareils
        /// sanitaires', with the same noun as DimensionPlumbingFixtures. German uses
        /// 'Sanitärobjekte' in both methods.
        /// </summary>
        public static string TagPlumbingFixtures()
        {
            switch (CYROREXState.Instance.UILanguage)
            {
                case LanguageType.English_USA:
                default:
                    return "Tag Plumbing Fixtures";

                case LanguageType.German:
                    return "Sanitärobjekte beschriften";

                case LanguageType.Spanish:
                    return "Etiquetar aparatos sanitarios";

                case LanguageType.French:
                    return "Étiqueter les appareils sanitaires";

                case LanguageType.Italian:
                    return "Etichetta apparecchi sanitari";

                case LanguageType.Brazilian_Portuguese:
                    return "Etiquetar aparelhos sanitários";

                case LanguageType.English_GB:
                    return "Tag Plumbing Fixtures";

                case LanguageType.Polish:
                    return "Oznacz urządzenia sanitarne";
            }
        }
        /// <summary>
        /// Pipe dimension label. Example: Spanish returns 'Acotación de tuberías' and Italian
        /// 'Quotatura tubazioni'. A LanguageType value without a case returns 'Pipe Dimensions'.
        /// </summary>
        public static string PipeDimensions()
        {
            switch (CYROREXState.Instance.UILanguage)
            {
                case LanguageType.English_USA:
                default:
                    return "Pipe Dimensions";

                case LanguageType.German:
                    return "Rohrbemaßung";

                case LanguageType.Spanish:
                    return "Acotación de tuberías";

                case LanguageType.French:
                    return "Cotation des tuyaux";

                case LanguageType.Italian:
                    return "Quotatura tubazioni";

                case LanguageType.Brazilian_Portuguese:
                    return "Cotagem de tubulações";

                case LanguageType.English_GB:
                    return "Pipe Dimensions";

                case LanguageType.Polish:
                    return "Wymiary rur";
            }
        }
        /// <summary>
        /// Documentation bundle label for structural work. From here on the bundle translations use
        /// sentence case, for example Spanish 'Paquete de documentación estructural'. The earlier
        /// bundle labels are title-cased instead.
        /// </summary>
        public static string StructuralDocumentationBundle()
        {
            switch (CYROREXState.Instance.UILanguage)
            {
                case LanguageType.English_USA:
                default:
                    return "Structural Documentation Bundle";

                case LanguageType.German:
                    return "Tragwerksdokumentation Paket";

                case LanguageType.Spanish:
                    return "Paquete de documentación estructural";

                case LanguageType.French:
                    return "Lot de documentation structurelle";

                case LanguageType.Italian:
                    return "Pacchetto documentazione strutturale";

                case LanguageType.Brazilian_Portuguese:
                    return "Pacote de documentação estrutural";

                case LanguageType.English_GB:
                    return "Structural Documentation Bundle";

                case LanguageType.Polish:
                    return "Pakiet dokumentacji konstrukcyjnej";
            }
        }
        /// <summary>
        /// MEP documentation bundle label. Example: German returns 'MEP Dokumentation Paket'. The
        /// English result for US, GB and the fallback is 'MEP Documentation Bundle'.
        /// </summary>
        public static string MEPDocumentationBundle()
        {
            switch (CYROREXState.Instance.UILanguage)
            {
                case LanguageType.English_USA:
                default:
                    return "MEP Documentation Bundle";

                case LanguageType.German:
                    return "MEP Dokumentation Paket";

                case LanguageType.Spanish:
                    return "Paquete de documentación MEP";

                case LanguageType.French:
                    return "Lot de documentation MEP";

                case LanguageType.Italian:
                    return "Pacchetto documentazione MEP";

                case LanguageType.Brazilian_Portuguese:
                    return "Pacote de documentação MEP";

                case LanguageType.English_GB:
                    return "MEP Documentation Bundle";

                case LanguageType.Polish:
                    return "Pakiet dokumentacji MEP";
            }
        }
        /// <summary>
        /// Bundle label for interior elevations. Its texts are the InteriorElevations label plus
        /// the local bundle word, for example German 'Innenansichten Paket' against
        /// 'Innenansichten'. A wording change in one method usually means the same change in the
        /// other.
        /// </summary>
        public static string InteriorElevationsBundle()
        {
            switch (CYROREXState.Instance.UILanguage)
            {
                case LanguageType.English_USA:
                default:
                    return "Interior Elevations Bundle";

                case LanguageType.German:
                    return "Innenansichten Paket";

                case LanguageType.Spanish:
                    return "Paquete de alzados interiores";

                case LanguageType.French:
                    return "Lot d'élévations intérieures";

                case LanguageType.Italian:
                    return "Pacchetto prospetti interni";

                case LanguageType.Brazilian_Portuguese:
                    return "Pacote de elevações internas";

                case LanguageType.English_GB:
                    return "Interior Elevations Bundle";

                case LanguageType.Polish:
                    return "Pakiet elewacji wewnętrznych";
            }
        }
        /// <summary>
        /// Full floor plan documentation bundle label. German hyphenates its compound:
        /// 'Vollständige Grundriss-Dokumentation Paket'. Polish returns 'Pakiet pełnej dokumentacji
        /// rzutów', using 'rzutów' as AnnotateFloorPlansBundle does.
        /// </summary>
        public static string FullFloorPlanDocumentationBundle()
        {
            switch (CYROREXState.Instance.UILanguage)
            {
                case LanguageType.English_USA:
                default:
                    return "Full Floor Plan Documentation Bundle";

                case LanguageType.German:
                    return "Vollständige Grundriss-Dokumentation Paket";

                case LanguageType.Spanish:
                    return "Paquete de documentación completa de plantas";

                case LanguageType.French:
                    return "Lot de documentation complète des plans d'étage";

                case LanguageType.Italian:
                    return "Pacchetto documentazione completa piante";

                case LanguageType.Brazilian_Portuguese:
                    return "Pacote de documentação completa de plantas";

                case LanguageType.English_GB:
                    return "Full Floor Plan Documentation Bundle";

                case LanguageType.Polish:
                    return "Pakiet pełnej dokumentacji rzutów";
            }
        }
        /// <summary>
        /// Assembly documentation bundle label. Example: Polish returns 'Pakiet dokumentacji
        /// złożeń', while CreateSheetsByAssembly uses 'zespołu'. German uses the 'Baugruppe' stem
        /// in both methods.
        /// </summary>
        public static string AssemblyDocumentationBundle()
        {
            switch (CYROREXState.Instance.UILanguage)
            {
                case LanguageType.English_USA:
                default:
                    return "Assembly Documentation Bundle";

                case LanguageType.German:
                    return "Baugruppen-Dokumentation Paket";

                case LanguageType.Spanish:
                    return "Paquete de documentación de conjuntos";

                case LanguageType.French:
                    return "Lot de documentation d'assemblage";

                case LanguageType.Italian:
                    return "Pacchetto documentazione assemblaggi";

                case LanguageType.Brazilian_Portuguese:
                    return "Pacote de documentação de montagens";

                case LanguageType.English_GB:
                    return "Assembly Documentation Bundle";

                case LanguageType.Polish:
                    return "Pakiet dokumentacji złożeń";
            }
        }
        /// <summary>
        /// Separate from TagWallsWindowsRoomAndDoors: this label has no walls and uses the plural
        /// 'Rooms'. Its German verb is 'markieren', and French and Italian use 'Annoter' and
        /// 'Annotare'. The other tagging labels use 'beschriften', 'Étiqueter' and 'Etichetta'.
        /// Example: Spanish returns 'Etiquetar ventanas, salas y puertas'.
        /// </summary>
        public static string TagWindowsRoomsAndDoors()
        {
            switch (CYROREXState.Instance.UILanguage)
            {
                case LanguageType.English_USA:
                default:
                    return "Tag Windows, Rooms and Doors";

                case LanguageType.German:
                    return "Fenster, Räume und Türen markieren";

                case LanguageType.Spanish:
                    return "Etiquetar ventanas, salas y puertas";

                case LanguageType.French:
                    return "Annoter les fenêtres, pièces et portes";

                case LanguageType.Italian:
                    return "Annotare finestre, stanze e porte";

                case LanguageType.Brazilian_Portuguese:
                    return "Etiquetar janelas, salas e portas";

                case LanguageType.English_GB:
                    return "Tag Windows, Rooms and Doors";

                case LanguageType.Polish:
                    return "Oznacz okna, pomieszczenia i drzwi";
            }
        }
        /// <summary>
        /// Ceiling dimension label. Spanish, French, Italian and Brazilian_Portuguese use
        /// 'Dimensiones', 'Dimensions', 'Dimensioni' and 'Dimensões' here. The earlier dimension
        /// labels use 'Acotación', 'Cotation', 'Quotatura' and 'Cotagem' instead. German uses
        /// 'Maßlinien' instead of 'Bemaßung'. The methods from here to SpecialtyEquipmentDimensions
        /// follow this same style.
        /// </summary>
        public static string CeilingDimensions()
        {
            switch (CYROREXState.Instance.UILanguage)
            {
                case LanguageType.English_USA:
                default:
                    return "Ceiling Dimensions";

                case LanguageType.German:
                    return "Deckenmaßlinien";

                case LanguageType.Spanish:
                    return "Dimensiones de techos";

                case LanguageType.French:
                    return "Dimensions des plafonds";

                case LanguageType.Italian:
                    return "Dimensioni soffitti";

                case LanguageType.Brazilian_Portuguese:
                    return "Dimensões de tetos";

                case LanguageType.English_GB:
                    return "Ceiling Dimensions";

                case LanguageType.Polish:
                    return "Wymiary sufitów";
            }
        }
        /// <summary>
        /// Floor dimension label in the CeilingDimensions style. Example: German returns
        /// 'Bodenmaßlinien' and Spanish 'Dimensiones de suelos'. The fallback is 'Floor
        /// Dimensions'.
        /// </summary>
        public static string FloorDimensions()
        {
            switch (CYROREXState.Instance.UILanguage)
            {
                case LanguageType.English_USA:
                default:
                    return "Floor Dimensions";

                case LanguageType.German:
                    return "Bodenmaßlinien";

                case LanguageType.Spanish:
                    return "Dimensiones de suelos";

                case LanguageType.French:
                    return "Dimensions des sols";

                case LanguageType.Italian:
                    return "Dimensioni pavimenti";

                case LanguageType.Brazilian_Portuguese:
                    return "Dimensões de pisos";

                case LanguageType.English_GB:
                    return "Floor Dimensions";

                case LanguageType.Polish:
                    return "Wymiary podłóg";
            }
        }
        /// <summary>
        /// Furniture dimension label. Example: Italian returns 'Dimensioni mobili' and Polish
        /// 'Wymiary mebli'. US, GB and the fallback return 'Furniture Dimensions'.
        /// </summary>
        public static string FurnitureDimensions()
        {
            switch (CYROREXState.Instance.UILanguage)
            {
                case LanguageType.English_USA:
                default:
                    return "Furniture Dimensions";

                case LanguageType.German:
                    return "Möbelmaßlinien";

                case LanguageType.Spanish:
                    return "Dimensiones de mobiliario";

                case LanguageType.French:
                    return "Dimensions du mobilier";

                case LanguageType.Italian:
                    return "Dimensioni mobili";

                case LanguageType.Brazilian_Portuguese:
                    return "Dimensões de mobiliário";

                case LanguageType.English_GB:
                    return "Furniture Dimensions";

                case LanguageType.Polish:
                    return "Wymiary mebli";
            }
        }
        /// <summary>
        /// Level dimension label. German uses 'Geschoss' here ('Geschossmaßlinien'), while the
        /// by-level labels above use 'Ebene'. A search for one German term does not find both.
        /// </summary>
        public static string LevelDimensions()
        {
            switch (CYROREXState.Instance.UILanguage)
            {
                case LanguageType.English_USA:
                default:
                    return "Level Dimensions";

                case LanguageType.German:
                    return "Geschossmaßlinien";

                case LanguageType.Spanish:
                    return "Dimensiones de niveles";

                case LanguageType.French:
                    return "Dimensions des niveaux";

                case LanguageType.Italian:
                    return "Dimensioni livelli";

                case LanguageType.Brazilian_Portuguese:
                    return "Dimensões de níveis";

                case LanguageType.English_GB:
                    return "Level Dimensions";

                case LanguageType.Polish:
                    return "Wymiary poziomów";
            }
        }
        /// <summary>
        /// Railing dimension label. Example: French returns 'Dimensions des garde-corps', with a
        /// hyphen inside the literal. Brazilian_Portuguese returns 'Dimensões de corrimãos'.
        /// </summary>
        public static string RailingDimensions()
        {
            switch (CYROREXState.Instance.UILanguage)
            {
                case LanguageType.English_USA:
                default:
                    return "Railing Dimensions";

                case LanguageType.German:
                    return "Geländermaßlinien";

                case LanguageType.Spanish:
                    return "Dimensiones de barandillas";

                case LanguageType.French:
                    return "Dimensions des garde-corps";

                case LanguageType.Italian:
                    return "Dimensioni ringhiere";

                case LanguageType.Brazilian_Portuguese:
                    return "Dimensões de corrimãos";

                case LanguageType.English_GB:
                    return "Railing Dimensions";

                case LanguageType.Polish:
                    return "Wymiary balustrad";
            }
        }
        /// <summary>
        /// Mechanical equipment dimension label. German uses a 'Maßlinien für' phrase here
        /// ('Maßlinien für mechanische Anlagen'). The 'HLK' abbreviation found in
        /// TagMechanicalEquipment and the mechanical plan labels does not appear.
        /// </summary>
        public static string MechanicalEquipmentDimensions()
        {
            switch (CYROREXState.Instance.UILanguage)
            {
                case LanguageType.English_USA:
                default:
                    return "Mechanical Equipment Dimensions";

                case LanguageType.German:
                    return "Maßlinien für mechanische Anlagen";

                case LanguageType.Spanish:
                    return "Dimensiones de equipos mecánicos";

                case LanguageType.French:
                    return "Dimensions des équipements mécaniques";

                case LanguageType.Italian:
                    return "Dimensioni attrezzature meccaniche";

                case LanguageType.Brazilian_Portuguese:
                    return "Dimensões de equipamentos mecânicos";

                case LanguageType.English_GB:
                    return "Mechanical Equipment Dimensions";

                case LanguageType.Polish:
                    return "Wymiary urządzeń mechanicznych";
            }
        }
        /// <summary>
        /// Electrical fixture dimension label. Example: with UILanguage = Spanish it returns
        /// 'Dimensiones de instalaciones eléctricas'. Compare ElectricalEquipmentDimensions, which
        /// returns 'Acotación de equipos eléctricos' for the same language.
        /// </summary>
        public static string ElectricalFixtureDimensions()
        {
            switch (CYROREXState.Instance.UILanguage)
            {
                case LanguageType.English_USA:
                default:
                    return "Electrical Fixture Dimensions";

                case LanguageType.German:
                    return "Maßlinien für Elektroinstallationen";

                case LanguageType.Spanish:
                    return "Dimensiones de instalaciones eléctricas";

                case LanguageType.French:
                    return "Dimensions des installations électriques";

                case LanguageType.Italian:
                    return "Dimensioni apparecchi elettrici";

                case LanguageType.Brazilian_Portuguese:
                    return "Dimensões de instalações elétricas";

                case LanguageType.English_GB:
                    return "Electrical Fixture Dimensions";

                case LanguageType.Polish:
                    return "Wymiary opraw elektrycznych";
            }
        }
        /// <summary>
        /// Plumbing equipment dimension label. Example: Italian returns 'Dimensioni attrezzature
        /// idrauliche' and Polish 'Wymiary urządzeń hydraulicznych'. US, GB and the fallback share
        /// 'Plumbing Equipment Dimensions'.
        /// </summary>
        public static string PlumbingEquipmentDimensions()
        {
            switch (CYROREXState.Instance.UILanguage)
            {
                case LanguageType.English_USA:
                default:
                    return "Plumbing Equipment Dimensions";

                case LanguageType.German:
                    return "Maßlinien für Sanitäranlagen";

                case LanguageType.Spanish:
                    return "Dimensiones de equipos de fontanería";

                case LanguageType.French:
                    return "Dimensions des équipements de plomberie";

                case LanguageType.Italian:
                    return "Dimensioni attrezzature idrauliche";

                case LanguageType.Brazilian_Portuguese:
                    return "Dimensões de equipamentos hidráulicos";

                case LanguageType.English_GB:
                    return "Plumbing Equipment Dimensions";

                case LanguageType.Polish:
                    return "Wymiary urządzeń hydraulicznych";
            }
        }
        /// <summary>
        /// Specialty equipment dimension label. Example: German returns 'Maßlinien für
        /// Spezialausstattung'. Like every method in the class, it takes no arguments and never
        /// returns null.
        /// </summary>
        public static string SpecialtyEquipmentDimensions()
        {
            switch (CYROREXState.Instance.UILanguage)
            {
                case LanguageType.English_USA:
                default:
                    return "Specialty Equipment Dimensions";

                case LanguageType.German:
                    return "Maßlinien für Spezialausstattung";

                case LanguageType.Spanish:
                    return "Dimensiones de equipos especiales";

                case LanguageType.French:
                    return "Dimensions des équipements spéciaux";

                case LanguageType.Italian:
                    return "Dimensioni attrezzature speciali";

                case LanguageType.Brazilian_Portuguese:
                    return "Dimensões de equipamentos especiais";

                case LanguageType.English_GB:
                    return "Specialty Equipment Dimensions";

                case LanguageType.Polish:
                    return "Wymiary wyposażenia specjalnego";
            }
        }
        /// <summary>
        /// Interior elevation label without the bundle word, paired with InteriorElevationsBundle.
        /// Example: French returns 'Élévations intérieures'. A LanguageType value without a case
        /// returns 'Interior Elevations'.
        /// </summary>
        public static string InteriorElevations()
        {
            switch (CYROREXState.Instance.UILanguage)
            {
                case LanguageType.English_USA:
                default:
                    return "Interior Elevations";

                case LanguageType.German:
                    return "Innenansichten";

                case LanguageType.Spanish:
                    return "Alzados interiores";

                case LanguageType.French:
                    return "Élévations intérieures";

                case LanguageType.Italian:
                    return "Prospetti interni";

                case LanguageType.Brazilian_Portuguese:
                    return "Elevações internas";

                case LanguageType.English_GB:
                    return "Interior Elevations";

                case LanguageType.Polish:
                    return "Elewacje wewnętrzne";
            }
        }
    }
}
