/*
 * Supplies the localized label text for import, placement, view creation, crop offset, tagging,
 * leader, and task-and-bundle controls. Every method takes no arguments, and all but
 * ParentViewString switch on the shared CYROREXState.Instance.UILanguage value. Each switch has
 * cases for eight LanguageType members and returns a string literal, with English_USA and
 * English_GB giving the same English text. Any other value reaches a default branch that returns
 * that English text again, so an unlisted language gets English instead of an error. None of these
 * methods keeps a field or calls another, so their results do not depend on call order, only on
 * the language current at each call.
 */
using EvraVio.CYROREX.Model.Enums;

namespace EvraVio.CYROREX.Model.LanguageConverter
{
    public static partial class LanguageConverter
    {
        /// <summary>
        /// Each label method reads CYROREXState.Instance.UILanguage on every call, so a label always
        /// follows the language current at that moment. A caller that stores the returned string
        /// keeps the old language after a switch.
        /// </summary>
        public static string ImportString()
        {
            // UILanguage is read at this switch on each call. If it is Polish, the Polish case
            // returns "Importuj". A value that matches none of the eight cases falls through to
            // default and returns "Import".
            switch (CYROREXState.Instance.UILanguage)
            {
                case LanguageType.English_USA:
                    return "Import";
                case LanguageType.German:
                    return "Importieren";
                case LanguageType.Spanish:
                    return "Importar";
                case LanguageType.French:
                    return "Importer";
                case LanguageType.Italian:
                    return "Importare";
                // Spanish and Brazilian_Portuguese both return "Importar", but from separate
                // cases. Changing one literal leaves the other as it is, so a wording change meant
                // for both languages has to be made in both places.
                case LanguageType.Brazilian_Portuguese:
                    return "Importar";
                // English_GB has its own case even though it returns the same text as English_USA.
                // To give British English different wording, only this literal needs to change.
                case LanguageType.English_GB:
                    return "Import";
                case LanguageType.Polish:
                    return "Importuj";
                // Default repeats the English_USA text. So a LanguageType member without a case
                // here, or an integer cast to LanguageType that names no member, still gets a
                // non-null English label. The same fallback is used by every switching method
                // below.
                default:
                    return "Import";
            }
        }

        /// <summary>
        /// Uses the same lookup as ImportString. For German the switch returns "Platzieren";
        /// English_USA, English_GB and default all return "Place".
        /// </summary>
        public static string PlaceString()
        {
            switch (CYROREXState.Instance.UILanguage)
            {
                case LanguageType.English_USA:
                    return "Place";
                case LanguageType.German:
                    return "Platzieren";
                case LanguageType.Spanish:
                    return "Colocar";
                case LanguageType.French:
                    return "Placer";
                case LanguageType.Italian:
                    return "Posizionare";
                case LanguageType.Brazilian_Portuguese:
                    return "Posicionar";
                case LanguageType.English_GB:
                    return "Place";
                case LanguageType.Polish:
                    // Literals such as this Polish one contain non-ASCII letters. The source
                    // file's text encoding has to keep them intact, or the returned string will
                    // not match the intended word.
                    return "Umieść";
                default:
                    return "Place";
            }
        }

        /// <summary>
        /// English_USA, French, English_GB and default all return the same literal, "Description".
        /// The returned text alone cannot tell a caller which of these languages is active.
        /// </summary>
        public static string DescriptionString()
        {
            switch (CYROREXState.Instance.UILanguage)
            {
                case LanguageType.English_USA:
                    return "Description";
                case LanguageType.German:
                    return "Beschreibung";
                case LanguageType.Spanish:
                    return "Descripción";
                case LanguageType.French:
                    return "Description";
                case LanguageType.Italian:
                    return "Descrizione";
                case LanguageType.Brazilian_Portuguese:
                    return "Descrição";
                case LanguageType.English_GB:
                    return "Description";
                case LanguageType.Polish:
                    return "Opis";
                default:
                    return "Description";
            }
        }

