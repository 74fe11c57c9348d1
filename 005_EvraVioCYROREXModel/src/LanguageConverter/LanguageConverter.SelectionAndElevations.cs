/*
 * Returns translated UI labels for element selection, active-view mode, elevation markers,
 * schedules, phases, dimensioning and packing settings, with one static method per label. Each
 * method is a standalone switch on CYROREXState.Instance.UILanguage that returns a string literal.
 * The methods share no state and need no call order. English_USA and English_GB share one case.
 * The default branch repeats the English literal, so any LanguageType value without its own case
 * shows English text.
 */
using System;
using EvraVio.CYROREX.Model.Enums;
namespace EvraVio.CYROREX.Model.LanguageConverter
{
    public static partial class LanguageConverter
    {
        /// <summary>
        /// Every method in this class follows one pattern: it reads CYROREXState.Instance.UILanguage at
        /// the moment of the call and returns a string literal for that language. Nothing is
        /// cached, so a language change takes effect on the next call. Labels already shown on
        /// screen keep their old text until they are fetched again.
        /// </summary>
        public static string OffsetBetweenLayersString()
        {
            // An unlisted or out-of-range LanguageType value falls through to default instead of
            // throwing. C# does not require a switch over an enum to cover every member, so adding
            // a new LanguageType value compiles here and quietly yields English.
            switch (CYROREXState.Instance.UILanguage)
            {
                // Both English variants share one branch, so no label in these methods has a
                // separate British spelling. To add one, split these stacked case labels and give
                // English_GB its own return.
                case LanguageType.English_USA:
                case LanguageType.English_GB:
                    return "Offset Between Layers";
                case LanguageType.German:
                    return "Versatz zwischen Ebenen";
                case LanguageType.Spanish:
                    return "Desplazamiento entre capas";
                case LanguageType.French:
                    return "Décalage entre les couches";
                case LanguageType.Italian:
                    return "Offset tra i livelli";
                case LanguageType.Brazilian_Portuguese:
                    return "Deslocamento entre camadas";
                case LanguageType.Polish:
                    return "Przesunięcie między warstwami";
                // This literal is a hand-kept copy of the English branch. If only one of the two
                // is edited, English users and users of unlisted languages see different text. For
                // example, French is listed and gets "Décalage entre les couches", while any value
                // missing from the cases gets "Offset Between Layers".
                default:
                    return "Offset Between Layers";
            }
        }
        /// <summary>
        /// Follows the same pattern as the method above. For example, Italian returns "Opzione di
        /// selezione elementi". German packs the whole label into the single compound
        /// "Elementauswahloption", while the other languages use three to five words, so the text
        /// width varies a lot by language.
        /// </summary>
        public static string ElementSelectionOptionString()
        {
            // The language is read once here, so the whole method returns text for a single
            // language even if the setting changes right after the read.
            switch (CYROREXState.Instance.UILanguage)
            {
                case LanguageType.English_USA:
                case LanguageType.English_GB:
                    return "Element Selection Option";
                case LanguageType.German:
                    return "Elementauswahloption";
                case LanguageType.Spanish:
                    return "Opción de selección de elementos";
                case LanguageType.French:
                    return "Option de sélection d'éléments";
                case LanguageType.Italian:
                    return "Opzione di selezione elementi";
                case LanguageType.Brazilian_Portuguese:
                    return "Opção de seleção de elementos";
                case LanguageType.Polish:
                    return "Opcja wyboru elementów";
                default:
                    return "Element Selection Option";
            }
        }

        /// <summary>
        /// Matching stops at the first case that fits. Tracing German: the switch matches
        /// LanguageType.German and returns "Daten importieren" without looking at the later cases.
        /// </summary>
        public static string ImportDataString()
        {
            switch (CYROREXState.Instance.UILanguage)
            {
                case LanguageType.English_USA:
                case LanguageType.English_GB:
                    return "Import Data";
                case LanguageType.German:
                    return "Daten importieren";
                case LanguageType.Spanish:
                    return "Importar datos";
                case LanguageType.French:
                    return "Importer des données";
                case LanguageType.Italian:
                    return "Importa dati";
                case LanguageType.Brazilian_Portuguese:
                    return "Importar dados";
                case LanguageType.Polish:
                    return "Importuj dane";
                default:
                    return "Import Data";
            }
        }

