/*
 * Supplies the fixed interface captions for sheet packs, layouts, zones, view arrangement,
 * view-to-sheet mapping, dialog buttons and task/bundle commands, each in one of seven languages.
 * Every method reads CYROREXState.Instance.UILanguage at call time and picks a literal through its
 * own switch. No fields, caches or shared state are involved. None of the methods calls another,
 * so they can be called in any order as long as the state singleton exists. OkString is the one
 * method that skips the language lookup. Because nothing is cached, callers must fetch labels
 * again after the language changes.
 */
using EvraVio.CYROREX.Model.Enums;

namespace EvraVio.CYROREX.Model.LanguageConverter
{
    public static partial class LanguageConverter
    {
        /// <summary>
        /// Each call reads CYROREXState.Instance.UILanguage at that moment, so the label follows the
        /// current language setting. A caller that stores the returned text keeps the old language
        /// until it calls again.
        /// </summary>
        public static string SheetPackGroupString()
        {
            // CYROREXState.Instance is dereferenced without a null check, so every method in this
            // class expects the state singleton to exist before any label is requested.
            switch (CYROREXState.Instance.UILanguage)
            {
                // English_USA has no statement of its own, so C# falls through to the English_GB
                // return. Both English variants therefore share one string, and there is no way to
                // give them different spellings without splitting the case.
                case LanguageType.English_USA:
                case LanguageType.English_GB:
                    return "Sheet Pack Group";
                case LanguageType.German:
                    return "Planpaketgruppe";
                case LanguageType.Spanish:
                    return "Grupo de paquete de planos";
                case LanguageType.French:
                    return "Groupe de pack de feuilles";
                case LanguageType.Italian:
                    return "Gruppo pacchetto tavole";
                case LanguageType.Brazilian_Portuguese:
                    return "Grupo de pacote de folhas";
                case LanguageType.Polish:
                    return "Grupa pakietu arkuszy";
                // default catches every LanguageType value not named above, including an integer
                // cast to the enum that matches no member. It returns the same text as the English
                // cases, so an unsupported language shows English instead of throwing. The English
                // wording is written twice, here and in the English case, and both must be edited
                // together to stay identical.
                default:
                    return "Sheet Pack Group";
            }
        }

        /// <summary>
        /// This is the title-case mapping caption; MapViewsToSheetsString below is an all-caps
        /// counterpart. The two match, apart from letter case, only in English, Spanish, French and
        /// Italian. German ("mit" against "zu"), Brazilian Portuguese ("com" against "para") and
        /// Polish ("z arkuszami" against "do arkuszy") use different wording. Code that expects one
        /// caption to be the uppercased form of the other would break in those languages.
        /// </summary>
        public static string MapViewsWithSheetsString()
        {
            switch (CYROREXState.Instance.UILanguage)
            {
                case LanguageType.English_USA:
                case LanguageType.English_GB:
                    return "Map Views With Sheets";
                case LanguageType.German:
                    return "Ansichten mit Plänen zuordnen";
                case LanguageType.Spanish:
                    return "Asignar vistas a planos";
                case LanguageType.French:
                    return "Associer les vues aux feuilles";
                case LanguageType.Italian:
                    return "Associa viste a tavole";
                case LanguageType.Brazilian_Portuguese:
                    return "Mapear vistas com folhas";
                case LanguageType.Polish:
                    return "Mapuj widoki z arkuszami";
                default:
                    return "Map Views With Sheets";
            }
        }

        /// <summary>
        /// Each language translates "overflow" as an ordinary word (Überlauf, desbordamiento,
        /// débordement, estouro, przepełnienie), except Italian, which keeps the English "overflow"
        /// inside its phrase.
        /// </summary>
        public static string OverflowSettingString()
        {
            switch (CYROREXState.Instance.UILanguage)
            {
                case LanguageType.English_USA:
                case LanguageType.English_GB:
                    return "Overflow Setting";
                case LanguageType.German:
                    return "Überlaufeinstellung";
                case LanguageType.Spanish:
                    return "Configuración de desbordamiento";
                case LanguageType.French:
                    return "Paramètre de débordement";
                case LanguageType.Italian:
                    return "Impostazione overflow";
                case LanguageType.Brazilian_Portuguese:
                    return "Configuração de estouro";
                case LanguageType.Polish:
                    return "Ustawienie przepełnienia";
                // Like every default branch in this class, this repeats the English case's
                // literal, so a German or Polish user never reaches it. Only enum values without
                // their own case end up here.
                default:
                    return "Overflow Setting";
            }
        }