        /// <summary>
        /// GuideString returns the bare noun and OpenGuideString returns the action phrase. They
        /// are independent lookups, so German "Anleitung" appears in both and must be edited in
        /// both if the term changes.
        /// </summary>
        public static string GuideString()
        {
            switch (CYROREXState.Instance.UILanguage)
            {
                case LanguageType.English_USA:
                    return "Guide";
                case LanguageType.German:
                    return "Anleitung";
                case LanguageType.Spanish:
                    return "Guía";
                case LanguageType.French:
                    return "Guide";
                case LanguageType.Italian:
                    return "Guida";
                case LanguageType.Brazilian_Portuguese:
                    return "Guia";
                case LanguageType.English_GB:
                    return "Guide";
                case LanguageType.Polish:
                    return "Przewodnik";
                default:
                    return "Guide";
            }
        }

        public static string OpenGuideString()
        {
            switch (CYROREXState.Instance.UILanguage)
            {
                case LanguageType.English_USA:
                    return "Open Guide";
                case LanguageType.German:
                    // German puts the verb last ("Anleitung öffnen"), French adds an article
                    // ("Ouvrir le guide"), and the English cases use title case. The word order
                    // and capitalization are fixed inside each literal; the code does not build
                    // them.
                    return "Anleitung öffnen";
                case LanguageType.Spanish:
                    return "Abrir guía";
                case LanguageType.French:
                    return "Ouvrir le guide";
                case LanguageType.Italian:
                    return "Apri guida";
                case LanguageType.Brazilian_Portuguese:
                    return "Abrir guia";
                case LanguageType.English_GB:
                    return "Open Guide";
                case LanguageType.Polish:
                    return "Otwórz przewodnik";
                default:
                    return "Open Guide";
            }
        }


        /// <summary>
        /// Unlike most methods here, this one, ViewTemplate and ViewCreationSetting have no String
        /// suffix. They still perform the same UILanguage switch and return a plain string.
        /// </summary>
        public static string ViewFamilyType()
        {
            switch (CYROREXState.Instance.UILanguage)
            {
                case LanguageType.English_USA:
                    return "View Family Type";
                case LanguageType.German:
                    return "Ansichtsfamilientyp";
                case LanguageType.Spanish:
                    return "Tipo de familia de vista";
                case LanguageType.French:
                    return "Type de famille de vue";
                case LanguageType.Italian:
                    return "Tipo di famiglia di vista";
                case LanguageType.Brazilian_Portuguese:
                    return "Tipo de família de vista";
                case LanguageType.English_GB:
                    return "View Family Type";
                case LanguageType.Polish:
                    return "Typ rodziny widoku";
                default:
                    return "View Family Type";
            }
        }

        /// <summary>
        /// Traced for Italian: a UILanguage of LanguageType.Italian matches that case and returns
        /// "Modello di vista". Brazilian_Portuguese returns "Modelo de vista", a different literal
        /// despite the similar spelling.
        /// </summary>
        public static string ViewTemplate()
        {
            switch (CYROREXState.Instance.UILanguage)
            {
                case LanguageType.English_USA:
                    return "View Template";
                case LanguageType.German:
                    return "Ansichtsvorlage";
                case LanguageType.Spanish:
                    return "Plantilla de vista";
                case LanguageType.French:
                    return "Gabarit de vue";
                case LanguageType.Italian:
                    return "Modello di vista";
                case LanguageType.Brazilian_Portuguese:
                    return "Modelo de vista";
                case LanguageType.English_GB:
                    return "View Template";
                case LanguageType.Polish:
                    return "Szablon widoku";
                default:
                    return "View Template";
            }
        }

        /// <summary>
        /// Returned lengths vary widely by language. The English text has 21 characters, German is
        /// a single 30-character compound word, and Spanish has 34 characters. Any caller that
        /// sizes a control around the English label gets a longer string for several other
        /// languages.
        /// </summary>
        public static string ViewCreationSetting()
        {
            switch (CYROREXState.Instance.UILanguage)
            {
                case LanguageType.English_USA:
                    return "View Creation Setting";
                case LanguageType.German:
                    return "Ansichtserstellungseinstellung";
                case LanguageType.Spanish:
                    return "Configuración de creación de vista";
                case LanguageType.French:
                    return "Paramètre de création de vue";
                case LanguageType.Italian:
                    return "Impostazione di creazione vista";
                case LanguageType.Brazilian_Portuguese:
                    return "Configuração de criação de vista";
                case LanguageType.English_GB:
                    return "View Creation Setting";
                case LanguageType.Polish:
                    return "Ustawienie tworzenia widoku";
                default:
                    return "View Creation Setting";
            }
        }