        /// <summary>
        /// Spanish and Brazilian_Portuguese both return "Grupo", so a returned label cannot be
        /// mapped back to one language. Code that needs the language should compare UILanguage
        /// itself, not the text.
        /// </summary>
        public static string GroupString()
        {
            switch (CYROREXState.Instance.UILanguage)
            {
                case LanguageType.English_USA:
                case LanguageType.English_GB:
                    return "Group";
                case LanguageType.German:
                    return "Gruppe";
                case LanguageType.Spanish:
                    return "Grupo";
                case LanguageType.French:
                    return "Groupe";
                case LanguageType.Italian:
                    return "Gruppo";
                case LanguageType.Brazilian_Portuguese:
                    return "Grupo";
                case LanguageType.Polish:
                    return "Grupa";
                // The default branch is reached only for values not named above. Its text is the
                // same as the English branch, "Group".
                default:
                    return "Group";
            }
        }

        /// <summary>
        /// The product name Revit is left untranslated in every branch, and only the words around
        /// it change. For example, Spanish gives "Modelos de Revit" and Brazilian_Portuguese gives
        /// "Modelos do Revit".
        /// </summary>
        public static string RevitModelsString()
        {
            switch (CYROREXState.Instance.UILanguage)
            {
                case LanguageType.English_USA:
                case LanguageType.English_GB:
                    return "Revit Models";
                case LanguageType.German:
                    return "Revit-Modelle";
                case LanguageType.Spanish:
                    return "Modelos de Revit";
                case LanguageType.French:
                    return "Modèles Revit";
                case LanguageType.Italian:
                    return "Modelli Revit";
                case LanguageType.Brazilian_Portuguese:
                    return "Modelos do Revit";
                case LanguageType.Polish:
                    return "Modele Revit";
                default:
                    return "Revit Models";
            }
        }

        /// <summary>
        /// Each language builds this label from the one returned by SelectElementsString with a
        /// word for "manually" added. For Polish, this method returns "Wybierz elementy ręcznie"
        /// and the next returns "Wybierz elementy". Changing the verb in one method without the
        /// other breaks that visible pairing.
        /// </summary>
        public static string SelectElementsManuallyString()
        {
            switch (CYROREXState.Instance.UILanguage)
            {
                case LanguageType.English_USA:
                case LanguageType.English_GB:
                    return "Select Elements Manually";
                case LanguageType.German:
                    return "Elemente manuell auswählen";
                case LanguageType.Spanish:
                    return "Seleccionar elementos manualmente";
                case LanguageType.French:
                    return "Sélectionner les éléments manuellement";
                case LanguageType.Italian:
                    return "Seleziona elementi manualmente";
                case LanguageType.Brazilian_Portuguese:
                    return "Selecionar elementos manualmente";
                case LanguageType.Polish:
                    return "Wybierz elementy ręcznie";
                default:
                    return "Select Elements Manually";
            }
        }

        /// <summary>
        /// The shorter partner of SelectElementsManuallyString. In French, "Sélectionner les
        /// éléments" is the exact start of the manual label, "Sélectionner les éléments
        /// manuellement".
        /// </summary>
        public static string SelectElementsString()
        {
            switch (CYROREXState.Instance.UILanguage)
            {
                case LanguageType.English_USA:
                case LanguageType.English_GB:
                    return "Select Elements";
                case LanguageType.German:
                    return "Elemente auswählen";
                case LanguageType.Spanish:
                    return "Seleccionar elementos";
                case LanguageType.French:
                    return "Sélectionner les éléments";
                case LanguageType.Italian:
                    return "Seleziona elementi";
                case LanguageType.Brazilian_Portuguese:
                    return "Selecionar elementos";
                case LanguageType.Polish:
                    return "Wybierz elementy";
                default:
                    return "Select Elements";
            }
        }