        /// <summary>
        /// The noun for "layout" chosen here is reused by the Delete, Edit and Add layout labels
        /// below, so captions in one dialog agree. German, Italian and Brazilian Portuguese keep
        /// "Layout"; Spanish uses "diseño", French "mise en page" and Polish "układ". A new
        /// layout-related label should reuse the same noun per language.
        /// </summary>
        public static string LayoutTemplatesString()
        {
            switch (CYROREXState.Instance.UILanguage)
            {
                case LanguageType.English_USA:
                case LanguageType.English_GB:
                    return "Layout Templates";
                case LanguageType.German:
                    return "Layoutvorlagen";
                case LanguageType.Spanish:
                    return "Plantillas de diseño";
                case LanguageType.French:
                    return "Modèles de mise en page";
                case LanguageType.Italian:
                    return "Modelli di layout";
                case LanguageType.Brazilian_Portuguese:
                    return "Modelos de layout";
                case LanguageType.Polish:
                    return "Szablony układu";
                default:
                    return "Layout Templates";
            }
        }

        /// <summary>
        /// In German, Brazilian Portuguese and French, "delete" and "remove" get different verbs:
        /// löschen against entfernen in RemovePackItemString, Excluir against Remover, Supprimer
        /// against Supprimer. Spanish uses "Eliminar" for both delete and remove captions. Polish
        /// uses "Usuń" for both.
        /// </summary>
        public static string DeleteLayoutString()
        {
            switch (CYROREXState.Instance.UILanguage)
            {
                case LanguageType.English_USA:
                case LanguageType.English_GB:
                    return "Delete Layout";
                case LanguageType.German:
                    return "Layout löschen";
                case LanguageType.Spanish:
                    return "Eliminar diseño";
                case LanguageType.French:
                    return "Supprimer la mise en page";
                case LanguageType.Italian:
                    return "Elimina layout";
                case LanguageType.Brazilian_Portuguese:
                    return "Excluir layout";
                case LanguageType.Polish:
                    return "Usuń układ";
                default:
                    return "Delete Layout";
            }
        }

        /// <summary>
        /// Spanish and Brazilian Portuguese both use "Editar", while French uses "Modifier" and
        /// Italian "Modifica". The object noun matches LayoutTemplatesString in each language.
        /// </summary>
        public static string EditLayoutString()
        {
            switch (CYROREXState.Instance.UILanguage)
            {
                case LanguageType.English_USA:
                case LanguageType.English_GB:
                    return "Edit Layout";
                case LanguageType.German:
                    return "Layout bearbeiten";
                case LanguageType.Spanish:
                    return "Editar diseño";
                case LanguageType.French:
                    return "Modifier la mise en page";
                case LanguageType.Italian:
                    return "Modifica layout";
                case LanguageType.Brazilian_Portuguese:
                    return "Editar layout";
                case LanguageType.Polish:
                    return "Edytuj układ";
                default:
                    return "Edit Layout";
            }
        }

        /// <summary>
        /// The "add" verbs here (hinzufügen, Agregar, Ajouter, Aggiungi, Adicionar, Dodaj) are the
        /// same ones used by AddTaskString and AddTaskBundleString. All add commands therefore read
        /// alike within a language.
        /// </summary>
        public static string AddLayoutString()
        {
            switch (CYROREXState.Instance.UILanguage)
            {
                case LanguageType.English_USA:
                case LanguageType.English_GB:
                    return "Add Layout";
                case LanguageType.German:
                    return "Layout hinzufügen";
                case LanguageType.Spanish:
                    return "Agregar diseño";
                case LanguageType.French:
                    return "Ajouter une mise en page";
                case LanguageType.Italian:
                    return "Aggiungi layout";
                case LanguageType.Brazilian_Portuguese:
                    return "Adicionar layout";
                case LanguageType.Polish:
                    return "Dodaj układ";
                default:
                    return "Add Layout";
            }
        }