        /// <summary>
        /// Spanish and Brazilian_Portuguese return the identical "Esquema de nomenclatura" from
        /// separate cases. Editing one leaves the other unchanged.
        /// </summary>
        public static string NamingSchemeString()
        {
            switch (CYROREXState.Instance.UILanguage)
            {
                case LanguageType.English_USA:
                    return "Naming Scheme";
                case LanguageType.German:
                    return "Benennungsschema";
                case LanguageType.Spanish:
                    return "Esquema de nomenclatura";
                case LanguageType.French:
                    return "Schéma de dénomination";
                case LanguageType.Italian:
                    return "Schema di denominazione";
                case LanguageType.Brazilian_Portuguese:
                    return "Esquema de nomenclatura";
                case LanguageType.English_GB:
                    return "Naming Scheme";
                case LanguageType.Polish:
                    return "Schemat nazewnictwa";
                default:
                    return "Naming Scheme";
            }
        }

        /// <summary>
        /// For Polish the switch returns "Ustawiacz parametrów". For German it returns "Parameter
        /// festlegen", which keeps the English noun "Parameter" in the text.
        /// </summary>
        public static string ParameterSetterString()
        {
            switch (CYROREXState.Instance.UILanguage)
            {
                case LanguageType.English_USA:
                    return "Parameter Setter";
                case LanguageType.German:
                    return "Parameter festlegen";
                case LanguageType.Spanish:
                    return "Configurador de parámetros";
                case LanguageType.French:
                    return "Définisseur de paramètres";
                case LanguageType.Italian:
                    return "Impostatore parametri";
                case LanguageType.Brazilian_Portuguese:
                    return "Configurador de parâmetros";
                case LanguageType.English_GB:
                    return "Parameter Setter";
                case LanguageType.Polish:
                    return "Ustawiacz parametrów";
                default:
                    return "Parameter Setter";
            }
        }

        /// <summary>
        /// This switch and the four side labels after it (TopString, RightString, BottomString,
        /// LeftString) each read UILanguage independently. A caller that combines the crop-offset
        /// label with a side label makes separate calls. If the language changes between those
        /// calls, the pieces can come back in different languages.
        /// </summary>
        public static string ViewCropOffsetString()
        {
            switch (CYROREXState.Instance.UILanguage)
            {
                case LanguageType.English_USA:
                    return "View Crop Offset";
                case LanguageType.German:
                    return "Ansichtszuschnitt-Versatz";
                case LanguageType.Spanish:
                    return "Desplazamiento de recorte de vista";
                case LanguageType.French:
                    return "Décalage de recadrage de vue";
                case LanguageType.Italian:
                    return "Offset ritaglio vista";
                case LanguageType.Brazilian_Portuguese:
                    return "Deslocamento de corte de vista";
                case LanguageType.English_GB:
                    return "View Crop Offset";
                case LanguageType.Polish:
                    return "Przesunięcie przycinania widoku";
                default:
                    return "View Crop Offset";
            }
        }

        /// <summary>
        /// Traced for French: the French case returns "Haut". Spanish and Brazilian_Portuguese both
        /// return "Superior", each from its own case.
        /// </summary>
        public static string TopString()
        {
            switch (CYROREXState.Instance.UILanguage)
            {
                case LanguageType.English_USA:
                    return "Top";
                case LanguageType.German:
                    return "Oben";
                case LanguageType.Spanish:
                    return "Superior";
                case LanguageType.French:
                    return "Haut";
                case LanguageType.Italian:
                    return "Alto";
                case LanguageType.Brazilian_Portuguese:
                    return "Superior";
                case LanguageType.English_GB:
                    return "Top";
                case LanguageType.Polish:
                    return "Góra";
                default:
                    return "Top";
            }
        }

