/*
 * Supplies the interface text for labels, buttons and tooltips in the user's chosen interface
 * language. Each text method reads CYROREXState.Instance.UILanguage when it is called and picks a
 * hard-coded literal by switching over LanguageType. Nothing is cached, so a language change shows
 * up the next time a caller asks for the text. Any language without its own case gets the English
 * text. AutoRemoveZeroValues and its ON tooltip also read CYROREXState.Instance.RevitCYROREXUnit
 * to build a unit-dependent zero sample. ItemActionTranslated turns an ItemAction into text by
 * calling the matching text method.
 */
using EvraVio.CYROREX.Model.Enums;

namespace EvraVio.CYROREX.Model.LanguageConverter
{
    public static partial class LanguageConverter
    {
        /// <summary>
        /// Returns the caption for adding quick-start buttons. The language is read from the shared
        /// CYROREXState singleton during the call. A control that stored this text earlier keeps
        /// the old wording after a language switch until the method is called again.
        /// </summary>
        public static string AddQuickStartButtons()
        {
            // The language comes from global state rather than a parameter. A caller or test that
            // needs a particular language must set CYROREXState.Instance.UILanguage before
            // calling.
            switch (CYROREXState.Instance.UILanguage)
            {
                case LanguageType.English_USA:
                    return "Add Quick Start Buttons";
                case LanguageType.German:
                    return "Schnellstart-Schaltflächen hinzufügen";
                case LanguageType.Spanish:
                    return "Agregar botones de inicio rápido";
                case LanguageType.French:
                    return "Ajouter des boutons de démarrage rapide";
                case LanguageType.Italian:
                    return "Aggiungi pulsanti di avvio rapido";
                case LanguageType.Brazilian_Portuguese:
                    return "Adicionar botões de início rápido";
                // English_GB has its own case here, but it returns the same text as English_USA.
                case LanguageType.English_GB:
                    return "Add Quick Start Buttons";
                case LanguageType.Polish:
                    return "Dodaj przyciski szybkiego startu";
                // The default branch catches any LanguageType value not listed above, including
                // members added to the enum later. It returns English, so the caller always gets a
                // non-empty caption and never null.
                default:
                    return "Add Quick Start Buttons";
            }
        }
        /// <summary>
        /// Returns the search-box prompt. It works like the other text methods, except that
        /// English_USA and English_GB are stacked on one return instead of two identical returns.
        /// Both layouts behave the same.
        /// </summary>
        public static string SearchTaskBundles()
        {
            switch (CYROREXState.Instance.UILanguage)
            {
                case LanguageType.English_USA:
                case LanguageType.English_GB:
                    // The trailing "..." is part of the literal in every language. A caller that
                    // shows this as placeholder text should not add its own ellipsis.
                    return "Search Tasks/Bundles...";
                case LanguageType.German:
                    return "Aufgaben/Bündel suchen...";
                case LanguageType.Spanish:
                    return "Buscar tareas/paquetes...";
                case LanguageType.French:
                    return "Rechercher des tâches/ensembles...";
                case LanguageType.Italian:
                    return "Cerca attività/bundle...";
                case LanguageType.Brazilian_Portuguese:
                    return "Pesquisar tarefas/pacotes...";
                case LanguageType.Polish:
                    // Like every branch in this method, the Polish text keeps the slash form
                    // "tasks/bundles", so the prompt covers both kinds of item.
                    return "Szukaj zadań/zestawów...";
                default:
                    return "Search Tasks/Bundles...";
            }
        }

        /// <summary>
        /// Returns the caption for the get-started action. Each case returns at once, with no
        /// fall-through, so changing one language's text cannot affect another language.
        /// </summary>
        public static string GetStartedString()
        {
            switch (CYROREXState.Instance.UILanguage)
            {
                case LanguageType.English_USA:
                    return "Get Started";
                case LanguageType.German:
                    return "Erste Schritte";
                case LanguageType.Spanish:
                    return "Comenzar";
                case LanguageType.French:
                    return "Démarrer";
                case LanguageType.Italian:
                    return "Inizia";
                case LanguageType.Brazilian_Portuguese:
                    return "Começar";
                case LanguageType.English_GB:
                    return "Get Started";
                case LanguageType.Polish:
                    return "Rozpocznij";
                // An unlisted language falls back to the same English text as English_USA, as in
                // the other methods.
                default:
                    return "Get Started";
            }
        }