        /// <summary>
        /// The "zone" noun (Zone, zona, zone, strefa) is shared with ZoneItemString. German
        /// compounds it into a single word, "Zoneneinstellungen", rather than a phrase.
        /// </summary>
        public static string ZoneSettingsString()
        {
            switch (CYROREXState.Instance.UILanguage)
            {
                case LanguageType.English_USA:
                case LanguageType.English_GB:
                    return "Zone Settings";
                case LanguageType.German:
                    return "Zoneneinstellungen";
                case LanguageType.Spanish:
                    return "Configuración de zona";
                case LanguageType.French:
                    return "Paramètres de zone";
                case LanguageType.Italian:
                    return "Impostazioni zona";
                case LanguageType.Brazilian_Portuguese:
                    return "Configurações de zona";
                case LanguageType.Polish:
                    return "Ustawienia strefy";
                default:
                    return "Zone Settings";
            }
        }

        /// <summary>
        /// "Pack" is rendered as Paket, paquete, pacchetto, pacote and pakiet. Those are the same
        /// words the task methods use for "bundle". In those languages a pack item label and a
        /// bundle label share a noun; only French separates them, with "pack" here and "groupe" for
        /// bundles.
        /// </summary>
        public static string RemovePackItemString()
        {
            switch (CYROREXState.Instance.UILanguage)
            {
                case LanguageType.English_USA:
                case LanguageType.English_GB:
                    return "Remove Pack Item";
                case LanguageType.German:
                    return "Paketelement entfernen";
                case LanguageType.Spanish:
                    return "Eliminar elemento del paquete";
                case LanguageType.French:
                    return "Supprimer l'élément du pack";
                case LanguageType.Italian:
                    return "Rimuovi elemento pacchetto";
                case LanguageType.Brazilian_Portuguese:
                    return "Remover item do pacote";
                case LanguageType.Polish:
                    return "Usuń element pakietu";
                default:
                    return "Remove Pack Item";
            }
        }

        /// <summary>
        /// A short noun caption that pairs with ZoneSettingsString. French capitalizes the accented
        /// initial as "É", which is a distinct character from plain "E" for any code that sorts or
        /// compares labels.
        /// </summary>
        public static string ZoneItemString()
        {
            switch (CYROREXState.Instance.UILanguage)
            {
                case LanguageType.English_USA:
                case LanguageType.English_GB:
                    return "Zone Item";
                case LanguageType.German:
                    return "Zonenelement";
                case LanguageType.Spanish:
                    return "Elemento de zona";
                case LanguageType.French:
                    return "Élément de zone";
                case LanguageType.Italian:
                    return "Elemento zona";
                case LanguageType.Brazilian_Portuguese:
                    return "Item de zona";
                case LanguageType.Polish:
                    return "Element strefy";
                default:
                    return "Zone Item";
            }
        }

        /// <summary>
        /// Italian and Brazilian Portuguese keep the English "viewport". Polish returns "Typ
        /// widoku", which differs from ViewTypesString's Polish "Typ(y) widoku" only by the plural
        /// marker. Two controls using both labels will look almost identical in Polish.
        /// </summary>
        public static string ViewportTypeString()
        {
            switch (CYROREXState.Instance.UILanguage)
            {
                case LanguageType.English_USA:
                case LanguageType.English_GB:
                    return "Viewport Type";
                case LanguageType.German:
                    return "Ansichtsfenstertyp";
                case LanguageType.Spanish:
                    return "Tipo de ventana gráfica";
                case LanguageType.French:
                    return "Type de fenêtre";
                case LanguageType.Italian:
                    return "Tipo di viewport";
                case LanguageType.Brazilian_Portuguese:
                    return "Tipo de viewport";
                case LanguageType.Polish:
                    return "Typ widoku";
                default:
                    return "Viewport Type";
            }
        }