        /// <summary>
        /// Right is the only side where each of the eight named cases returns a literal that
        /// differs from the English text in all non-English languages. For example,
        /// Brazilian_Portuguese gives "Direita" and Italian gives "Destra".
        /// </summary>
        public static string RightString()
        {
            switch (CYROREXState.Instance.UILanguage)
            {
                case LanguageType.English_USA:
                    return "Right";
                case LanguageType.German:
                    return "Rechts";
                case LanguageType.Spanish:
                    return "Derecha";
                case LanguageType.French:
                    return "Droite";
                case LanguageType.Italian:
                    return "Destra";
                case LanguageType.Brazilian_Portuguese:
                    return "Direita";
                case LanguageType.English_GB:
                    return "Right";
                case LanguageType.Polish:
                    return "Prawo";
                default:
                    return "Right";
            }
        }

        /// <summary>
        /// As in TopString, Spanish and Brazilian_Portuguese share the same text, here "Inferior",
        /// through two separate case branches. The Polish literal "Dół" contains non-ASCII letters.
        /// </summary>
        public static string BottomString()
        {
            switch (CYROREXState.Instance.UILanguage)
            {
                case LanguageType.English_USA:
                    return "Bottom";
                case LanguageType.German:
                    return "Unten";
                case LanguageType.Spanish:
                    return "Inferior";
                case LanguageType.French:
                    return "Bas";
                case LanguageType.Italian:
                    return "Basso";
                case LanguageType.Brazilian_Portuguese:
                    return "Inferior";
                case LanguageType.English_GB:
                    return "Bottom";
                case LanguageType.Polish:
                    return "Dół";
                default:
                    return "Bottom";
            }
        }

        /// <summary>
        /// With UILanguage set to Polish the switch returns "Lewo". The matching Polish label from
        /// RightString is "Prawo"; the two methods do not share any table.
        /// </summary>
        public static string LeftString()
        {
            switch (CYROREXState.Instance.UILanguage)
            {
                case LanguageType.English_USA:
                    return "Left";
                case LanguageType.German:
                    return "Links";
                case LanguageType.Spanish:
                    return "Izquierda";
                case LanguageType.French:
                    return "Gauche";
                case LanguageType.Italian:
                    return "Sinistra";
                case LanguageType.Brazilian_Portuguese:
                    return "Esquerda";
                case LanguageType.English_GB:
                    return "Left";
                case LanguageType.Polish:
                    return "Lewo";
                default:
                    return "Left";
            }
        }

        /// <summary>
        /// This method does not read CYROREXState.Instance.UILanguage. It returns "Parent View"
        /// whatever the interface language is.
        /// </summary>
        public static string ParentViewString()
        {
            return "Parent View";
        }


        /// <summary>
        /// TagStrategyString, TagFamilyString, TagOrientationString and TagConditionString all
        /// return German literals built on the stem "Beschriftung" and Polish literals built on
        /// "oznacz". None of them reads a shared constant, so changing that term means editing all
        /// four switches.
        /// </summary>
        public static string TagStrategyString()
        {
            switch (CYROREXState.Instance.UILanguage)
            {
                case LanguageType.English_USA:
                    return "Tag Strategy";
                case LanguageType.German:
                    return "Beschriftungsstrategie";
                case LanguageType.Spanish:
                    return "Estrategia de etiquetado";
                case LanguageType.French:
                    // The apostrophe in this French literal needs no escaping inside a C#
                    // double-quoted string. Only a double quote or a backslash would.
                    return "Stratégie d'étiquetage";
                case LanguageType.Italian:
                    return "Strategia di etichettatura";
                case LanguageType.Brazilian_Portuguese:
                    return "Estratégia de etiquetagem";
                case LanguageType.English_GB:
                    return "Tag Strategy";
                case LanguageType.Polish:
                    return "Strategia oznaczania";
                default:
                    return "Tag Strategy";
            }
        }

