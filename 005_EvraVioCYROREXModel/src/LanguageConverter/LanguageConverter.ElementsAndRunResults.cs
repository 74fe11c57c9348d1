/*
 * Supplies the translated captions and status messages of the user interface: labels for building
 * element categories, discipline filters, run results, close buttons and task setting fields. Each
 * static method returns a fixed string literal chosen by a switch on a LanguageType value. All but
 * CloseButtonString read that value from the shared CYROREXState.Instance.UILanguage at the moment
 * of the call. No state is kept here, so the methods can be called in any order and any number of
 * times. The run-result methods take a name and put it before a translated sentence.
 */
using EvraVio.CYROREX.Model.Enums;
using System;
using System.Threading.Tasks;

namespace EvraVio.CYROREX.Model.LanguageConverter
{
    public static partial class LanguageConverter
    {
        /// <summary>
        /// Each label method follows the same contract. It switches on the language currently held
        /// in CYROREXState.Instance.UILanguage, and returns English when the value has no case of its
        /// own. A new language added to LanguageType needs a case in every method of this partial
        /// class, otherwise it silently shows English.
        /// </summary>
        public static string TitleBlockString()
        {
            // The shared state is read again on every call and nothing is cached. After UILanguage
            // changes, the next call already returns the new caption, but a label that was fetched
            // earlier and placed on screen keeps its old text until it is fetched again.
            switch (CYROREXState.Instance.UILanguage)
            {
                // English_USA and English_GB keep separate case labels in this method and in each
                // method down to GenericString, yet every such pair returns identical text.
                // Changing one of the two English captions therefore means editing only that arm.
                case LanguageType.English_USA:
                    return "TitleBlock";
                case LanguageType.German:
                    return "Schriftfeld";
                case LanguageType.Spanish:
                    return "Cuadro de rotulación";
                case LanguageType.French:
                    return "Cartouche";
                case LanguageType.Italian:
                    return "Cartiglio";
                case LanguageType.Brazilian_Portuguese:
                    return "Bloco de título";
                case LanguageType.English_GB:
                    return "TitleBlock";
                case LanguageType.Polish:
                    return "Tabliczka tytułowa";
                // The default arm also catches an integer cast to LanguageType that names no enum
                // member. The method never throws and never returns null, because every arm
                // returns a non-empty literal.
                default:
                    return "TitleBlock";
            }
        }