        /// <summary>
        /// Spanish and Brazilian_Portuguese again share one literal, "Filtrar elementos". Tracing
        /// Polish: the last named case matches and returns "Filtruj elementy", so default is never
        /// reached.
        /// </summary>
        public static string FilterElementsString()
        {
            switch (CYROREXState.Instance.UILanguage)
            {
                case LanguageType.English_USA:
                case LanguageType.English_GB:
                    return "Filter Elements";
                case LanguageType.German:
                    return "Elemente filtern";
                case LanguageType.Spanish:
                    return "Filtrar elementos";
                case LanguageType.French:
                    return "Filtrer les éléments";
                case LanguageType.Italian:
                    return "Filtra elementi";
                case LanguageType.Brazilian_Portuguese:
                    return "Filtrar elementos";
                case LanguageType.Polish:
                    return "Filtruj elementy";
                default:
                    return "Filter Elements";
            }
        }

        /// <summary>
        /// Returns a full phrase rather than a noun, and most translations are longer than the
        /// English. Italian "Nessun elemento da visualizzare" has 31 characters, against 22 for "No
        /// Elements to Display".
        /// </summary>
        public static string NoElementsToDisplayString()
        {
            switch (CYROREXState.Instance.UILanguage)
            {
                case LanguageType.English_USA:
                case LanguageType.English_GB:
                    return "No Elements to Display";
                case LanguageType.German:
                    return "Keine Elemente anzuzeigen";
                case LanguageType.Spanish:
                    return "No hay elementos para mostrar";
                case LanguageType.French:
                    return "Aucun élément à afficher";
                case LanguageType.Italian:
                    return "Nessun elemento da visualizzare";
                case LanguageType.Brazilian_Portuguese:
                    return "Nenhum elemento para exibir";
                case LanguageType.Polish:
                    return "Brak elementów do wyświetlenia";
                default:
                    return "No Elements to Display";
            }
        }

        /// <summary>
        /// Each of the eight return statements yields a one-word status. English is "Selected" and
        /// Polish is "Wybrano".
        /// </summary>
        public static string SelectedString()
        {
            switch (CYROREXState.Instance.UILanguage)
            {
                case LanguageType.English_USA:
                case LanguageType.English_GB:
                    return "Selected";
                case LanguageType.German:
                    return "Ausgewählt";
                case LanguageType.Spanish:
                    return "Seleccionado";
                case LanguageType.French:
                    return "Sélectionné";
                case LanguageType.Italian:
                    return "Selezionato";
                case LanguageType.Brazilian_Portuguese:
                    return "Selecionado";
                case LanguageType.Polish:
                    return "Wybrano";
                default:
                    return "Selected";
            }
        }

        /// <summary>
        /// Uses the same stacked-English and English-default layout. For example,
        /// Brazilian_Portuguese returns "Seleção de elemento único" and Spanish returns "Selección
        /// de elemento único". The two differ in only a few letters, so check both when editing
        /// either.
        /// </summary>
        public static string UniqueElementSelectionString()
        {
            switch (CYROREXState.Instance.UILanguage)
            {
                case LanguageType.English_USA:
                case LanguageType.English_GB:
                    return "Unique Element Selection";
                case LanguageType.German:
                    return "Eindeutige Elementauswahl";
                case LanguageType.Spanish:
                    return "Selección de elemento único";
                case LanguageType.French:
                    return "Sélection d'élément unique";
                case LanguageType.Italian:
                    return "Selezione elemento unico";
                case LanguageType.Brazilian_Portuguese:
                    return "Seleção de elemento único";
                case LanguageType.Polish:
                    return "Wybór unikalnego elementu";
                default:
                    return "Unique Element Selection";
            }
        }