        /// <summary>
        /// The "(s)" suffix marks a label that may cover one or more types. Most languages copy the
        /// parenthesized form: Ansichtstyp(en), Tipo(s), Type(s), Typ(y).
        /// </summary>
        public static string ViewTypesString()
        {
            switch (CYROREXState.Instance.UILanguage)
            {
                case LanguageType.English_USA:
                case LanguageType.English_GB:
                    return "View Type(s)";
                case LanguageType.German:
                    return "Ansichtstyp(en)";
                case LanguageType.Spanish:
                    return "Tipo(s) de vista";
                case LanguageType.French:
                    return "Type(s) de vue";
                case LanguageType.Italian:
                    // Italian instead marks the plural with a slash, "Tipo/i". Code that strips a
                    // parenthesized suffix would therefore leave this text unchanged.
                    return "Tipo/i di vista";
                case LanguageType.Brazilian_Portuguese:
                    return "Tipo(s) de vista";
                case LanguageType.Polish:
                    return "Typ(y) widoku";
                default:
                    return "View Type(s)";
            }
        }

        /// <summary>
        /// Only the caption for a row arrangement is returned here; no arrangement is performed.
        /// ArrangeInColumnsString is its counterpart, and both use the same verb per language
        /// (anordnen, Organizar, Organiser, Disponi, Organizar, Rozmieść), so the two choices read
        /// as a pair.
        /// </summary>
        public static string ArrangeInRowsString()
        {
            switch (CYROREXState.Instance.UILanguage)
            {
                case LanguageType.English_USA:
                case LanguageType.English_GB:
                    return "Arrange in Rows";
                case LanguageType.German:
                    return "In Zeilen anordnen";
                case LanguageType.Spanish:
                    return "Organizar en filas";
                case LanguageType.French:
                    return "Organiser en lignes";
                case LanguageType.Italian:
                    return "Disponi in righe";
                case LanguageType.Brazilian_Portuguese:
                    return "Organizar em linhas";
                case LanguageType.Polish:
                    return "Rozmieść w wierszach";
                default:
                    return "Arrange in Rows";
            }
        }

        /// <summary>
        /// Mirrors ArrangeInRowsString word for word except for the row/column noun. Keep the two
        /// in step when either wording changes.
        /// </summary>
        public static string ArrangeInColumnsString()
        {
            switch (CYROREXState.Instance.UILanguage)
            {
                case LanguageType.English_USA:
                case LanguageType.English_GB:
                    return "Arrange in Columns";
                case LanguageType.German:
                    return "In Spalten anordnen";
                case LanguageType.Spanish:
                    return "Organizar en columnas";
                case LanguageType.French:
                    return "Organiser en colonnes";
                case LanguageType.Italian:
                    return "Disponi in colonne";
                case LanguageType.Brazilian_Portuguese:
                    return "Organizar em colunas";
                case LanguageType.Polish:
                    return "Rozmieść w kolumnach";
                default:
                    return "Arrange in Columns";
            }
        }

        /// <summary>
        /// The caption carries no unit or number. Any spacing value or unit shown beside it must be
        /// supplied and formatted by the caller.
        /// </summary>
        public static string SpacingBetweenViewsString()
        {
            switch (CYROREXState.Instance.UILanguage)
            {
                case LanguageType.English_USA:
                case LanguageType.English_GB:
                    return "Spacing Between Views";
                case LanguageType.German:
                    return "Abstand zwischen Ansichten";
                case LanguageType.Spanish:
                    return "Espaciado entre vistas";
                case LanguageType.French:
                    return "Espacement entre les vues";
                case LanguageType.Italian:
                    return "Spaziatura tra le viste";
                case LanguageType.Brazilian_Portuguese:
                    return "Espaçamento entre vistas";
                case LanguageType.Polish:
                    return "Odstęp między widokami";
                default:
                    return "Spacing Between Views";
            }
        }

        /// <summary>
        /// Six of the eight return statements give the same literal "Horizontal": both English
        /// cases, German, Spanish, French, Brazilian Portuguese and default. Only Italian and
        /// Polish differ. The switch is kept so that each language still has its own entry to edit.
        /// </summary>
        public static string HorizontalString()
        {
            switch (CYROREXState.Instance.UILanguage)
            {
                case LanguageType.English_USA:
                case LanguageType.English_GB:
                    return "Horizontal";
                case LanguageType.German:
                    return "Horizontal";
                case LanguageType.Spanish:
                    return "Horizontal";
                case LanguageType.French:
                    return "Horizontal";
                case LanguageType.Italian:
                    return "Orizzontale";
                case LanguageType.Brazilian_Portuguese:
                    return "Horizontal";
                case LanguageType.Polish:
                    // Polish uses the adverb "Poziomo", matching VerticalString's "Pionowo",
                    // rather than an adjective form.
                    return "Poziomo";
                default:
                    return "Horizontal";
            }
        }