        /// <summary>
        /// Brazilian_Portuguese returns the English word here. French and Italian return the
        /// singular of the words that WindowString returns in the plural, so in those two languages
        /// the viewport and window captions differ only by a final letter.
        /// </summary>
        public static string ViewportString()
        {
            switch (CYROREXState.Instance.UILanguage)
            {
                case LanguageType.English_USA:
                    return "Viewport";
                case LanguageType.German:
                    return "Ansichtsfenster";
                case LanguageType.Spanish:
                    return "Ventana gráfica";
                case LanguageType.French:
                    return "Fenêtre";
                case LanguageType.Italian:
                    return "Finestra";
                case LanguageType.Brazilian_Portuguese:
                    return "Viewport";
                case LanguageType.English_GB:
                    return "Viewport";
                case LanguageType.Polish:
                    return "Rzutnie";
                default:
                    return "Viewport";
            }
        }
        /// <summary>
        /// German returns the same word as English. With German or either English setting, this
        /// caption is identical, so it cannot show on its own whether the language switch took
        /// effect.
        /// </summary>
        public static string NameString()
        {
            switch (CYROREXState.Instance.UILanguage)
            {
                case LanguageType.English_USA:
                    return "Name";
                case LanguageType.German:
                    return "Name";
                case LanguageType.Spanish:
                    return "Nombre";
                case LanguageType.French:
                    return "Nom";
                case LanguageType.Italian:
                    return "Nome";
                case LanguageType.Brazilian_Portuguese:
                    return "Nome";
                case LanguageType.English_GB:
                    return "Name";
                case LanguageType.Polish:
                    return "Nazwa";
                default:
                    return "Name";
            }
        }
        /// <summary>
        /// The result depends only on UILanguage at the time of the call. For example, Italian
        /// yields "Livello", Brazilian_Portuguese yields "Nível" with an accented letter, and an
        /// unmatched value yields "Level".
        /// </summary>
        public static string LevelString()
        {
            switch (CYROREXState.Instance.UILanguage)
            {
                case LanguageType.English_USA:
                    return "Level";
                case LanguageType.German:
                    return "Ebene";
                case LanguageType.Spanish:
                    return "Nivel";
                case LanguageType.French:
                    return "Niveau";
                case LanguageType.Italian:
                    return "Livello";
                case LanguageType.Brazilian_Portuguese:
                    return "Nível";
                case LanguageType.English_GB:
                    return "Level";
                case LanguageType.Polish:
                    return "Poziomy";
                default:
                    return "Level";
            }
        }
        /// <summary>
        /// The English caption contains a space, and the French and Brazilian_Portuguese captions
        /// hold non-ASCII letters or several words. Code that builds keys or file names from this
        /// text must handle both.
        /// </summary>
        public static string ScopeBoxString()
        {
            switch (CYROREXState.Instance.UILanguage)
            {
                case LanguageType.English_USA:
                    return "Scope Box";
                case LanguageType.German:
                    return "Bildausschnitt";
                case LanguageType.Spanish:
                    return "Caja de referencia";
                case LanguageType.French:
                    return "Zone de définition";
                case LanguageType.Italian:
                    return "Riquadro di definizione";
                case LanguageType.Brazilian_Portuguese:
                    return "Caixa de escopo";
                case LanguageType.English_GB:
                    return "Scope Box";
                case LanguageType.Polish:
                    return "Zakresy modelu";
                default:
                    return "Scope Box";
            }
        }
        /// <summary>
        /// Pure lookup with no side effects. Polish returns "Pomieszczenia", so a German user sees
        /// "Raum" and a Polish user sees a longer word, and column widths sized to the English
        /// "Room" may not fit every language.
        /// </summary>
        public static string RoomString()
        {
            switch (CYROREXState.Instance.UILanguage)
            {
                case LanguageType.English_USA:
                    return "Room";
                case LanguageType.German:
                    return "Raum";
                case LanguageType.Spanish:
                    return "Habitación";
                case LanguageType.French:
                    return "Pièce";
                case LanguageType.Italian:
                    return "Locale";
                case LanguageType.Brazilian_Portuguese:
                    return "Ambiente";
                case LanguageType.English_GB:
                    return "Room";
                case LanguageType.Polish:
                    return "Pomieszczenia";
                default:
                    return "Room";
            }
        }
        /// <summary>
        /// The method name is singular, but every arm returns a plural caption, for example
        /// "Walls", "Wände", "Murs" and "Ściany".
        /// </summary>
        public static string WallString()
        {
            switch (CYROREXState.Instance.UILanguage)
            {
                case LanguageType.English_USA:
                    return "Walls";
                case LanguageType.German:
                    return "Wände";
                case LanguageType.Spanish:
                    return "Muros";
                case LanguageType.French:
                    return "Murs";
                case LanguageType.Italian:
                    return "Muri";
                case LanguageType.Brazilian_Portuguese:
                    return "Paredes";
                case LanguageType.English_GB:
                    return "Walls";
                case LanguageType.Polish:
                    return "Ściany";
                default:
                    return "Walls";
            }
        }
        /// <summary>
        /// Plural caption in every arm. German "Fenster" has the same form in singular and plural,
        /// so the German text here has no plural ending to tell it apart.
        /// </summary>
        public static string WindowString()
        {
            switch (CYROREXState.Instance.UILanguage)
            {
                case LanguageType.English_USA:
                    return "Windows";
                case LanguageType.German:
                    return "Fenster";
                case LanguageType.Spanish:
                    return "Ventanas";
                case LanguageType.French:
                    return "Fenêtres";
                case LanguageType.Italian:
                    return "Finestre";
                case LanguageType.Brazilian_Portuguese:
                    return "Janelas";
                case LanguageType.English_GB:
                    return "Windows";
                case LanguageType.Polish:
                    return "Okna";
                default:
                    return "Windows";
            }
        }
        /// <summary>
        /// Plural caption in every arm. German returns "Raster" and Spanish returns "Ejes", which
        /// are not literal renderings of the English word. Comparing captions across languages word
        /// for word will not map them.
        /// </summary>
        public static string GridString()
        {
            switch (CYROREXState.Instance.UILanguage)
            {
                case LanguageType.English_USA:
                    return "Grids";
                case LanguageType.German:
                    return "Raster";
                case LanguageType.Spanish:
                    return "Ejes";
                case LanguageType.French:
                    return "Grilles";
                case LanguageType.Italian:
                    return "Griglie";
                case LanguageType.Brazilian_Portuguese:
                    return "Grades";
                case LanguageType.English_GB:
                    return "Grids";
                case LanguageType.Polish:
                    return "Siatki";
                default:
                    return "Grids";
            }
        }
        /// <summary>
        /// Plural caption in every arm. Polish "Drzwi" is one form for both singular and plural.
        /// </summary>
        public static string DoorsString()
        {
            switch (CYROREXState.Instance.UILanguage)
            {
                case LanguageType.English_USA:
                    return "Doors";
                case LanguageType.German:
                    return "Türen";
                case LanguageType.Spanish:
                    return "Puertas";
                case LanguageType.French:
                    return "Portes";
                case LanguageType.Italian:
                    return "Porte";
                case LanguageType.Brazilian_Portuguese:
                    return "Portas";
                case LanguageType.English_GB:
                    return "Doors";
                case LanguageType.Polish:
                    return "Drzwi";
                default:
                    return "Doors";
            }
        }
        /// <summary>
        /// The caption is kept apart from WallString, so a list can show both wall categories with
        /// distinct labels in each language. German returns "Fassade" and Spanish "Muro Cortina",
        /// each a single term for the category.
        /// </summary>
        public static string CurtainWallString()
        {
            switch (CYROREXState.Instance.UILanguage)
            {
                case LanguageType.English_USA:
                    return "Curtain Wall";
                case LanguageType.German:
                    return "Fassade";
                case LanguageType.Spanish:
                    return "Muro Cortina";
                case LanguageType.French:
                    return "Mur-rideau";
                case LanguageType.Italian:
                    return "Facciata Continua";
                case LanguageType.Brazilian_Portuguese:
                    return "Parede Cortina";
                case LanguageType.English_GB:
                    return "Curtain Wall";
                case LanguageType.Polish:
                    return "Ściana osłonowa";
                default:
                    return "Curtain Walls";
            }
        }
        /// <summary>
        /// Lookup with no side effects. It is called by the name shown here, without a String
        /// suffix, and it returns the caption for assembly elements in the current UILanguage.
        /// </summary>
        public static string Assembly()
        {
            switch (CYROREXState.Instance.UILanguage)
            {
                case LanguageType.English_USA:
                    return "Assembly";
                case LanguageType.German:
                    return "Baugruppe";
                case LanguageType.Spanish:
                    return "Ensamblaje";
                case LanguageType.French:
                    return "Assemblage";
                case LanguageType.Italian:
                    return "Assemblaggio";
                case LanguageType.Brazilian_Portuguese:
                    return "Montagem";
                case LanguageType.English_GB:
                    return "Assembly";
                case LanguageType.Polish:
                    return "Zespół";
                default:
                    return "Assembly";
            }
        }
        /// <summary>
        /// Several languages share an output. French returns the English "Type", German and Polish
        /// both return "Typ", and Spanish, Italian and Brazilian_Portuguese all return "Tipo".
        /// Equal results across languages are therefore expected and do not mean the switch fell to
        /// default.
        /// </summary>
        public static string TypeString()
        {
            switch (CYROREXState.Instance.UILanguage)
            {
                case LanguageType.English_USA:
                    return "Type";
                case LanguageType.German:
                    return "Typ";
                case LanguageType.Spanish:
                    return "Tipo";
                case LanguageType.French:
                    return "Type";
                case LanguageType.Italian:
                    return "Tipo";
                case LanguageType.Brazilian_Portuguese:
                    return "Tipo";
                case LanguageType.English_GB:
                    return "Type";
                case LanguageType.Polish:
                    return "Typ";
                default:
                    return "Type";
            }
        }
        public static string AllString()
        {
            switch (CYROREXState.Instance.UILanguage)
            {
                case LanguageType.English_USA:
                    return "All";
                case LanguageType.German:
                    return "Alle";
                case LanguageType.Spanish:
                    return "Todos";
                case LanguageType.French:
                    return "Tous";
                case LanguageType.Italian:
                    return "Tutti";
                case LanguageType.Brazilian_Portuguese:
                    return "Todos";
                case LanguageType.English_GB:
                    return "All";
                case LanguageType.Polish:
                    return "Wszystkie";
                default:
                    return "All";
            }
        }
        /// <summary>
        /// French returns the English spelling "Architecture". Only German, Spanish, Italian,
        /// Brazilian_Portuguese and Polish produce text that differs from English.
        /// </summary>
        public static string ArchitectureString()
        {
            switch (CYROREXState.Instance.UILanguage)
            {
                case LanguageType.English_USA:
                    return "Architecture";
                case LanguageType.German:
                    return "Architektur";
                case LanguageType.Spanish:
                    return "Arquitectura";
                case LanguageType.French:
                    return "Architecture";
                case LanguageType.Italian:
                    return "Architettura";
                case LanguageType.Brazilian_Portuguese:
                    return "Arquitetura";
                case LanguageType.English_GB:
                    return "Architecture";
                case LanguageType.Polish:
                    return "Architektura";
                default:
                    return "Architecture";
            }
        }
        /// <summary>
        /// French returns the English spelling "Structure", and German uses "Tragwerk". The
        /// discipline captions ArchitectureString, StructureString and GenericString read the same
        /// state, so they always appear in one language together.
        /// </summary>
        public static string StructureString()
        {
            switch (CYROREXState.Instance.UILanguage)
            {
                case LanguageType.English_USA:
                    return "Structure";
                case LanguageType.German:
                    return "Tragwerk";
                case LanguageType.Spanish:
                    return "Estructura";
                case LanguageType.French:
                    return "Structure";
                case LanguageType.Italian:
                    return "Struttura";
                case LanguageType.Brazilian_Portuguese:
                    return "Estrutura";
                case LanguageType.English_GB:
                    return "Structure";
                case LanguageType.Polish:
                    return "Konstrukcja";
                default:
                    return "Structure";
            }
        }
        /// <summary>
        /// Spanish and Brazilian_Portuguese both return "Genérico", and Italian returns "Generico"
        /// without the accent. A comparison that ignores diacritics would treat the three as one
        /// word.
        /// </summary>
        public static string GenericString()
        {
            switch (CYROREXState.Instance.UILanguage)
            {
                case LanguageType.English_USA:
                    return "Generic";
                case LanguageType.German:
                    return "Allgemein";
                case LanguageType.Spanish:
                    return "Genérico";
                case LanguageType.French:
                    return "Générique";
                case LanguageType.Italian:
                    return "Generico";
                case LanguageType.Brazilian_Portuguese:
                    return "Genérico";
                case LanguageType.English_GB:
                    return "Generic";
                case LanguageType.Polish:
                    return "Ogólny";
                default:
                    return "Generic";
            }
        }
        /// <summary>
        /// Builds the message by putting name before a translated predicate, with the separating
        /// space supplied by the suffix. For name "Tag Rooms" in German it returns "Tag Rooms wurde
        /// erfolgreich ausgeführt.". C# treats a null string operand as empty in concatenation, so
        /// a null or empty name yields a message that starts with the space.
        /// </summary>
        public static string RunSuccessString(string name)
        {
            switch (CYROREXState.Instance.UILanguage)
            {
                // English_USA and English_GB share one arm here: an empty case label in C# falls
                // through to the next label, so both reach the same return. Every later method
                // uses this same grouping.
                case LanguageType.English_USA:
                case LanguageType.English_GB:
                    return name + " ran successfully.";
                case LanguageType.German:
                    return name + " wurde erfolgreich ausgeführt.";
                case LanguageType.Spanish:
                    return name + " se ejecutó correctamente.";
                case LanguageType.French:
                    return name + " a été exécuté avec succès.";
                case LanguageType.Italian:
                    return name + " è stato eseguito con successo.";
                case LanguageType.Brazilian_Portuguese:
                    return name + " foi executado com sucesso.";
                case LanguageType.Polish:
                    return name + " został uruchomiony pomyślnie.";
                // The default text is exactly the English arm, so an unmatched language and
                // English produce the same message.
                default:
                    return name + " ran successfully.";
            }
        }
        /// <summary>
        /// Same construction as RunSuccessString, with a clause that points the user to a report.
        /// The method itself produces no report and only returns text. Choosing between this
        /// message and the plain success message is left to the caller.
        /// </summary>
        public static string RunSuccessSeeNotesString(string name)
        {
            switch (CYROREXState.Instance.UILanguage)
            {
                case LanguageType.English_USA:
                case LanguageType.English_GB:
                    return name + " ran successfully, see report for details.";
                case LanguageType.German:
                    return name + " wurde erfolgreich ausgeführt, siehe Bericht für Details.";
                case LanguageType.Spanish:
                    return name + " se ejecutó correctamente, consulta el informe para más detalles.";
                case LanguageType.French:
                    return name + " a été exécuté avec succès, voir le rapport pour plus de détails.";
                case LanguageType.Italian:
                    return name + " è stato eseguito con successo, consulta il report per i dettagli.";
                case LanguageType.Brazilian_Portuguese:
                    return name + " foi executado com sucesso, veja o relatório para detalhes.";
                case LanguageType.Polish:
                    return name + " został uruchomiony pomyślnie, zobacz raport, aby uzyskać szczegóły.";
                default:
                    return name + " ran successfully, see report for details.";
            }
        }
        /// <summary>
        /// The word order is fixed with the name first in every language. For name "Export" in
        /// Polish it returns "Export został częściowo uruchomiony pomyślnie, zobacz raport, aby
        /// uzyskać szczegóły.". A language that needs the name elsewhere would require a different
        /// construction than this concatenation.
        /// </summary>
        public static string RunPartialString(string name)
{
    switch (CYROREXState.Instance.UILanguage)
    {
        case LanguageType.English_USA:
        case LanguageType.English_GB:
            return name + " was partially successful, see report for details.";
        case LanguageType.German:
            return name + " wurde teilweise erfolgreich ausgeführt, siehe Bericht für Details.";
        case LanguageType.Spanish:
            return name + " se ejecutó parcialmente con éxito, consulta el informe para más detalles.";
        case LanguageType.French:
            return name + " a été partiellement exécuté avec succès, voir le rapport pour plus de détails.";
        case LanguageType.Italian:
            return name + " è stato eseguito solo parzialmente con successo, consulta il report per i dettagli.";
        case LanguageType.Brazilian_Portuguese:
            return name + " foi parcialmente executado com sucesso, veja o relatório para detalhes.";
        case LanguageType.Polish:
            return name + " został częściowo uruchomiony pomyślnie, zobacz raport, aby uzyskać szczegóły.";
        default:
            return name + " was partially successful, see report for details.";
    }
}

/// <summary>
/// The shortest of the run messages, with no pointer to a report. For name "Align" in Italian it
/// returns "Align non è riuscito.". The name is neither trimmed nor escaped, so leading or trailing
/// spaces in it appear in the result unchanged.
/// </summary>
public static string RunFailedString(string name)
{
    switch (CYROREXState.Instance.UILanguage)
    {
        case LanguageType.English_USA:
        case LanguageType.English_GB:
            return name + " failed.";
        case LanguageType.German:
            return name + " ist fehlgeschlagen.";
        case LanguageType.Spanish:
            return name + " falló.";
        case LanguageType.French:
            return name + " a échoué.";
        case LanguageType.Italian:
            return name + " non è riuscito.";
        case LanguageType.Brazilian_Portuguese:
            return name + " falhou.";
        case LanguageType.Polish:
            return name + " nie powiódł się.";
        default:
            return name + " failed.";
    }
}

/// <summary>
/// Unlike every other method in this class, the caption is chosen from the language passed in, not
/// from CYROREXState.Instance.UILanguage. A caller can therefore label a Close button in a language
/// other than the one currently stored in the shared state, or before that state has been set.
/// </summary>
public static string CloseButtonString(LanguageType language)
{
    // The switch uses only the parameter, so the result is a pure function of its argument. Any
    // LanguageType value without a case, including a cast integer, yields "Close".
    switch (language)
    {
        case LanguageType.English_USA:
        case LanguageType.English_GB:
            return "Close";
        case LanguageType.German:
            return "Schließen";
        case LanguageType.Spanish:
            return "Cerrar";
        case LanguageType.French:
            return "Fermer";
        case LanguageType.Italian:
            return "Chiudi";
        case LanguageType.Brazilian_Portuguese:
            return "Fechar";
        case LanguageType.Polish:
            return "Zamknij";
        default:
            return "Close";
    }
}

/// <summary>
/// This method reads the shared UILanguage, unlike CloseButtonString. If a caller passes
/// CloseButtonString a language other than the stored one, the two close captions on one screen can
/// come out in different languages.
/// </summary>
public static string ClosePropertiesString()
{
    switch (CYROREXState.Instance.UILanguage)
    {
        case LanguageType.English_USA:
        case LanguageType.English_GB:
            return "Close Properties";
        case LanguageType.German:
            return "Eigenschaften schließen";
        case LanguageType.Spanish:
            return "Cerrar propiedades";
        case LanguageType.French:
            return "Fermer les propriétés";
        case LanguageType.Italian:
            return "Chiudi proprietà";
        case LanguageType.Brazilian_Portuguese:
            return "Fechar propriedades";
        case LanguageType.Polish:
            return "Zamknij właściwości";
        default:
            return "Close Properties";
    }
}

/// <summary>
/// A heading-style caption. Every non-English arm puts the word for "selection" first and
/// "elements" after it, while English puts "Element" first.
/// </summary>
public static string ElementSelectionString()
{
    switch (CYROREXState.Instance.UILanguage)
    {
        case LanguageType.English_USA:
        case LanguageType.English_GB:
            return "Element Selection";
        case LanguageType.German:
            return "Elementauswahl";
        case LanguageType.Spanish:
            return "Selección de elementos";
        case LanguageType.French:
            return "Sélection d'éléments";
        case LanguageType.Italian:
            return "Selezione elementi";
        case LanguageType.Brazilian_Portuguese:
            return "Seleção de elementos";
        case LanguageType.Polish:
            return "Wybór elementów";
        default:
            return "Element Selection";
    }
}

/// <summary>
/// Returns the settings heading in the current UILanguage. It and TaskInformationString read the
/// same state at call time, so fetching both in one pass gives headings in one language.
/// </summary>
public static string TaskSettingsString()
{
    switch (CYROREXState.Instance.UILanguage)
    {
        case LanguageType.English_USA:
        case LanguageType.English_GB:
            return "Task Settings";
        case LanguageType.German:
            return "Aufgabeneinstellungen";
        case LanguageType.Spanish:
            return "Configuración de tarea";
        case LanguageType.French:
            return "Paramètres de tâche";
        case LanguageType.Italian:
            return "Impostazioni attività";
        case LanguageType.Brazilian_Portuguese:
            return "Configurações da tarefa";
        case LanguageType.Polish:
            return "Ustawienia zadania";
        default:
            return "Task Settings";
    }
}

/// <summary>
/// Companion heading to TaskSettingsString. German returns the single compound
/// "Aufgabeninformationen", which is longer than the English text and may need more width where the
/// caption is shown.
/// </summary>
public static string TaskInformationString()
{
    switch (CYROREXState.Instance.UILanguage)
    {
        case LanguageType.English_USA:
        case LanguageType.English_GB:
            return "Task Information";
        case LanguageType.German:
            return "Aufgabeninformationen";
        case LanguageType.Spanish:
            return "Información de la tarea";
        case LanguageType.French:
            return "Informations sur la tâche";
        case LanguageType.Italian:
            return "Informazioni attività";
        case LanguageType.Brazilian_Portuguese:
            return "Informações da tarefa";
        case LanguageType.Polish:
            return "Informacje o zadaniu";
        default:
            return "Task Information";
    }
}

/// <summary>
/// The tooltip keeps the product abbreviation CYROREX unchanged in every language. Only the surrounding
/// sentence is translated.
/// </summary>
public static string ByLineModeTooltipString()
{
    // In every arm the abbreviation follows the first full stop. Only Brazilian_Portuguese puts
    // the article "O" before it, so the abbreviation does not sit at one fixed offset in every
    // sentence.
    switch (CYROREXState.Instance.UILanguage)
    {
        case LanguageType.English_USA:
        case LanguageType.English_GB:
            return "By Line Mode. CYROREX will use your active view and a line.";
        case LanguageType.German:
            return "Linienmodus. CYROREX verwendet Ihre aktive Ansicht und eine Linie.";
        case LanguageType.Spanish:
            return "Modo por línea. CYROREX usará tu vista activa y una línea.";
        case LanguageType.French:
            return "Mode par ligne. CYROREX utilisera votre vue active et une ligne.";
        case LanguageType.Italian:
            return "Modalità per linea. CYROREX utilizzerà la tua vista attiva e una linea.";
        case LanguageType.Brazilian_Portuguese:
            return "Modo por linha. O CYROREX usará sua vista ativa e uma linha.";
        case LanguageType.Polish:
            return "Tryb według linii. CYROREX użyje aktywnego widoku i linii.";
        default:
            return "By Line Mode. CYROREX will use your active view and a line.";
    }
}

/// <summary>
/// A field caption without a value or unit. What counts as near for grouping is not decided here,
/// and the method only returns the label text.
/// </summary>
public static string GroupProximityString()
{
    switch (CYROREXState.Instance.UILanguage)
    {
        case LanguageType.English_USA:
        case LanguageType.English_GB:
            return "Group Proximity";
        case LanguageType.German:
            return "Gruppennähe";
        case LanguageType.Spanish:
            return "Proximidad de grupo";
        case LanguageType.French:
            return "Proximité du groupe";
        case LanguageType.Italian:
            return "Prossimità gruppo";
        case LanguageType.Brazilian_Portuguese:
            return "Proximidade do grupo";
        case LanguageType.Polish:
            return "Bliskość grupy";
        default:
            return "Group Proximity";
    }
}

/// <summary>
/// German returns the single compound word "Bemaßungsgruppierungsstrategie", the longest caption in
/// this method and much longer than the English text. Any fixed-width label showing it has to allow
/// for that length.
/// </summary>
public static string DimensionGroupingStrategyString()
{
    switch (CYROREXState.Instance.UILanguage)
    {
        case LanguageType.English_USA:
        case LanguageType.English_GB:
            return "Dimension Grouping Strategy";
        case LanguageType.German:
            return "Bemaßungsgruppierungsstrategie";
        case LanguageType.Spanish:
            return "Estrategia de agrupación de cotas";
        case LanguageType.French:
            return "Stratégie de regroupement des cotes";
        case LanguageType.Italian:
            return "Strategia di raggruppamento quote";
        case LanguageType.Brazilian_Portuguese:
            return "Estratégia de agrupamento de cotas";
        case LanguageType.Polish:
            return "Strategia grupowania wymiarów";
        default:
            return "Dimension Grouping Strategy";
    }
}

/// <summary>
/// Parallel to DimensionGroupingStrategyString, with the same sentence shape in each language and
/// only the noun for the grouped objects changed. German again forms one long compound word.
/// </summary>
public static string ElementGroupingStrategyString()
{
    switch (CYROREXState.Instance.UILanguage)
    {
        case LanguageType.English_USA:
        case LanguageType.English_GB:
            return "Element Grouping Strategy";
        case LanguageType.German:
            return "Elementgruppierungsstrategie";
        case LanguageType.Spanish:
            return "Estrategia de agrupación de elementos";
        case LanguageType.French:
            return "Stratégie de regroupement des éléments";
        case LanguageType.Italian:
            return "Strategia di raggruppamento elementi";
        case LanguageType.Brazilian_Portuguese:
            return "Estratégia de agrupamento de elementos";
        case LanguageType.Polish:
            return "Strategia grupowania elementów";
        default:
            return "Element Grouping Strategy";
    }
}

/// <summary>
/// The caption reads the shared UILanguage at call time. For example, German gives "Referenztyp",
/// French gives "Type de référence", and an unmatched value gives "Reference Type".
/// </summary>
public static string ReferenceTypeString()
{
    switch (CYROREXState.Instance.UILanguage)
    {
        case LanguageType.English_USA:
        case LanguageType.English_GB:
            return "Reference Type";
        case LanguageType.German:
            return "Referenztyp";
        case LanguageType.Spanish:
            return "Tipo de referencia";
        case LanguageType.French:
            return "Type de référence";
        case LanguageType.Italian:
            return "Tipo di riferimento";
        case LanguageType.Brazilian_Portuguese:
            return "Tipo de referência";
        case LanguageType.Polish:
            return "Typ odniesienia";
        default:
            return "Reference Type";
    }
}

/// <summary>
/// Caption only, with no unit. A field label that needs a unit must append it to the returned text.
/// </summary>
public static string HorizontalOffsetString()
{
    switch (CYROREXState.Instance.UILanguage)
    {
        case LanguageType.English_USA:
        case LanguageType.English_GB:
            return "Horizontal Offset";
        case LanguageType.German:
            return "Horizontaler Versatz";
        case LanguageType.Spanish:
            return "Desplazamiento horizontal";
        case LanguageType.French:
            return "Décalage horizontal";
        case LanguageType.Italian:
            return "Scostamento orizzontale";
        case LanguageType.Brazilian_Portuguese:
            return "Deslocamento horizontal";
        case LanguageType.Polish:
            return "Przesunięcie poziome";
        default:
            return "Horizontal Offset";
    }
}

/// <summary>
/// Pairs with HorizontalOffsetString. In each language both captions use the same noun, such as
/// "Versatz", "Desplazamiento", "Décalage", "Scostamento", "Deslocamento" or "Przesunięcie", and
/// only the direction word changes.
/// </summary>
public static string VerticalOffsetString()
{
    switch (CYROREXState.Instance.UILanguage)
    {
        case LanguageType.English_USA:
        case LanguageType.English_GB:
            return "Vertical Offset";
        case LanguageType.German:
            return "Vertikaler Versatz";
        case LanguageType.Spanish:
            return "Desplazamiento vertical";
        case LanguageType.French:
            return "Décalage vertical";
        case LanguageType.Italian:
            return "Scostamento verticale";
        case LanguageType.Brazilian_Portuguese:
            return "Deslocamento vertical";
        case LanguageType.Polish:
            return "Przesunięcie pionowe";
        default:
            return "Vertical Offset";
    }
}
    }
}