        /// <summary>
        /// The word for a dimension is the same across the dimension labels in each language:
        /// German "Bemaßung", French "cote", Italian "quota", Spanish and Brazilian_Portuguese
        /// "cota", Polish "wymiar". CreateDimensionsString, DimensionOffsetString and
        /// OverrideDimensionString reuse these terms, so a terminology change should touch all four
        /// methods.
        /// </summary>
        public static string DeleteDimensionGroupString()
        {
            switch (CYROREXState.Instance.UILanguage)
            {
                case LanguageType.English_USA:
                case LanguageType.English_GB:
                    return "Delete Dimension Group";
                case LanguageType.German:
                    return "Bemaßungsgruppe löschen";
                case LanguageType.Spanish:
                    return "Eliminar grupo de cotas";
                case LanguageType.French:
                    return "Supprimer le groupe de cotes";
                case LanguageType.Italian:
                    return "Elimina gruppo quote";
                case LanguageType.Brazilian_Portuguese:
                    return "Excluir grupo de cotas";
                case LanguageType.Polish:
                    return "Usuń grupę wymiarów";
                default:
                    return "Delete Dimension Group";
            }
        }
        /// <summary>
        /// Each language uses one phrase for the mode here and in DisableActiveModeString and
        /// DisabledActiveModeOnString. Examples are Spanish "Modo activo", Italian "Modalità
        /// attiva" and Polish "Tryb aktywny". Renaming the mode in one language means editing all
        /// three methods.
        /// </summary>
        public static string ActiveModeString()
        {
            switch (CYROREXState.Instance.UILanguage)
            {
                case LanguageType.English_USA:
                case LanguageType.English_GB:
                    return "Active Mode";
                case LanguageType.German:
                    return "Aktiver Modus";
                case LanguageType.Spanish:
                    return "Modo activo";
                case LanguageType.French:
                    return "Mode actif";
                case LanguageType.Italian:
                    return "Modalità attiva";
                case LanguageType.Brazilian_Portuguese:
                    return "Modo ativo";
                case LanguageType.Polish:
                    return "Tryb aktywny";
                default:
                    return "Active Mode";
            }
        }

        /// <summary>
        /// The German phrase takes the accusative form "Aktiven Modus" here, not "Aktiver Modus" as
        /// in ActiveModeString, so the shared term is not a plain substring in German.
        /// </summary>
        public static string DisableActiveModeString()
        {
            switch (CYROREXState.Instance.UILanguage)
            {
                case LanguageType.English_USA:
                case LanguageType.English_GB:
                    return "Disable Active Mode";
                case LanguageType.German:
                    return "Aktiven Modus deaktivieren";
                case LanguageType.Spanish:
                    return "Desactivar modo activo";
                case LanguageType.French:
                    return "Désactiver le mode actif";
                case LanguageType.Italian:
                    return "Disabilita modalità attiva";
                case LanguageType.Brazilian_Portuguese:
                    return "Desativar modo ativo";
                case LanguageType.Polish:
                    return "Wyłącz tryb aktywny";
                default:
                    return "Disable Active Mode";
            }
        }

        /// <summary>
        /// Pairs with UsingActiveSheetString, and each pair differs only in the noun for view
        /// versus sheet. In German that is "Ansicht" versus "Plan", and in Spanish "vista" versus
        /// "plano". Both return full sentences that end with the untranslated name Revit.
        /// </summary>
        public static string UsingActiveViewString()
        {
            switch (CYROREXState.Instance.UILanguage)
            {
                case LanguageType.English_USA:
                case LanguageType.English_GB:
                    return "Using the active view in Revit";
                case LanguageType.German:
                    return "Verwendung der aktiven Ansicht in Revit";
                case LanguageType.Spanish:
                    return "Usando la vista activa en Revit";
                case LanguageType.French:
                    return "Utilisation de la vue active dans Revit";
                case LanguageType.Italian:
                    return "Utilizzo della vista attiva in Revit";
                case LanguageType.Brazilian_Portuguese:
                    return "Usando a vista ativa no Revit";
                case LanguageType.Polish:
                    return "Używanie aktywnego widoku w Revit";
                default:
                    return "Using the active view in Revit";
            }
        }

        /// <summary>
        /// Tracing Italian: the Italian case returns "Utilizzo della tavola attiva in Revit", which
        /// matches the sentence form of the view label with "vista" replaced by "tavola".
        /// </summary>
        public static string UsingActiveSheetString()
        {
            switch (CYROREXState.Instance.UILanguage)
            {
                case LanguageType.English_USA:
                case LanguageType.English_GB:
                    return "Using the active sheet in Revit";
                case LanguageType.German:
                    return "Verwendung des aktiven Plans in Revit";
                case LanguageType.Spanish:
                    return "Usando el plano activo en Revit";
                case LanguageType.French:
                    return "Utilisation de la feuille active dans Revit";
                case LanguageType.Italian:
                    return "Utilizzo della tavola attiva in Revit";
                case LanguageType.Brazilian_Portuguese:
                    return "Usando a folha ativa no Revit";
                case LanguageType.Polish:
                    return "Używanie aktywnego arkusza w Revit";
                default:
                    return "Using the active sheet in Revit";
            }
        }