        /// <summary>
        /// Unlike HorizontalString, German has its own spelling here, "Vertikal". Spanish, French
        /// and Brazilian Portuguese still share the English literal.
        /// </summary>
        public static string VerticalString()
        {
            switch (CYROREXState.Instance.UILanguage)
            {
                case LanguageType.English_USA:
                case LanguageType.English_GB:
                    return "Vertical";
                case LanguageType.German:
                    return "Vertikal";
                case LanguageType.Spanish:
                    return "Vertical";
                case LanguageType.French:
                    return "Vertical";
                case LanguageType.Italian:
                    return "Verticale";
                case LanguageType.Brazilian_Portuguese:
                    return "Vertical";
                case LanguageType.Polish:
                    return "Pionowo";
                default:
                    return "Vertical";
            }
        }

        /// <summary>
        /// A generic verb caption. Its wording does not depend on what is being selected, so the
        /// same text can label any pick action.
        /// </summary>
        public static string SelectString()
        {
            switch (CYROREXState.Instance.UILanguage)
            {
                case LanguageType.English_USA:
                case LanguageType.English_GB:
                    return "Select";
                case LanguageType.German:
                    return "Auswählen";
                case LanguageType.Spanish:
                    return "Seleccionar";
                case LanguageType.French:
                    return "Sélectionner";
                case LanguageType.Italian:
                    return "Seleziona";
                case LanguageType.Brazilian_Portuguese:
                    return "Selecionar";
                case LanguageType.Polish:
                    return "Wybierz";
                default:
                    return "Select";
            }
        }

        /// <summary>
        /// Every branch returns an all-caps literal, including German "PLÄNEN" with an uppercase
        /// umlaut. No case conversion is applied at runtime, so a caller should display this as is
        /// rather than run ToUpper on MapViewsWithSheetsString.
        /// </summary>
        public static string MapViewsToSheetsString()
        {
            switch (CYROREXState.Instance.UILanguage)
            {
                case LanguageType.English_USA:
                case LanguageType.English_GB:
                    return "MAP VIEWS TO SHEETS";
                case LanguageType.German:
                    return "ANSICHTEN ZU PLÄNEN ZUORDNEN";
                case LanguageType.Spanish:
                    return "ASIGNAR VISTAS A PLANOS";
                case LanguageType.French:
                    return "ASSOCIER LES VUES AUX FEUILLES";
                case LanguageType.Italian:
                    return "ASSOCIA VISTE A TAVOLE";
                case LanguageType.Brazilian_Portuguese:
                    return "MAPEAR VISTAS PARA FOLHAS";
                case LanguageType.Polish:
                    return "MAPUJ WIDOKI DO ARKUSZY";
                default:
                    return "MAP VIEWS TO SHEETS";
            }
        }

        /// <summary>
        /// The only full-sentence instruction in this set, and the longest text, so it needs the
        /// most layout room. German writes "Drag &amp; Drop" with a literal ampersand, which some
        /// UI frameworks treat as an access-key marker. The strings contain no format placeholders.
        /// </summary>
        public static string DragAndDropViewsString()
        {
            switch (CYROREXState.Instance.UILanguage)
            {
                case LanguageType.English_USA:
                case LanguageType.English_GB:
                    return "Drag and drop unassigned views to sheets";
                case LanguageType.German:
                    return "Nicht zugewiesene Ansichten per Drag & Drop zu Plänen ziehen";
                case LanguageType.Spanish:
                    return "Arrastra y suelta las vistas no asignadas a los planos";
                case LanguageType.French:
                    return "Glissez-déposez les vues non attribuées vers les feuilles";
                case LanguageType.Italian:
                    return "Trascina e rilascia le viste non assegnate sulle tavole";
                case LanguageType.Brazilian_Portuguese:
                    return "Arraste e solte as vistas não atribuídas para as folhas";
                case LanguageType.Polish:
                    return "Przeciągnij i upuść nieprzypisane widoki do arkuszy";
                default:
                    return "Drag and drop unassigned views to sheets";
            }
        }