        /// <summary>
        /// For Polish this returns "Rodzina oznaczeń", with "Rodzina" in front. In
        /// TagOrientationString and TagConditionString the noun comes first instead, for example
        /// "Orientacja oznaczenia".
        /// </summary>
        public static string TagFamilyString()
        {
            switch (CYROREXState.Instance.UILanguage)
            {
                case LanguageType.English_USA:
                    return "Tag Family";
                case LanguageType.German:
                    return "Beschriftungsfamilie";
                case LanguageType.Spanish:
                    return "Familia de etiqueta";
                case LanguageType.French:
                    return "Famille d'étiquette";
                case LanguageType.Italian:
                    return "Famiglia di etichetta";
                case LanguageType.Brazilian_Portuguese:
                    return "Família de etiqueta";
                case LanguageType.English_GB:
                    return "Tag Family";
                case LanguageType.Polish:
                    return "Rodzina oznaczeń";
                default:
                    return "Tag Family";
            }
        }

        /// <summary>
        /// TagOrientationString and OrientationString are separate lookups. For French this one
        /// returns "Orientation d'étiquette", while OrientationString returns "Orientation", so the
        /// shorter label is not a prefix-stripped form of this one.
        /// </summary>
        public static string TagOrientationString()
        {
            switch (CYROREXState.Instance.UILanguage)
            {
                case LanguageType.English_USA:
                    return "Tag Orientation";
                case LanguageType.German:
                    return "Beschriftungsausrichtung";
                case LanguageType.Spanish:
                    return "Orientación de etiqueta";
                case LanguageType.French:
                    return "Orientation d'étiquette";
                case LanguageType.Italian:
                    return "Orientamento etichetta";
                case LanguageType.Brazilian_Portuguese:
                    return "Orientação da etiqueta";
                case LanguageType.English_GB:
                    return "Tag Orientation";
                case LanguageType.Polish:
                    return "Orientacja oznaczenia";
                default:
                    return "Tag Orientation";
            }
        }

        /// <summary>
        /// Traced for Brazilian_Portuguese: the case returns "Condição da etiqueta", with the
        /// article "da". TagFamilyString uses "de" for the same language, so each literal has to be
        /// checked on its own when wording changes.
        /// </summary>
        public static string TagConditionString()
        {
            switch (CYROREXState.Instance.UILanguage)
            {
                case LanguageType.English_USA:
                    return "Tag Condition";
                case LanguageType.German:
                    return "Beschriftungsbedingung";
                case LanguageType.Spanish:
                    return "Condición de etiqueta";
                case LanguageType.French:
                    return "Condition d'étiquette";
                case LanguageType.Italian:
                    return "Condizione etichetta";
                case LanguageType.Brazilian_Portuguese:
                    return "Condição da etiqueta";
                case LanguageType.English_GB:
                    return "Tag Condition";
                case LanguageType.Polish:
                    return "Warunek oznaczenia";
                default:
                    return "Tag Condition";
            }
        }

        /// <summary>
        /// For German this returns "Startpunkt-Versatz". MaxOffsetFromStartingPointString repeats
        /// the stem "Startpunkt" in a literal of its own, so the two labels stay consistent only if
        /// both are edited together.
        /// </summary>
        public static string StartingPointOffsetString()
        {
            switch (CYROREXState.Instance.UILanguage)
            {
                case LanguageType.English_USA:
                    return "Starting Point Offset";
                case LanguageType.German:
                    return "Startpunkt-Versatz";
                case LanguageType.Spanish:
                    return "Desplazamiento del punto inicial";
                case LanguageType.French:
                    return "Décalage du point de départ";
                case LanguageType.Italian:
                    return "Offset punto di partenza";
                case LanguageType.Brazilian_Portuguese:
                    return "Deslocamento do ponto inicial";
                case LanguageType.English_GB:
                    return "Starting Point Offset";
                case LanguageType.Polish:
                    return "Przesunięcie punktu startowego";
                default:
                    return "Starting Point Offset";
            }
        }

        /// <summary>
        /// The abbreviations "Max.", "máx." and "Maks." carry a period that is part of the returned
        /// text, while the English "Max" has none. Any caller that trims or compares these labels
        /// sees the period for those languages.
        /// </summary>
        public static string MaxOffsetFromStartingPointString()
        {
            switch (CYROREXState.Instance.UILanguage)
            {
                case LanguageType.English_USA:
                    return "Max Offset From Starting Point";
                case LanguageType.German:
                    return "Max. Versatz vom Startpunkt";
                case LanguageType.Spanish:
                    return "Desplazamiento máximo del punto inicial";
                case LanguageType.French:
                    return "Décalage max. du point de départ";
                case LanguageType.Italian:
                    return "Offset max dal punto di partenza";
                case LanguageType.Brazilian_Portuguese:
                    return "Deslocamento máx. do ponto inicial";
                case LanguageType.English_GB:
                    return "Max Offset From Starting Point";
                case LanguageType.Polish:
                    return "Maks. przesunięcie od punktu startowego";
                default:
                    return "Max Offset From Starting Point";
            }
        }