        /// <summary>
        /// Returns a whole instruction sentence, not a label, and it is the longest text in these
        /// methods. It describes the steps in order: click Run, then click two points to draw a
        /// line. It also names the Run command in each language ("Ausführen", "Ejecutar",
        /// "Exécuter", "Esegui", "Executar", "Uruchom"). If that command's caption or the click
        /// sequence changes, all eight return statements must change too.
        /// </summary>
        public static string ByLineInstructionString()
        {
            switch (CYROREXState.Instance.UILanguage)
            {
                case LanguageType.English_USA:
                case LanguageType.English_GB:
                    return "Click Run, then draw a line by clicking two points to dimension intersecting elements.";
                case LanguageType.German:
                    return "Klicken Sie auf Ausführen, zeichnen Sie dann eine Linie durch Klicken auf zwei Punkte, um sich schneidende Elemente zu bemaßen.";
                case LanguageType.Spanish:
                    return "Haz clic en Ejecutar, luego dibuja una línea haciendo clic en dos puntos para acotar elementos que se cruzan.";
                case LanguageType.French:
                    return "Cliquez sur Exécuter, puis tracez une ligne en cliquant sur deux points pour coter les éléments qui se croisent.";
                case LanguageType.Italian:
                    return "Fai clic su Esegui, quindi disegna una linea cliccando due punti per quotare gli elementi che si intersecano.";
                case LanguageType.Brazilian_Portuguese:
                    return "Clique em Executar, depois desenhe uma linha clicando em dois pontos para cotar elementos que se cruzam.";
                case LanguageType.Polish:
                    return "Kliknij Uruchom, następnie narysuj linię klikając dwa punkty, aby zwymiarować przecinające się elementy.";
                default:
                    return "Click Run, then draw a line by clicking two points to dimension intersecting elements.";
            }
        }

        /// <summary>
        /// Each branch writes the state word in capitals: ON, AN, ACTIVADO, ACTIVÉ, ATTIVA, LIGADO,
        /// WŁĄCZONY. Each branch also starts with a translated "Disabled" followed by a colon. Keep
        /// that prefix-colon-state shape when adding a language so these labels read alike.
        /// </summary>
        public static string DisabledActiveModeOnString()
        {
            switch (CYROREXState.Instance.UILanguage)
            {
                case LanguageType.English_USA:
                case LanguageType.English_GB:
                    return "Disabled: Active Mode is ON";
                case LanguageType.German:
                    return "Deaktiviert: Aktiver Modus ist AN";
                case LanguageType.Spanish:
                    return "Deshabilitado: Modo activo está ACTIVADO";
                case LanguageType.French:
                    return "Désactivé: Mode actif est ACTIVÉ";
                case LanguageType.Italian:
                    return "Disabilitato: Modalità attiva è ATTIVA";
                case LanguageType.Brazilian_Portuguese:
                    return "Desativado: Modo ativo está LIGADO";
                // Polish is the last named case. Any LanguageType value after this point is
                // handled only by default.
                case LanguageType.Polish:
                    return "Wyłączone: Tryb aktywny jest WŁĄCZONY";
                default:
                    return "Disabled: Active Mode is ON";
            }
        }

        /// <summary>
        /// Uses the same structure again. For example, French returns "Définir l'orientation de la
        /// vue" and German returns "Ansichtsorientierung festlegen".
        /// </summary>
        public static string SetViewOrientationString()
        {
            switch (CYROREXState.Instance.UILanguage)
            {
                case LanguageType.English_USA:
                case LanguageType.English_GB:
                    return "Set View Orientation";
                case LanguageType.German:
                    return "Ansichtsorientierung festlegen";
                case LanguageType.Spanish:
                    return "Establecer orientación de vista";
                case LanguageType.French:
                    return "Définir l'orientation de la vue";
                case LanguageType.Italian:
                    return "Imposta orientamento vista";
                case LanguageType.Brazilian_Portuguese:
                    return "Definir orientação da vista";
                case LanguageType.Polish:
                    return "Ustaw orientację widoku";
                default:
                    return "Set View Orientation";
            }
        }