        /// <summary>
        /// The "unassigned views" wording in each language matches the phrase inside
        /// DragAndDropViewsString, so the list heading and the instruction above it refer to the
        /// same thing.
        /// </summary>
        public static string UnassignedViewsString()
        {
            switch (CYROREXState.Instance.UILanguage)
            {
                case LanguageType.English_USA:
                case LanguageType.English_GB:
                    return "Unassigned Views";
                case LanguageType.German:
                    return "Nicht zugewiesene Ansichten";
                case LanguageType.Spanish:
                    return "Vistas no asignadas";
                case LanguageType.French:
                    return "Vues non attribuées";
                case LanguageType.Italian:
                    return "Viste non assegnate";
                case LanguageType.Brazilian_Portuguese:
                    return "Vistas não atribuídas";
                case LanguageType.Polish:
                    return "Nieprzypisane widoki";
                default:
                    return "Unassigned Views";
            }
        }

        /// <summary>
        /// Follows the language setting like the other dialog verbs. Only OkString below ignores
        /// it, so a Cancel/Ok pair is translated on one button but not the other.
        /// </summary>
        public static string CancelString()
        {
            switch (CYROREXState.Instance.UILanguage)
            {
                case LanguageType.English_USA:
                case LanguageType.English_GB:
                    return "Cancel";
                case LanguageType.German:
                    return "Abbrechen";
                case LanguageType.Spanish:
                    return "Cancelar";
                case LanguageType.French:
                    return "Annuler";
                case LanguageType.Italian:
                    return "Annulla";
                case LanguageType.Brazilian_Portuguese:
                    return "Cancelar";
                case LanguageType.Polish:
                    return "Anuluj";
                default:
                    return "Cancel";
            }
        }

        /// <summary>
        /// No switch and no read of CYROREXState.Instance. It returns "Ok" in every language and
        /// can be called even when the state singleton has not been created, whereas every other
        /// method here would throw a NullReferenceException in that case.
        /// </summary>
        public static string OkString()
        {
            return "Ok";
        }

        /// <summary>
        /// German uses "Weiter", which means "next/onward", rather than a literal cognate of
        /// "continue". Spanish and Brazilian Portuguese share "Continuar".
        /// </summary>
        public static string ContinueString()
        {
            switch (CYROREXState.Instance.UILanguage)
            {
                case LanguageType.English_USA:
                case LanguageType.English_GB:
                    return "Continue";
                case LanguageType.German:
                    return "Weiter";
                case LanguageType.Spanish:
                    return "Continuar";
                case LanguageType.French:
                    return "Continuer";
                case LanguageType.Italian:
                    return "Continua";
                case LanguageType.Brazilian_Portuguese:
                    return "Continuar";
                case LanguageType.Polish:
                    return "Kontynuuj";
                default:
                    return "Continue";
            }
        }

        /// <summary>
        /// The same verb per language begins SearchTasksString (Suchen, Buscar, Rechercher, Cerca,
        /// Pesquisar, Szukaj), so a search button and a task search box read consistently.
        /// </summary>
        public static string SearchString()
        {
            switch (CYROREXState.Instance.UILanguage)
            {
                case LanguageType.English_USA:
                case LanguageType.English_GB:
                    return "Search";
                case LanguageType.German:
                    return "Suchen";
                case LanguageType.Spanish:
                    return "Buscar";
                case LanguageType.French:
                    return "Rechercher";
                case LanguageType.Italian:
                    return "Cerca";
                case LanguageType.Brazilian_Portuguese:
                    return "Pesquisar";
                case LanguageType.Polish:
                    return "Szukaj";
                default:
                    return "Search";
            }
        }

        /// <summary>
        /// The trailing "..." is three separate period characters in every language, not a single
        /// ellipsis character. Code that compares this text or strips the suffix must expect three
        /// characters.
        /// </summary>
        public static string SearchTasksString()
        {
            switch (CYROREXState.Instance.UILanguage)
            {
                case LanguageType.English_USA:
                case LanguageType.English_GB:
                    return "Search tasks...";
                case LanguageType.German:
                    return "Aufgaben suchen...";
                case LanguageType.Spanish:
                    return "Buscar tareas...";
                case LanguageType.French:
                    return "Rechercher des tâches...";
                case LanguageType.Italian:
                    return "Cerca attività...";
                case LanguageType.Brazilian_Portuguese:
                    return "Pesquisar tarefas...";
                case LanguageType.Polish:
                    return "Szukaj zadań...";
                default:
                    return "Search tasks...";
            }
        }