        /// <summary>
        /// With UILanguage set to Brazilian_Portuguese the switch returns "Linha de chamada", and
        /// Spanish returns "Línea directriz". These leader terms come back as part of the later
        /// elbow label too.
        /// </summary>
        public static string LeaderString()
        {
            switch (CYROREXState.Instance.UILanguage)
            {
                case LanguageType.English_USA:
                    return "Leader";
                case LanguageType.German:
                    return "Hinweislinie";
                case LanguageType.Spanish:
                    return "Línea directriz";
                case LanguageType.French:
                    return "Ligne de repère";
                case LanguageType.Italian:
                    return "Linea guida";
                case LanguageType.Brazilian_Portuguese:
                    return "Linha de chamada";
                case LanguageType.English_GB:
                    return "Leader";
                case LanguageType.Polish:
                    return "Linia odniesienia";
                default:
                    return "Leader";
            }
        }

        /// <summary>
        /// Non-English literals here are much longer than the English phrase. The
        /// Brazilian_Portuguese one, "Definir posição do cotovelo da linha de chamada", has nine
        /// words against the four of the English text.
        /// </summary>
        public static string SetElbowLeaderPositionString()
        {
            switch (CYROREXState.Instance.UILanguage)
            {
                case LanguageType.English_USA:
                    return "Set Elbow Leader Position";
                case LanguageType.German:
                    return "Hinweislinie-Knicksatz";
                case LanguageType.Spanish:
                    return "Establecer posición del codo de línea directriz";
                case LanguageType.French:
                    return "Définir position du coude de ligne de repère";
                case LanguageType.Italian:
                    return "Imposta posizione gomito linea guida";
                case LanguageType.Brazilian_Portuguese:
                    return "Definir posição do cotovelo da linha de chamada";
                case LanguageType.English_GB:
                    return "Set Elbow Leader Position";
                case LanguageType.Polish:
                    return "Ustaw pozycję kolanka linii odniesienia";
                default:
                    return "Set Elbow Leader Position";
            }
        }

        /// <summary>
        /// English_USA, French, English_GB and default all return "Orientation". For Polish the
        /// switch returns "Orientacja", which also begins the Polish literal in
        /// TagOrientationString.
        /// </summary>
        public static string OrientationString()
        {
            switch (CYROREXState.Instance.UILanguage)
            {
                case LanguageType.English_USA:
                    return "Orientation";
                case LanguageType.German:
                    return "Ausrichtung";
                case LanguageType.Spanish:
                    return "Orientación";
                case LanguageType.French:
                    return "Orientation";
                case LanguageType.Italian:
                    return "Orientamento";
                case LanguageType.Brazilian_Portuguese:
                    return "Orientação";
                case LanguageType.English_GB:
                    return "Orientation";
                case LanguageType.Polish:
                    return "Orientacja";
                default:
                    return "Orientation";
            }
        }