        /// <summary>
        /// Only the English text is shortened ("Elev."), while every other branch spells the words
        /// out. The translations are therefore much longer than the English. Spanish
        /// "Desplazamiento de marcador de alzado" has 36 characters, against 19 for "Elev. Marker
        /// Offset".
        /// </summary>
        public static string ElevationMarkerOffsetString()
        {
            switch (CYROREXState.Instance.UILanguage)
            {
                case LanguageType.English_USA:
                case LanguageType.English_GB:
                    return "Elev. Marker Offset";
                case LanguageType.German:
                    return "Ansichtsmarkierung Versatz";
                case LanguageType.Spanish:
                    return "Desplazamiento de marcador de alzado";
                case LanguageType.French:
                    return "Décalage du repère d'élévation";
                case LanguageType.Italian:
                    return "Offset marcatore prospetto";
                case LanguageType.Brazilian_Portuguese:
                    return "Deslocamento do marcador de elevação";
                case LanguageType.Polish:
                    return "Przesunięcie znacznika elewacji";
                default:
                    return "Elev. Marker Offset";
            }
        }

        /// <summary>
        /// In German, French and Spanish, the marker noun returned here is also used inside the
        /// corresponding ElevationMarkerOffsetString literal. German "Ansichtsmarkierung" is an
        /// example, so renaming it means editing both methods.
        /// </summary>
        public static string ElevationMarkerString()
        {
            switch (CYROREXState.Instance.UILanguage)
            {
                case LanguageType.English_USA:
                case LanguageType.English_GB:
                    return "Elevation Marker";
                case LanguageType.German:
                    return "Ansichtsmarkierung";
                case LanguageType.Spanish:
                    return "Marcador de alzado";
                case LanguageType.French:
                    return "Repère d'élévation";
                case LanguageType.Italian:
                    return "Marcatore prospetto";
                case LanguageType.Brazilian_Portuguese:
                    return "Marcador de elevação";
                case LanguageType.Polish:
                    return "Znacznik elewacji";
                default:
                    return "Elevation Marker";
            }
        }

        /// <summary>
        /// The word for elevation differs by language. Spanish uses "alzado" and Italian
        /// "prospetto", while French, Brazilian_Portuguese and Polish use forms of "élévation",
        /// "elevação" and "elewacja". These choices stay the same across the elevation marker,
        /// offset, height and order labels.
        /// </summary>
        public static string ElevationHeightString()
        {
            switch (CYROREXState.Instance.UILanguage)
            {
                case LanguageType.English_USA:
                case LanguageType.English_GB:
                    return "Elevation Height";
                case LanguageType.German:
                    return "Ansichtshöhe";
                case LanguageType.Spanish:
                    return "Altura de alzado";
                case LanguageType.French:
                    return "Hauteur d'élévation";
                case LanguageType.Italian:
                    return "Altezza prospetto";
                case LanguageType.Brazilian_Portuguese:
                    return "Altura da elevação";
                case LanguageType.Polish:
                    return "Wysokość elewacji";
                default:
                    return "Elevation Height";
            }
        }

        /// <summary>
        /// Uses plural forms of the elevation noun. German switches here to "Ansichten", where the
        /// singular labels use "Ansicht". Tracing Brazilian_Portuguese gives "Ordem das elevações".
        /// </summary>
        public static string OrderOfElevationsString()
        {
            switch (CYROREXState.Instance.UILanguage)
            {
                case LanguageType.English_USA:
                case LanguageType.English_GB:
                    return "Order of Elevations";
                case LanguageType.German:
                    return "Reihenfolge der Ansichten";
                case LanguageType.Spanish:
                    return "Orden de los alzados";
                case LanguageType.French:
                    return "Ordre des élévations";
                case LanguageType.Italian:
                    return "Ordine dei prospetti";
                case LanguageType.Brazilian_Portuguese:
                    return "Ordem das elevações";
                case LanguageType.Polish:
                    return "Kolejność elewacji";
                default:
                    return "Order of Elevations";
            }
        }