        /// <summary>
        /// The slash joins two nouns in one caption in every language. Tasks are rendered as
        /// Aufgaben, tareas, tâches, attività, tarefas and zadania, matching the single-task labels
        /// below.
        /// </summary>
        public static string ImportTasksBundlesString()
        {
            switch (CYROREXState.Instance.UILanguage)
            {
                case LanguageType.English_USA:
                case LanguageType.English_GB:
                    return "Import Tasks/Bundles";
                case LanguageType.German:
                    return "Aufgaben/Pakete importieren";
                case LanguageType.Spanish:
                    return "Importar tareas/paquetes";
                case LanguageType.French:
                    // French renders "bundles" as "groupes", while German, Spanish, Italian,
                    // Brazilian Portuguese and Polish reuse the same nouns as "pack" in
                    // RemovePackItemString.
                    return "Importer des tâches/groupes";
                case LanguageType.Italian:
                    return "Importa attività/pacchetti";
                case LanguageType.Brazilian_Portuguese:
                    return "Importar tarefas/pacotes";
                case LanguageType.Polish:
                    return "Importuj zadania/pakiety";
                default:
                    return "Import Tasks/Bundles";
            }
        }

        /// <summary>
        /// Word-for-word the same as ImportTasksBundlesString except for the verb. Any change to
        /// the noun pair should be made in both methods.
        /// </summary>
        public static string ExportTasksBundlesString()
        {
            switch (CYROREXState.Instance.UILanguage)
            {
                case LanguageType.English_USA:
                case LanguageType.English_GB:
                    return "Export Tasks/Bundles";
                case LanguageType.German:
                    return "Aufgaben/Pakete exportieren";
                case LanguageType.Spanish:
                    return "Exportar tareas/paquetes";
                case LanguageType.French:
                    return "Exporter des tâches/groupes";
                case LanguageType.Italian:
                    return "Esporta attività/pacchetti";
                case LanguageType.Brazilian_Portuguese:
                    return "Exportar tarefas/pacotes";
                case LanguageType.Polish:
                    return "Eksportuj zadania/pakiety";
                default:
                    return "Export Tasks/Bundles";
            }
        }

        /// <summary>
        /// Singular form of the slash pair used by the import and export labels. French uses "une
        /// tâche/groupe", with one article placed before the pair.
        /// </summary>
        public static string AddTaskBundleString()
        {
            switch (CYROREXState.Instance.UILanguage)
            {
                case LanguageType.English_USA:
                case LanguageType.English_GB:
                    return "Add Task/Bundle";
                case LanguageType.German:
                    return "Aufgabe/Paket hinzufügen";
                case LanguageType.Spanish:
                    return "Agregar tarea/paquete";
                case LanguageType.French:
                    return "Ajouter une tâche/groupe";
                case LanguageType.Italian:
                    return "Aggiungi attività/pacchetto";
                case LanguageType.Brazilian_Portuguese:
                    return "Adicionar tarefa/pacote";
                case LanguageType.Polish:
                    return "Dodaj zadanie/pakiet";
                default:
                    return "Add Task/Bundle";
            }
        }

        /// <summary>
        /// Shares its verb with the add-layout and add-task/bundle captions, and its noun with
        /// every other task label.
        /// </summary>
        public static string AddTaskString()
        {
            switch (CYROREXState.Instance.UILanguage)
            {
                case LanguageType.English_USA:
                case LanguageType.English_GB:
                    return "Add Task";
                case LanguageType.German:
                    return "Aufgabe hinzufügen";
                case LanguageType.Spanish:
                    return "Agregar tarea";
                case LanguageType.French:
                    return "Ajouter une tâche";
                case LanguageType.Italian:
                    return "Aggiungi attività";
                case LanguageType.Brazilian_Portuguese:
                    return "Adicionar tarefa";
                case LanguageType.Polish:
                    return "Dodaj zadanie";
                default:
                    return "Add Task";
            }
        }