        /// <summary>
        /// Returns the short caption for adding a category. AddCategoryToGroup below is a separate
        /// full phrase, not this text plus a suffix. Changing one therefore leaves the other as it
        /// is.
        /// </summary>
        public static string AddCategory()
        {
            switch (CYROREXState.Instance.UILanguage)
            {
                case LanguageType.English_USA:
                    return "Add Category";
                case LanguageType.German:
                    return "Kategorie hinzufügen";
                case LanguageType.Spanish:
                    return "Agregar categoría";
                case LanguageType.French:
                    return "Ajouter une catégorie";
                case LanguageType.Italian:
                    return "Aggiungi categoria";
                case LanguageType.Brazilian_Portuguese:
                    return "Adicionar categoria";
                case LanguageType.English_GB:
                    return "Add Category";
                case LanguageType.Polish:
                    return "Dodaj kategorię";
                default:
                    return "Add Category";
            }
        }
        /// <summary>
        /// Returns the longer caption for adding a category to a group. Each language has its own
        /// complete sentence, because word order differs: for example German puts the verb last in
        /// "Kategorie zur Gruppe hinzufügen".
        /// </summary>
        public static string AddCategoryToGroup()
        {
            switch (CYROREXState.Instance.UILanguage)
            {
                case LanguageType.English_USA:
                    return "Add Category to Group";
                case LanguageType.German:
                    return "Kategorie zur Gruppe hinzufügen";
                case LanguageType.Spanish:
                    return "Agregar categoría al grupo";
                case LanguageType.French:
                    return "Ajouter une catégorie au groupe";
                case LanguageType.Italian:
                    return "Aggiungi categoria al gruppo";
                case LanguageType.Brazilian_Portuguese:
                    return "Adicionar categoria ao grupo";
                case LanguageType.English_GB:
                    return "Add Category to Group";
                case LanguageType.Polish:
                    return "Dodaj kategorię do grupy";
                default:
                    return "Add Category to Group";
            }
        }
        /// <summary>
        /// Returns "Make" for English_USA, English_GB and the default case. For every other listed
        /// language the text matches what CreateString returns (German "Erstellen", Polish
        /// "Utwórz"). The two methods therefore differ only in English.
        /// </summary>
        public static string Make()
        {
            switch (CYROREXState.Instance.UILanguage)
            {
                case LanguageType.English_USA:
                    return "Make";
                case LanguageType.German:
                    return "Erstellen";
                case LanguageType.Spanish:
                    return "Crear";
                case LanguageType.French:
                    return "Créer";
                case LanguageType.Italian:
                    return "Crea";
                case LanguageType.Brazilian_Portuguese:
                    return "Criar";
                case LanguageType.English_GB:
                    return "Make";
                case LanguageType.Polish:
                    return "Utwórz";
                default:
                    return "Make";
            }
        }
        /// <summary>
        /// Returns the properties caption. The English word and the other languages' words are
        /// separate literals, so each can be changed alone without touching the others.
        /// </summary>
        public static string Properties()
        {
            switch (CYROREXState.Instance.UILanguage)
            {
                case LanguageType.English_USA:
                    return "Properties";
                case LanguageType.German:
                    return "Einstellungen";
                case LanguageType.Spanish:
                    return "Configuración";
                case LanguageType.French:
                    return "Paramètres";
                case LanguageType.Italian:
                    return "Impostazioni";
                case LanguageType.Brazilian_Portuguese:
                    return "Configurações";
                case LanguageType.English_GB:
                    return "Properties";
                case LanguageType.Polish:
                    return "Ustawienia";
                default:
                    return "Properties";
            }
        }
        /// <summary>
        /// Returns the singular category noun. Italian and Brazilian_Portuguese return the same
        /// text, "Categoria", but keep separate cases, so either can change without affecting the
        /// other.
        /// </summary>
        public static string Category()
        {
            switch (CYROREXState.Instance.UILanguage)
            {
                case LanguageType.English_USA:
                    return "Category";
                case LanguageType.German:
                    return "Kategorie";
                case LanguageType.Spanish:
                    return "Categoría";
                case LanguageType.French:
                    return "Catégorie";
                case LanguageType.Italian:
                    return "Categoria";
                case LanguageType.Brazilian_Portuguese:
                    return "Categoria";
                case LanguageType.English_GB:
                    return "Category";
                case LanguageType.Polish:
                    return "Kategoria";
                default:
                    return "Category";
            }
        }
        /// <summary>
        /// Returns the caption for adding a group. Like the other captions, it is a ready-made
        /// phrase and is never built from Category or AddCategory.
        /// </summary>
        public static string AddGroup()
        {
            switch (CYROREXState.Instance.UILanguage)
            {
                case LanguageType.English_USA:
                    return "Add Group";
                case LanguageType.German:
                    return "Gruppe hinzufügen";
                case LanguageType.Spanish:
                    return "Agregar grupo";
                case LanguageType.French:
                    return "Ajouter un groupe";
                case LanguageType.Italian:
                    return "Aggiungi gruppo";
                case LanguageType.Brazilian_Portuguese:
                    return "Adicionar grupo";
                case LanguageType.English_GB:
                    return "Add Group";
                case LanguageType.Polish:
                    return "Dodaj grupę";
                default:
                    return "Add Group";
            }
        }
        /// <summary>
        /// Returns only the caption for the delete-category command. No deletion or confirmation
        /// happens here; it just picks text from the current language.
        /// </summary>
        public static string DeleteCategory()
        {
            switch (CYROREXState.Instance.UILanguage)
            {
                case LanguageType.English_USA:
                    return "Delete Category";
                case LanguageType.German:
                    return "Kategorie löschen";
                case LanguageType.Spanish:
                    return "Eliminar categoría";
                case LanguageType.French:
                    return "Supprimer la catégorie";
                case LanguageType.Italian:
                    return "Elimina categoria";
                case LanguageType.Brazilian_Portuguese:
                    return "Excluir categoria";
                case LanguageType.English_GB:
                    return "Delete Category";
                case LanguageType.Polish:
                    return "Usuń kategorię";
                default:
                    return "Delete Category";
            }
        }
        /// <summary>
        /// Returns the title of the annotation collision avoidance option. The two tooltip methods
        /// below return the explanatory text for the same option.
        /// </summary>
        public static string AnnotationCollisionAvoidance()
        {
            switch (CYROREXState.Instance.UILanguage)
            {
                case LanguageType.English_USA:
                    return "Annotation Collision Avoidance";
                case LanguageType.German:
                    return "Beschriftungskollision vermeiden";
                case LanguageType.Spanish:
                    return "Evitar colisión de anotaciones";
                case LanguageType.French:
                    return "Éviter les collisions d'annotations";
                case LanguageType.Italian:
                    return "Evita collisioni annotazioni";
                case LanguageType.Brazilian_Portuguese:
                    return "Evitar colisão de anotações";
                case LanguageType.English_GB:
                    return "Annotation Collision Avoidance";
                case LanguageType.Polish:
                    return "Unikanie kolizji adnotacji";
                default:
                    return "Annotation Collision Avoidance";
            }
        }
        /// <summary>
        /// Returns the first tooltip sentence for collision avoidance, describing the automatic
        /// repositioning. The timing note is a separate method,
        /// AnnotationCollisionAvoidanceTooltip2. A caller that wants both sentences must call both
        /// methods and join the results itself.
        /// </summary>
        public static string AnnotationCollisionAvoidanceTooltip1()
        {
            switch (CYROREXState.Instance.UILanguage)
            {
                case LanguageType.English_USA:
                    return "Tags will automatically reposition to improve legibility and reduce the time spent manually arranging them.";
                case LanguageType.German:
                    return "Beschriftungen werden automatisch neu positioniert, um die Lesbarkeit zu verbessern und den Zeitaufwand für die manuelle Anordnung zu reduzieren.";
                case LanguageType.Spanish:
                    return "Las etiquetas se reposicionarán automáticamente para mejorar la legibilidad y reducir el tiempo dedicado a organizarlas manualmente.";
                case LanguageType.French:
                    return "Les étiquettes se repositionneront automatiquement pour améliorer la lisibilité et réduire le temps passé à les organiser manuellement.";
                case LanguageType.Italian:
                    return "Le etichette verranno riposizionate automaticamente per migliorare la leggibilità e ridurre il tempo dedicato alla disposizione manuale.";
                case LanguageType.Brazilian_Portuguese:
                    return "As tags serão reposicionadas automaticamente para melhorar a legibilidade e reduzir o tempo gasto organizando-as manualmente.";
                case LanguageType.English_GB:
                    return "Tags will automatically reposition to improve legibility and reduce the time spent manually arranging them.";
                case LanguageType.Polish:
                    return "Tagi zostaną automatycznie przesunięte, aby poprawić czytelność i skrócić czas poświęcony na ręczne ich rozmieszczanie.";
                default:
                    return "Tags will automatically reposition to improve legibility and reduce the time spent manually arranging them.";
            }
        }
        /// <summary>
        /// Returns the second tooltip sentence, the performance note. The "2–5 seconds" figure is
        /// fixed text in every branch; it is not measured or computed here. Changing the stated
        /// range means editing every language's literal.
        /// </summary>
        public static string AnnotationCollisionAvoidanceTooltip2()
        {
            switch (CYROREXState.Instance.UILanguage)
            {
                case LanguageType.English_USA:
                    return "When turned on for large views, this may add approximately 2–5 seconds per view.";
                case LanguageType.German:
                    return "Bei großen Ansichten kann dies etwa 2–5 Sekunden pro Ansicht zusätzlich dauern.";
                case LanguageType.Spanish:
                    return "Cuando se activa en vistas grandes, esto puede agregar aproximadamente 2–5 segundos por vista.";
                case LanguageType.French:
                    // French writes the range in words, "2 à 5", while the other branches keep the
                    // dash, so a search for "2–5" will not find this line.
                    return "Lorsque cette option est activée pour de grandes vues, cela peut ajouter environ 2 à 5 secondes par vue.";
                case LanguageType.Italian:
                    return "Quando attivato per viste grandi, questo può aggiungere circa 2–5 secondi per vista.";
                case LanguageType.Brazilian_Portuguese:
                    return "Quando ativado para vistas grandes, isso pode adicionar aproximadamente 2–5 segundos por vista.";
                case LanguageType.English_GB:
                    return "When turned on for large views, this may add approximately 2–5 seconds per view.";
                case LanguageType.Polish:
                    return "Po włączeniu dla dużych widoków może to wydłużyć czas o około 2–5 sekund na widok.";
                default:
                    return "When turned on for large views, this may add approximately 2–5 seconds per view.";
            }
        }
        /// <summary>
        /// Returns the caption for grouping dimensions. The wording per language is independent of
        /// DimensionOptions and DimensionType, although they cover the same feature area.
        /// </summary>
        public static string GroupDimensions()
        {
            switch (CYROREXState.Instance.UILanguage)
            {
                case LanguageType.English_USA:
                    return "Group Dimensions";
                case LanguageType.German:
                    return "Bemaßungen gruppieren";
                case LanguageType.Spanish:
                    return "Agrupar cotas";
                case LanguageType.French:
                    return "Grouper les cotes";
                case LanguageType.Italian:
                    return "Raggruppa quote";
                case LanguageType.Brazilian_Portuguese:
                    return "Agrupar cotas";
                case LanguageType.English_GB:
                    return "Group Dimensions";
                case LanguageType.Polish:
                    return "Grupuj wymiary";
                default:
                    return "Group Dimensions";
            }
        }
        /// <summary>
        /// Returns the heading for the dimension option group. It only picks text; it does not read
        /// or change any dimension setting.
        /// </summary>
        public static string DimensionOptions()
        {
            switch (CYROREXState.Instance.UILanguage)
            {
                case LanguageType.English_USA:
                    return "Dimension Options";
                case LanguageType.German:
                    return "Bemaßungsoptionen";
                case LanguageType.Spanish:
                    return "Opciones de acotación";
                case LanguageType.French:
                    return "Options de cotation";
                case LanguageType.Italian:
                    return "Opzioni di quotatura";
                case LanguageType.Brazilian_Portuguese:
                    return "Opções de cotagem";
                case LanguageType.English_GB:
                    return "Dimension Options";
                case LanguageType.Polish:
                    return "Opcje wymiarowania";
                default:
                    return "Dimension Options";
            }
        }
        /// <summary>
        /// Returns the references caption. The same idea appears inside the zero-value tooltips,
        /// but those texts are written out in full rather than built from this method's result.
        /// </summary>
        public static string References()
        {
            switch (CYROREXState.Instance.UILanguage)
            {
                case LanguageType.English_USA:
                    return "References";
                case LanguageType.German:
                    return "Bezüge";
                case LanguageType.Spanish:
                    return "Referencias";
                case LanguageType.French:
                    return "Références";
                case LanguageType.Italian:
                    return "Riferimenti";
                case LanguageType.Brazilian_Portuguese:
                    return "Referências";
                case LanguageType.English_GB:
                    return "References";
                case LanguageType.Polish:
                    return "Odniesienia";
                default:
                    return "References";
            }
        }
        /// <summary>
        /// Returns the caption for the reuse-existing-dimensions option. As with the other
        /// captions, the default case returns the English_USA text.
        /// </summary>
        public static string ReUseExistingDimensionsString()
        {
            switch (CYROREXState.Instance.UILanguage)
            {
                case LanguageType.English_USA:
                    return "Reuse Existing Dimensions";
                case LanguageType.German:
                    return "Vorhandene Bemaßungen wiederverwenden";
                case LanguageType.Spanish:
                    return "Reutilizar cotas existentes";
                case LanguageType.French:
                    return "Réutiliser les cotes existantes";
                case LanguageType.Italian:
                    return "Riutilizza quote esistenti";
                case LanguageType.Brazilian_Portuguese:
                    return "Reutilizar cotas existentes";
                case LanguageType.English_GB:
                    return "Reuse Existing Dimensions";
                case LanguageType.Polish:
                    return "Użyj ponownie istniejące wymiary";
                default:
                    return "Reuse Existing Dimensions";
            }
        }
        /// <summary>
        /// Builds the label for the auto-remove-zero-values option. It depends on two pieces of
        /// shared state, UILanguage and RevitCYROREXUnit, and both are read during the call. A
        /// label shown before either one changes is out of date until this is called again.
        /// </summary>
        public static string AutoRemoveZeroValues()
        {
            // Only RevitDisplayUnit.Imperial gives the feet-and-inches sample 0' 0", written with
            // an escaped double quote. Any other unit value gives "0.00". Example: Imperial with
            // German produces "Nullwerte automatisch entfernen (0' 0")". Any other unit with
            // Polish produces "Automatycznie usuń wartości zerowe (0.00)".
            string ZeroValue = (CYROREXState.Instance.RevitCYROREXUnit == RevitDisplayUnit.Imperial) ? "0' 0\"" : "0.00";
            // ZeroValue is computed once before the switch. Every language branch, including the
            // default, therefore puts the same unit-dependent sample inside its parentheses.
            switch (CYROREXState.Instance.UILanguage)
            {
                case LanguageType.English_USA:
                    return $"Auto-Remove Zero Values ({ZeroValue})";
                case LanguageType.German:
                    return $"Nullwerte automatisch entfernen ({ZeroValue})";
                case LanguageType.Spanish:
                    return $"Eliminar automáticamente valores cero ({ZeroValue})";
                case LanguageType.French:
                    return $"Supprimer automatiquement les valeurs nulles ({ZeroValue})";
                case LanguageType.Italian:
                    return $"Rimuovi automaticamente i valori zero ({ZeroValue})";
                case LanguageType.Brazilian_Portuguese:
                    return $"Remover automaticamente valores zero ({ZeroValue})";
                case LanguageType.English_GB:
                    return $"Auto-Remove Zero Values ({ZeroValue})";
                case LanguageType.Polish:
                    return $"Automatycznie usuń wartości zerowe ({ZeroValue})";
                default:
                    return $"Auto-Remove Zero Values ({ZeroValue})";
            }
        }
        /// <summary>
        /// Returns the tooltip shown while auto-remove-zero-values is on. It puts the same
        /// unit-dependent zero sample into the sentence, so the label and the tooltip show matching
        /// zero text.
        /// </summary>
        public static string AutoRemoveZeroValuesONToolTip()
        {

            // This repeats the expression used in AutoRemoveZeroValues. If the zero formatting
            // changes in one method, it must change in the other too, or the label and its tooltip
            // will show different samples.
            string ZeroValue = (CYROREXState.Instance.RevitCYROREXUnit == RevitDisplayUnit.Imperial) ? "0' 0\"" : "0.00";
            switch (CYROREXState.Instance.UILanguage)
            {
                // The English variants are stacked on one return. With a non-Imperial unit the
                // result is "Removes 0.00 segments caused by overlapping elements or redundant
                // references."
                case LanguageType.English_USA:
                case LanguageType.English_GB:
                    return $"Removes {ZeroValue} segments caused by overlapping elements or redundant references.";
                case LanguageType.German:
                    // German joins the sample to the noun with a hyphen. For example, the Imperial
                    // result reads "Entfernt 0' 0"-Segmente ...". Text that includes the sample is
                    // not translated as a separate piece.
                    return $"Entfernt {ZeroValue}-Segmente, die durch überlappende Elemente oder redundante Bezüge entstehen.";
                case LanguageType.Spanish:
                    return $"Elimina los segmentos {ZeroValue} causados por elementos superpuestos o referencias redundantes.";
                case LanguageType.French:
                    return $"Supprime les segments {ZeroValue} causés par des éléments superposés ou des références redondantes.";
                case LanguageType.Italian:
                    return $"Rimuove i segmenti {ZeroValue} causati da elementi sovrapposti o riferimenti ridondanti.";
                case LanguageType.Brazilian_Portuguese:
                    return $"Remove segmentos {ZeroValue} causados por elementos sobrepostos ou referências redundantes.";
                case LanguageType.Polish:
                    return $"Usuwa segmenty {ZeroValue} spowodowane nakładającymi się elementami lub nadmiarowymi odniesieniami.";
                default:
                    return $"Removes {ZeroValue} segments caused by overlapping elements or redundant references.";
            }
        }
        /// <summary>
        /// Returns the tooltip shown while auto-remove-zero-values is off. Unlike the ON tooltip,
        /// it reads only UILanguage and ignores RevitCYROREXUnit, so its text is the same for every
        /// unit setting.
        /// </summary>
        public static string AutoRemoveZeroValuesOFFToolTip()
        {
            switch (CYROREXState.Instance.UILanguage)
            {
                case LanguageType.English_USA:
                case LanguageType.English_GB:
                    return $"Keeps all references, which may result in zero-value segments.";
                case LanguageType.German:
                    return $"Behält alle Bezüge bei, was zu Segmenten mit dem Wert null führen kann.";
                case LanguageType.Spanish:
                    return $"Conserva todas las referencias, lo que puede generar segmentos con valor cero.";
                case LanguageType.French:
                    return $"Conserve toutes les références, ce qui peut entraîner des segments à valeur nulle.";
                case LanguageType.Italian:
                    return $"Mantiene tutti i riferimenti, il che può risultare in segmenti con valore zero.";
                case LanguageType.Brazilian_Portuguese:
                    return $"Mantém todas as referências, o que pode resultar em segmentos com valor zero.";
                case LanguageType.Polish:
                    return $"Zachowuje wszystkie odniesienia, co może skutkować segmentami o wartości zerowej.";
                // The default case matches the stacked English cases above, which keeps the
                // off-state wording the same for any language without its own case.
                default:
                    return $"Keeps all references, which may result in zero-value segments.";
            }
        }
        /// <summary>
        /// Returns the dimension type caption. It is a noun label for a setting, separate from
        /// DimensionString, which ItemActionTranslated uses for the Dimension action.
        /// </summary>
        public static string DimensionType()
        {
            switch (CYROREXState.Instance.UILanguage)
            {
                case LanguageType.English_USA:
                    return "Dimension Type";
                case LanguageType.German:
                    return "Bemaßungstyp";
                case LanguageType.Spanish:
                    return "Tipo de cota";
                case LanguageType.French:
                    return "Type de cote";
                case LanguageType.Italian:
                    return "Tipo di quota";
                case LanguageType.Brazilian_Portuguese:
                    // Brazilian_Portuguese and Spanish both return "Tipo de cota" but keep
                    // separate cases, like the other shared translations in this class.
                    return "Tipo de cota";
                case LanguageType.English_GB:
                    return "Dimension Type";
                case LanguageType.Polish:
                    return "Typ wymiaru";
                default:
                    return "Dimension Type";
            }
        }
        /// <summary>
        /// Returns the tie condition caption. It only supplies text; the choices offered under this
        /// caption are not decided here.
        /// </summary>
        public static string TieCondition()
        {
            switch (CYROREXState.Instance.UILanguage)
            {
                case LanguageType.English_USA:
                    return "Tie Condition";
                case LanguageType.German:
                    return "Anbindungsbedingung";
                case LanguageType.Spanish:
                    return "Condición de enlace";
                case LanguageType.French:
                    return "Condition d'attache";
                case LanguageType.Italian:
                    return "Condizione di collegamento";
                case LanguageType.Brazilian_Portuguese:
                    return "Condição de ligação";
                case LanguageType.English_GB:
                    return "Tie Condition";
                case LanguageType.Polish:
                    return "Warunek wiązania";
                default:
                    return "Tie Condition";
            }
        }
        /// <summary>
        /// Returns the offset caption. Each language has its own literal with no shared pieces, so
        /// changing one translation affects only that language's branch.
        /// </summary>
        public static string Offset()
        {
            switch (CYROREXState.Instance.UILanguage)
            {
                case LanguageType.English_USA:
                    return "Offset";
                case LanguageType.German:
                    return "Versatz";
                case LanguageType.Spanish:
                    return "Desplazamiento";
                case LanguageType.French:
                    return "Décalage";
                case LanguageType.Italian:
                    return "Scostamento";
                case LanguageType.Brazilian_Portuguese:
                    return "Deslocamento";
                case LanguageType.English_GB:
                    return "Offset";
                case LanguageType.Polish:
                    return "Przesunięcie";
                default:
                    return "Offset";
            }
        }
        /// <summary>
        /// Turns an ItemAction value into display text. It does not read UILanguage itself; the
        /// language comes in through the text methods it calls, so its result still follows the
        /// current UILanguage. Each matched case returns at once.
        /// </summary>
        public static string ItemActionTranslated(ItemAction action)
        {
            switch (action)
            {
                // Example: ItemAction.Create calls CreateString, which gives "Erstellen" while
                // UILanguage is German and "Create" for English_USA.
                case ItemAction.Create:
                    return CreateString();
                case ItemAction.Place:
                    return PlaceString();
                case ItemAction.Tag:
                    return TagString();
                case ItemAction.Dimension:
                    return DimensionString();
                case ItemAction.Import:
                    return ImportString();
                case ItemAction.SpotElevation:
                    return SpotElevationString();
                case ItemAction.SpotCoordinate:
                    return SpotCoordinateString();
                // SmartAnnotate maps to the noun phrase from SmartAnnotateString, so English shows
                // "Smart Annotation" rather than the enum member's name.
                case ItemAction.SmartAnnotate:
                    return SmartAnnotateString();
                // Bundle returns the literal "Bundle" directly. It calls no text method, so this
                // text is the same for every UILanguage value.
                case ItemAction.Bundle:
                    return "Bundle";
                // Any other ItemAction falls back to the enum's ToString, which for a named member
                // is its name. A newly added member therefore shows its identifier until a case is
                // added for it.
                default:
                    return action.ToString();
            }
        }
        /// <summary>
        /// Returns the smart annotation text used by ItemActionTranslated. The default and both
        /// English cases give "Smart Annotation".
        /// </summary>
        public static string SmartAnnotateString()
        {
            switch (CYROREXState.Instance.UILanguage)
            {
                case LanguageType.English_USA:
                    return "Smart Annotation";
                case LanguageType.German:
                    return "Intelligente Beschriftung";
                case LanguageType.Spanish:
                    return "Anotación inteligente";
                case LanguageType.French:
                    return "Annotation intelligente";
                case LanguageType.Italian:
                    return "Annotazione intelligente";
                case LanguageType.Brazilian_Portuguese:
                    return "Anotação inteligente";
                case LanguageType.English_GB:
                    return "Smart Annotation";
                case LanguageType.Polish:
                    return "Inteligentna adnotacja";
                default:
                    return "Smart Annotation";
            }
        }
        /// <summary>
        /// Returns the create-action text that ItemActionTranslated uses for ItemAction.Create. In
        /// English it says "Create", while Make says "Make". In every other listed language the two
        /// methods give the same text.
        /// </summary>
        public static string CreateString()
        {
            switch (CYROREXState.Instance.UILanguage)
            {
                case LanguageType.English_USA:
                    return "Create";
                case LanguageType.German:
                    return "Erstellen";
                case LanguageType.Spanish:
                    return "Crear";
                case LanguageType.French:
                    return "Créer";
                case LanguageType.Italian:
                    return "Crea";
                case LanguageType.Brazilian_Portuguese:
                    return "Criar";
                case LanguageType.English_GB:
                    return "Create";
                case LanguageType.Polish:
                    return "Utwórz";
                default:
                    return "Create";
            }
        }
        /// <summary>
        /// Returns the action text for ItemAction.Dimension. The listed translations are verbs
        /// (German "Bemaßen", Spanish "Acotar"), unlike the noun captions in DimensionType and
        /// DimensionOptions, so these methods are not interchangeable.
        /// </summary>
        public static string DimensionString()
        {
            switch (CYROREXState.Instance.UILanguage)
            {
                case LanguageType.English_USA:
                    return "Dimension";
                case LanguageType.German:
                    return "Bemaßen";
                case LanguageType.Spanish:
                    return "Acotar";
                case LanguageType.French:
                    return "Coter";
                case LanguageType.Italian:
                    return "Quotare";
                case LanguageType.Brazilian_Portuguese:
                    return "Cotar";
                case LanguageType.English_GB:
                    return "Dimension";
                case LanguageType.Polish:
                    return "Wymiaruj";
                default:
                    return "Dimension";
            }
        }
        /// <summary>
        /// Returns the spot elevation text for ItemAction.SpotElevation. A language without its own
        /// case gets "Spot Elevation", the same as English_USA and English_GB.
        /// </summary>
        public static string SpotElevationString()
        {
            switch (CYROREXState.Instance.UILanguage)
            {
                case LanguageType.English_USA:
                    return "Spot Elevation";
                case LanguageType.German:
                    return "Höhenkote";
                case LanguageType.Spanish:
                    return "Cota de elevación";
                case LanguageType.French:
                    return "Cote d'altitude";
                case LanguageType.Italian:
                    return "Quota altimetrica";
                case LanguageType.Brazilian_Portuguese:
                    return "Elevação do ponto";
                case LanguageType.English_GB:
                    return "Spot Elevation";
                case LanguageType.Polish:
                    return "Rzędna wysokościowa";
                default:
                    return "Spot Elevation";
            }
        }
        /// <summary>
        /// Returns the spot coordinate text for ItemAction.SpotCoordinate. It follows the same
        /// UILanguage lookup and English fallback as SpotElevationString.
        /// </summary>
        public static string SpotCoordinateString()
        {
            switch (CYROREXState.Instance.UILanguage)
            {
                case LanguageType.English_USA:
                    return "Spot Coordinate";
                case LanguageType.German:
                    return "Koordinatenpunkt";
                case LanguageType.Spanish:
                    return "Coordenada de punto";
                case LanguageType.French:
                    return "Coordonnée ponctuelle";
                case LanguageType.Italian:
                    return "Coordinata punto";
                case LanguageType.Brazilian_Portuguese:
                    return "Coordenada do ponto";
                case LanguageType.English_GB:
                    return "Spot Coordinate";
                case LanguageType.Polish:
                    return "Współrzędna punktu";
                default:
                    return "Spot Coordinate";
            }
        }
        /// <summary>
        /// Returns the tag action text for ItemAction.Tag. English keeps the single word "Tag",
        /// while the other listed languages use verbs such as "Beschriften" and "Etiquetar". The
        /// default branch gives the English form.
        /// </summary>
        public static string TagString()
        {
            switch (CYROREXState.Instance.UILanguage)
            {
                case LanguageType.English_USA:
                    return "Tag";
                case LanguageType.German:
                    return "Beschriften";
                case LanguageType.Spanish:
                    return "Etiquetar";
                case LanguageType.French:
                    return "Étiqueter";
                case LanguageType.Italian:
                    return "Etichettare";
                case LanguageType.Brazilian_Portuguese:
                    return "Etiquetar";
                case LanguageType.English_GB:
                    return "Tag";
                case LanguageType.Polish:
                    return "Oznacz";
                default:
                    return "Tag";
            }
        }

    }


}