        /// <summary>
        /// The length spread is wide. Spanish "Plantilla de tabla de planificación" has 35
        /// characters, more than twice the 17 of "Template Schedule". German puts the words in the
        /// reverse order, "Vorlage Bauteilliste".
        /// </summary>
        public static string TemplateScheduleString()
        {
            switch (CYROREXState.Instance.UILanguage)
            {
                case LanguageType.English_USA:
                case LanguageType.English_GB:
                    return "Template Schedule";
                case LanguageType.German:
                    return "Vorlage Bauteilliste";
                case LanguageType.Spanish:
                    return "Plantilla de tabla de planificación";
                case LanguageType.French:
                    return "Modèle de nomenclature";
                case LanguageType.Italian:
                    return "Modello abaco";
                case LanguageType.Brazilian_Portuguese:
                    return "Modelo de tabela";
                case LanguageType.Polish:
                    return "Szablon zestawienia";
                default:
                    return "Template Schedule";
            }
        }

        /// <summary>
        /// Each language reuses its usual offset word from the other offset labels: "Versatz",
        /// "Desplazamiento", "Décalage", "Offset", "Deslocamento", "Przesunięcie". Italian keeps
        /// the English word "Offset".
        /// </summary>
        public static string FamilyTypeOffsetString()
        {
            switch (CYROREXState.Instance.UILanguage)
            {
                case LanguageType.English_USA:
                case LanguageType.English_GB:
                    return "Family Type Offset";
                case LanguageType.German:
                    return "Familientyp-Versatz";
                case LanguageType.Spanish:
                    return "Desplazamiento de tipo de familia";
                case LanguageType.French:
                    return "Décalage du type de famille";
                case LanguageType.Italian:
                    return "Offset tipo famiglia";
                case LanguageType.Brazilian_Portuguese:
                    return "Deslocamento do tipo de família";
                case LanguageType.Polish:
                    return "Przesunięcie typu rodziny";
                default:
                    return "Family Type Offset";
            }
        }

        /// <summary>
        /// Pairs with PhaseDemolishedString. In both, each language uses "phase" followed by a
        /// creation or demolition noun, and German joins them into one compound. Here, German
        /// returns "Erstellungsphase".
        /// </summary>
        public static string PhaseCreatedString()
        {
            switch (CYROREXState.Instance.UILanguage)
            {
                case LanguageType.English_USA:
                case LanguageType.English_GB:
                    return "Phase Created";
                case LanguageType.German:
                    return "Erstellungsphase";
                case LanguageType.Spanish:
                    return "Fase de creación";
                case LanguageType.French:
                    return "Phase de création";
                case LanguageType.Italian:
                    return "Fase di creazione";
                case LanguageType.Brazilian_Portuguese:
                    return "Fase de criação";
                case LanguageType.Polish:
                    return "Faza utworzenia";
                default:
                    return "Phase Created";
            }
        }

        /// <summary>
        /// Tracing Spanish: the Spanish case matches and returns "Fase de demolición", which
        /// follows the pattern of "Fase de creación" from PhaseCreatedString.
        /// </summary>
        public static string PhaseDemolishedString()
        {
            switch (CYROREXState.Instance.UILanguage)
            {
                case LanguageType.English_USA:
                case LanguageType.English_GB:
                    return "Phase Demolished";
                case LanguageType.German:
                    return "Abbruchphase";
                case LanguageType.Spanish:
                    return "Fase de demolición";
                case LanguageType.French:
                    return "Phase de démolition";
                case LanguageType.Italian:
                    return "Fase di demolizione";
                case LanguageType.Brazilian_Portuguese:
                    return "Fase de demolição";
                case LanguageType.Polish:
                    return "Faza rozbiórki";
                default:
                    return "Phase Demolished";
            }
        }

        /// <summary>
        /// Uses the dimension terms noted at DeleteDimensionGroupString in plural form. For
        /// example, Italian returns "Crea quote" and Brazilian_Portuguese returns "Criar cotas".
        /// </summary>
        public static string CreateDimensionsString()
        {
            switch (CYROREXState.Instance.UILanguage)
            {
                case LanguageType.English_USA:
                case LanguageType.English_GB:
                    return "Create Dimensions";
                case LanguageType.German:
                    return "Bemaßungen erstellen";
                case LanguageType.Spanish:
                    return "Crear cotas";
                case LanguageType.French:
                    return "Créer des cotes";
                case LanguageType.Italian:
                    return "Crea quote";
                case LanguageType.Brazilian_Portuguese:
                    return "Criar cotas";
                case LanguageType.Polish:
                    return "Utwórz wymiary";
                default:
                    return "Create Dimensions";
            }
        }