        /// <summary>
        /// Each language uses its own form of "duplicate" (duplizieren, Duplicar, Dupliquer,
        /// Duplica, Duplikuj) rather than a "copy" verb.
        /// </summary>
        public static string DuplicateTaskString()
        {
            switch (CYROREXState.Instance.UILanguage)
            {
                case LanguageType.English_USA:
                case LanguageType.English_GB:
                    return "Duplicate Task";
                case LanguageType.German:
                    return "Aufgabe duplizieren";
                case LanguageType.Spanish:
                    return "Duplicar tarea";
                case LanguageType.French:
                    return "Dupliquer la tâche";
                case LanguageType.Italian:
                    return "Duplica attività";
                case LanguageType.Brazilian_Portuguese:
                    return "Duplicar tarefa";
                case LanguageType.Polish:
                    return "Duplikuj zadanie";
                default:
                    return "Duplicate Task";
            }
        }

        /// <summary>
        /// The "CYROREX" and "Revit" tokens stay untranslated in every language, because they name the
        /// add-in and its host tab rather than ordinary words.
        /// </summary>
        public static string AddTaskToRevitTabString()
        {
            // The word order around the product names differs by language: Spanish puts Revit at
            // the end ("pestaña de CYROREX en Revit"), while German joins it with a hyphen as
            // "Revit-Registerkarte".
            switch (CYROREXState.Instance.UILanguage)
            {
                case LanguageType.English_USA:
                case LanguageType.English_GB:
                    return "Add Task to CYROREX Revit Tab";
                case LanguageType.German:
                    return "Aufgabe zur CYROREX Revit-Registerkarte hinzufügen";
                case LanguageType.Spanish:
                    return "Agregar tarea a la pestaña de CYROREX en Revit";
                case LanguageType.French:
                    // The apostrophe in "l'onglet" is a plain single quote, which needs no
                    // escaping inside a C# double-quoted string.
                    return "Ajouter la tâche à l'onglet CYROREX Revit";
                case LanguageType.Italian:
                    return "Aggiungi attività alla scheda CYROREX Revit";
                case LanguageType.Brazilian_Portuguese:
                    return "Adicionar tarefa à guia CYROREX Revit";
                case LanguageType.Polish:
                    return "Dodaj zadanie do karty CYROREX Revit";
                default:
                    return "Add Task to CYROREX Revit Tab";
            }
        }

        /// <summary>
        /// Uses the same delete verbs as DeleteLayoutString (löschen, Eliminar, Supprimer, Elimina,
        /// Excluir, Usuń), so both delete commands read alike within a language.
        /// </summary>
        public static string DeleteTaskString()
        {
            switch (CYROREXState.Instance.UILanguage)
            {
                case LanguageType.English_USA:
                case LanguageType.English_GB:
                    return "Delete Task";
                case LanguageType.German:
                    return "Aufgabe löschen";
                case LanguageType.Spanish:
                    return "Eliminar tarea";
                case LanguageType.French:
                    return "Supprimer la tâche";
                case LanguageType.Italian:
                    return "Elimina attività";
                case LanguageType.Brazilian_Portuguese:
                    return "Excluir tarefa";
                case LanguageType.Polish:
                    return "Usuń zadanie";
                default:
                    return "Delete Task";
            }
        }

        /// <summary>
        /// The bundle noun matches the one in the task/bundle captions in each language, including
        /// French "groupe". German uses "ausführen" and Polish "Uruchom" for "run".
        /// </summary>
        public static string RunBundleString()
        {
            switch (CYROREXState.Instance.UILanguage)
            {
                case LanguageType.English_USA:
                case LanguageType.English_GB:
                    return "Run Bundle";
                case LanguageType.German:
                    return "Paket ausführen";
                case LanguageType.Spanish:
                    return "Ejecutar paquete";
                case LanguageType.French:
                    return "Exécuter le groupe";
                case LanguageType.Italian:
                    return "Esegui pacchetto";
                case LanguageType.Brazilian_Portuguese:
                    return "Executar pacote";
                case LanguageType.Polish:
                    return "Uruchom pakiet";
                default:
                    return "Run Bundle";
            }
        }
    }
}