        /// <summary>
        /// For Polish this returns "Długość kolanka", reusing the word "kolanka" from the Polish
        /// literal in SetElbowLeaderPositionString. German returns "Knicklänge".
        /// </summary>
        public static string ElbowLengthString()
        {
            switch (CYROREXState.Instance.UILanguage)
            {
                case LanguageType.English_USA:
                    return "Elbow Length";
                case LanguageType.German:
                    return "Knicklänge";
                case LanguageType.Spanish:
                    return "Longitud del codo";
                case LanguageType.French:
                    return "Longueur du coude";
                case LanguageType.Italian:
                    return "Lunghezza gomito";
                case LanguageType.Brazilian_Portuguese:
                    return "Comprimento do cotovelo";
                case LanguageType.English_GB:
                    return "Elbow Length";
                case LanguageType.Polish:
                    return "Długość kolanka";
                default:
                    return "Elbow Length";
            }
        }
        /// <summary>
        /// Unlike the uppercase TASK and BUNDLE labels that follow, this literal is in sentence
        /// case. Only English and German use an ampersand; Spanish, French, Italian,
        /// Brazilian_Portuguese and Polish spell the conjunction out, for example "Tareas y
        /// paquetes".
        /// </summary>
        public static string TasksBundlesString()
        {
            switch (CYROREXState.Instance.UILanguage)
            {
                case LanguageType.English_USA:
                    return "Tasks & bundles";
                case LanguageType.German:
                    return "Aufgaben & Pakete";
                case LanguageType.Spanish:
                    return "Tareas y paquetes";
                case LanguageType.French:
                    return "Tâches et lots";
                case LanguageType.Italian:
                    return "Compiti e pacchetti";
                case LanguageType.Brazilian_Portuguese:
                    return "Tarefas e pacotes";
                case LanguageType.English_GB:
                    return "Tasks & bundles";
                case LanguageType.Polish:
                    return "Zadania i pakiety";
                default:
                    return "Tasks & bundles";
            }
        }

        /// <summary>
        /// From here through NewBundleNameString, English_USA and English_GB are stacked on one
        /// return. Making the two English variants differ requires splitting the stacked labels
        /// into separate cases. The literals are already uppercase, for example "TÂCHE" for French,
        /// so no case conversion happens in this method.
        /// </summary>
        public static string TaskString()
        {
            switch (CYROREXState.Instance.UILanguage)
            {
                case LanguageType.English_USA:
                case LanguageType.English_GB:
                    return "TASK";
                case LanguageType.German:
                    return "AUFGABE";
                case LanguageType.Spanish:
                    return "TAREA";
                case LanguageType.French:
                    return "TÂCHE";
                case LanguageType.Italian:
                    return "COMPITO";
                case LanguageType.Brazilian_Portuguese:
                    return "TAREFA";
                case LanguageType.Polish:
                    return "ZADANIE";
                default:
                    return "TASK";
            }
        }

        /// <summary>
        /// No count is passed in, so the caller chooses between TaskString and TasksString. Each
        /// language gets exactly these two forms; for Polish the plural is always "ZADANIA",
        /// whatever number of tasks is shown.
        /// </summary>
        public static string TasksString()
        {
            switch (CYROREXState.Instance.UILanguage)
            {
                case LanguageType.English_USA:
                case LanguageType.English_GB:
                    return "TASKS";
                case LanguageType.German:
                    return "AUFGABEN";
                case LanguageType.Spanish:
                    return "TAREAS";
                case LanguageType.French:
                    return "TÂCHES";
                case LanguageType.Italian:
                    return "COMPITI";
                case LanguageType.Brazilian_Portuguese:
                    return "TAREFAS";
                case LanguageType.Polish:
                    return "ZADANIA";
                default:
                    return "TASKS";
            }
        }

        /// <summary>
        /// Spanish and Brazilian_Portuguese both return "BIBLIOTECA" from separate cases. Italian
        /// returns "LIBRERIA", and default returns "LIBRARY".
        /// </summary>
        public static string LibraryString()
        {
            switch (CYROREXState.Instance.UILanguage)
            {
                case LanguageType.English_USA:
                case LanguageType.English_GB:
                    return "LIBRARY";
                case LanguageType.German:
                    return "BIBLIOTHEK";
                case LanguageType.Spanish:
                    return "BIBLIOTECA";
                case LanguageType.French:
                    return "BIBLIOTHÈQUE";
                case LanguageType.Italian:
                    return "LIBRERIA";
                case LanguageType.Brazilian_Portuguese:
                    return "BIBLIOTECA";
                case LanguageType.Polish:
                    return "BIBLIOTEKA";
                default:
                    return "LIBRARY";
            }
        }