        /// <summary>
        /// Combines the offset word with the dimension word in each language. Polish returns
        /// "Przesunięcie wymiaru", which joins the word used in FamilyTypeOffsetString with the
        /// noun from DeleteDimensionGroupString.
        /// </summary>
        public static string DimensionOffsetString()
        {
            switch (CYROREXState.Instance.UILanguage)
            {
                case LanguageType.English_USA:
                case LanguageType.English_GB:
                    return "Dimension Offset";
                case LanguageType.German:
                    return "Bemaßungsversatz";
                case LanguageType.Spanish:
                    return "Desplazamiento de cota";
                case LanguageType.French:
                    return "Décalage de cote";
                case LanguageType.Italian:
                    return "Offset quota";
                case LanguageType.Brazilian_Portuguese:
                    return "Deslocamento de cota";
                case LanguageType.Polish:
                    return "Przesunięcie wymiaru";
                default:
                    return "Dimension Offset";
            }
        }

        /// <summary>
        /// A short action label. The longer descriptive text is returned separately by
        /// DimensionOverrideTextString, so the two can change independently.
        /// </summary>
        public static string OverrideDimensionString()
        {
            switch (CYROREXState.Instance.UILanguage)
            {
                case LanguageType.English_USA:
                case LanguageType.English_GB:
                    return "Override Dimension";
                case LanguageType.German:
                    return "Bemaßung überschreiben";
                case LanguageType.Spanish:
                    return "Sobrescribir cota";
                case LanguageType.French:
                    return "Remplacer la cote";
                case LanguageType.Italian:
                    return "Sovrascrivi quota";
                case LanguageType.Brazilian_Portuguese:
                    return "Substituir cota";
                case LanguageType.Polish:
                    return "Nadpisz wymiar";
                default:
                    return "Override Dimension";
            }
        }

        /// <summary>
        /// Each branch ends with an example in parentheses that starts with a localized
        /// abbreviation: "Ex:", "z.B.:", "Ej:", "Es:", "np.:". The example token is "EQ" in every
        /// branch except German. This method only returns display text and checks nothing the user
        /// types.
        /// </summary>
        public static string DimensionOverrideTextString()
        {
            switch (CYROREXState.Instance.UILanguage)
            {
                case LanguageType.English_USA:
                case LanguageType.English_GB:
                    return "Dimension Override Text (Ex: EQ)";
                // German shows "GL" as its example token, so a change to the example text has to
                // be handled separately for this branch.
                case LanguageType.German:
                    return "Überschreibungstext (z.B.: GL)";
                case LanguageType.Spanish:
                    return "Texto de sobrescritura de cota (Ej: EQ)";
                case LanguageType.French:
                    return "Texte de remplacement de cote (Ex: EQ)";
                case LanguageType.Italian:
                    return "Testo di sovrascrittura quota (Es: EQ)";
                case LanguageType.Brazilian_Portuguese:
                    return "Texto de substituição de cota (Ex: EQ)";
                case LanguageType.Polish:
                    return "Tekst nadpisania wymiaru (np.: EQ)";
                default:
                    return "Dimension Override Text (Ex: EQ)";
            }
        }

        /// <summary>
        /// The last method follows the same pattern, including the English default. With UILanguage
        /// set to any value not named in the cases, it returns "Packing Settings", exactly like
        /// English_USA and English_GB.
        /// </summary>
        public static string PackingSettingsString()
        {
            switch (CYROREXState.Instance.UILanguage)
            {
                case LanguageType.English_USA:
                case LanguageType.English_GB:
                    return "Packing Settings";
                case LanguageType.German:
                    return "Packungseinstellungen";
                case LanguageType.Spanish:
                    return "Configuración de empaquetado";
                case LanguageType.French:
                    return "Paramètres d'emballage";
                case LanguageType.Italian:
                    return "Impostazioni di impacchettamento";
                case LanguageType.Brazilian_Portuguese:
                    return "Configurações de empacotamento";
                case LanguageType.Polish:
                    return "Ustawienia pakowania";
                default:
                    return "Packing Settings";
            }
        }
    }
}