        /// <summary>
        /// For French this returns "LOT", and BundlesString returns "LOTS". The French literals in
        /// TasksBundlesString and NewBundleNameString use the same word, so changing it means
        /// editing all four methods.
        /// </summary>
        public static string BundleString()
        {
            switch (CYROREXState.Instance.UILanguage)
            {
                case LanguageType.English_USA:
                case LanguageType.English_GB:
                    return "BUNDLE";
                case LanguageType.German:
                    return "PAKET";
                case LanguageType.Spanish:
                    return "PAQUETE";
                case LanguageType.French:
                    return "LOT";
                case LanguageType.Italian:
                    return "PACCHETTO";
                case LanguageType.Brazilian_Portuguese:
                    return "PACOTE";
                case LanguageType.Polish:
                    return "PAKIET";
                default:
                    return "BUNDLE";
            }
        }

        /// <summary>
        /// Traced for Italian: the Italian case returns "PACCHETTI", the plural of the "PACCHETTO"
        /// returned by BundleString. English_USA and English_GB share the stacked return "BUNDLES".
        /// </summary>
        public static string BundlesString()
        {
            switch (CYROREXState.Instance.UILanguage)
            {
                case LanguageType.English_USA:
                case LanguageType.English_GB:
                    return "BUNDLES";
                case LanguageType.German:
                    return "PAKETE";
                case LanguageType.Spanish:
                    return "PAQUETES";
                case LanguageType.French:
                    return "LOTS";
                case LanguageType.Italian:
                    return "PACCHETTI";
                case LanguageType.Brazilian_Portuguese:
                    return "PACOTES";
                case LanguageType.Polish:
                    return "PAKIETY";
                default:
                    return "BUNDLES";
            }
        }

        /// <summary>
        /// This label uses sentence case rather than uppercase. For German it returns "Neuer
        /// Aufgabenname", which builds on the same noun that TaskString returns as "AUFGABE".
        /// </summary>
        public static string NewTaskNameString()
        {
            switch (CYROREXState.Instance.UILanguage)
            {
                case LanguageType.English_USA:
                case LanguageType.English_GB:
                    return "New task name";
                case LanguageType.German:
                    return "Neuer Aufgabenname";
                case LanguageType.Spanish:
                    return "Nombre de la nueva tarea";
                case LanguageType.French:
                    return "Nom de la nouvelle tâche";
                case LanguageType.Italian:
                    return "Nome del nuovo compito";
                case LanguageType.Brazilian_Portuguese:
                    return "Nome da nova tarefa";
                case LanguageType.Polish:
                    return "Nazwa nowego zadania";
                default:
                    return "New task name";
            }
        }

        /// <summary>
        /// Mirrors NewTaskNameString with the bundle noun. For example, French returns "Nom du
        /// nouveau lot", using the masculine "nouveau" where the task label uses "nouvelle".
        /// </summary>
        public static string NewBundleNameString()
        {
            switch (CYROREXState.Instance.UILanguage)
            {
                case LanguageType.English_USA:
                case LanguageType.English_GB:
                    return "New bundle name";
                case LanguageType.German:
                    return "Neuer Paketname";
                case LanguageType.Spanish:
                    return "Nombre del nuevo paquete";
                case LanguageType.French:
                    return "Nom du nouveau lot";
                case LanguageType.Italian:
                    return "Nome del nuovo pacchetto";
                case LanguageType.Brazilian_Portuguese:
                    return "Nome do novo pacote";
                case LanguageType.Polish:
                    return "Nazwa nowego pakietu";
                default:
                    return "New bundle name";
            }
        }

        /// <summary>
        /// English_USA and English_GB are listed as separate cases again here. Spanish and
        /// Brazilian_Portuguese both return "Vistas" from their own branches.
        /// </summary>
        public static string ViewsString()
        {
            switch (CYROREXState.Instance.UILanguage)
            {
                case LanguageType.English_USA:
                    return "Views";
                case LanguageType.German:
                    return "Ansichten";
                case LanguageType.Spanish:
                    return "Vistas";
                case LanguageType.French:
                    return "Vues";
                case LanguageType.Italian:
                    return "Viste";
                case LanguageType.Brazilian_Portuguese:
                    return "Vistas";
                case LanguageType.English_GB:
                    return "Views";
                case LanguageType.Polish:
                    return "Widoki";
                default:
                    return "Views";
            }
        }

    }
}
