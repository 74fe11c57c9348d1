/*
 * Supplies the user-facing text for the help entry, the bundle commands and the Active Mode
 * tooltips, each as a parameterless static method that switches on the interface language held by
 * the shared CYROREXState singleton. The methods keep no state of their own and need no call
 * order; the only requirement is that CYROREXState.Instance can be read when a label is requested.
 * Every method lists the same language cases, gives both English variants one shared text, and
 * sends any other language value to an English default, so no path returns null.
 */
using EvraVio.CYROREX.Analytics;

namespace EvraVio.CYROREX.Model.LanguageConverter
{
    public static partial class LanguageConverter
    {
        /// <summary>
        /// Returns the label for the help entry in the current interface language. Every method in
        /// this part of the class follows the same pattern: it reads CYROREXState.Instance.UILanguage
        /// on each call, so a language change takes effect on the next call without any cached text
        /// to reset.
        /// </summary>
        public static string HelpString()
        {
            switch (CYROREXState.Instance.UILanguage)
            {
                // English_USA and English_GB fall through to one label, so British English cannot
                // get its own wording until these two case labels are split apart.
                case Enums.LanguageType.English_USA:
                case Enums.LanguageType.English_GB:
                    return "Help";
                case Enums.LanguageType.German:
                    return "Hilfe";
                case Enums.LanguageType.Spanish:
                    return "Ayuda";
                case Enums.LanguageType.French:
                    return "Aide";
                case Enums.LanguageType.Italian:
                    return "Aiuto";
                case Enums.LanguageType.Brazilian_Portuguese:
                    return "Ajuda";
                case Enums.LanguageType.Polish:
                    return "Pomoc";
                // Any LanguageType value not named above lands here and gets the English text,
                // which matches the English case; a change to the English wording has to be made
                // in both places or the two paths will drift apart.
                default:
                    return "Help";
            }
        }

        /// <summary>
        /// Returns the label for copying a whole bundle. For example, with UILanguage set to German
        /// the switch reaches the German case and returns "Paket duplizieren"; with a value that
        /// has no case of its own it returns "Duplicate Bundle" from the default.
        /// </summary>
        public static string DuplicateBundleString()
        {
            switch (CYROREXState.Instance.UILanguage)
            {
                case Enums.LanguageType.English_USA:
                case Enums.LanguageType.English_GB:
                    return "Duplicate Bundle";
                case Enums.LanguageType.German:
                    return "Paket duplizieren";
                case Enums.LanguageType.Spanish:
                    return "Duplicar paquete";
                case Enums.LanguageType.French:
                    // The French texts in this part of the class render bundle as "groupe" in all
                    // five bundle labels, so a new French bundle string should use the same word
                    // to keep the menu consistent.
                    return "Dupliquer le groupe";
                case Enums.LanguageType.Italian:
                    return "Duplica pacchetto";
                case Enums.LanguageType.Brazilian_Portuguese:
                    return "Duplicar pacote";
                case Enums.LanguageType.Polish:
                    return "Duplikuj pakiet";
                default:
                    return "Duplicate Bundle";
            }
        }

        /// <summary>
        /// Returns the label for adding tasks to an existing bundle. Like every method here it
        /// builds nothing at run time: each branch returns a fixed literal, so a call costs one
        /// switch and never allocates new text.
        /// </summary>
        public static string AddTasksToBundleString()
        {
            switch (CYROREXState.Instance.UILanguage)
            {
                case Enums.LanguageType.English_USA:
                case Enums.LanguageType.English_GB:
                    return "Add Tasks To Bundle";
                case Enums.LanguageType.German:
                    return "Aufgaben zum Paket hinzufügen";
                case Enums.LanguageType.Spanish:
                    return "Agregar tareas al paquete";
                case Enums.LanguageType.French:
                    return "Ajouter des tâches au groupe";
                case Enums.LanguageType.Italian:
                    return "Aggiungi attività al pacchetto";
                case Enums.LanguageType.Brazilian_Portuguese:
                    return "Adicionar tarefas ao pacote";
                case Enums.LanguageType.Polish:
                    return "Dodaj zadania do pakietu";
                default:
                    return "Add Tasks To Bundle";
            }
        }

        /// <summary>
        /// Returns the label for removing a whole bundle. In Spanish and Polish it shares its verb
        /// with RemoveTaskFromBundleString ("Eliminar", "Usuń"), so only the object of the phrase
        /// tells the two commands apart there.
        /// </summary>
        public static string DeleteBundleString()
        {
            switch (CYROREXState.Instance.UILanguage)
            {
                case Enums.LanguageType.English_USA:
                case Enums.LanguageType.English_GB:
                    return "Delete Bundle";
                case Enums.LanguageType.German:
                    return "Paket löschen";
                case Enums.LanguageType.Spanish:
                    return "Eliminar paquete";
                case Enums.LanguageType.French:
                    return "Supprimer le groupe";
                case Enums.LanguageType.Italian:
                    return "Elimina pacchetto";
                case Enums.LanguageType.Brazilian_Portuguese:
                    return "Excluir pacote";
                case Enums.LanguageType.Polish:
                    return "Usuń pakiet";
                default:
                    return "Delete Bundle";
            }
        }

        /// <summary>
        /// Returns the label for duplicating one task within a bundle. The wording in each language
        /// names the task and the bundle so that it reads differently from DuplicateBundleString,
        /// which copies the bundle itself.
        /// </summary>
        public static string DuplicateTaskInsideBundleString()
        {
            switch (CYROREXState.Instance.UILanguage)
            {
                case Enums.LanguageType.English_USA:
                case Enums.LanguageType.English_GB:
                    return "Duplicate Task Inside Bundle";
                case Enums.LanguageType.German:
                    return "Aufgabe im Paket duplizieren";
                case Enums.LanguageType.Spanish:
                    return "Duplicar tarea dentro del paquete";
                case Enums.LanguageType.French:
                    return "Dupliquer la tâche dans le groupe";
                case Enums.LanguageType.Italian:
                    return "Duplica attività nel pacchetto";
                case Enums.LanguageType.Brazilian_Portuguese:
                    return "Duplicar tarefa dentro do pacote";
                case Enums.LanguageType.Polish:
                    return "Duplikuj zadanie w pakiecie";
                default:
                    return "Duplicate Task Inside Bundle";
            }
        }

        /// <summary>
        /// Returns the label for taking one task out of a bundle. Compare DeleteBundleString, whose
        /// text names the bundle rather than a task.
        /// </summary>
        public static string RemoveTaskFromBundleString()
        {
            switch (CYROREXState.Instance.UILanguage)
            {
                case Enums.LanguageType.English_USA:
                case Enums.LanguageType.English_GB:
                    return "Remove Task From Bundle";
                case Enums.LanguageType.German:
                    return "Aufgabe aus Paket entfernen";
                case Enums.LanguageType.Spanish:
                    return "Eliminar tarea del paquete";
                case Enums.LanguageType.French:
                    return "Supprimer la tâche du groupe";
                case Enums.LanguageType.Italian:
                    return "Rimuovi attività dal pacchetto";
                case Enums.LanguageType.Brazilian_Portuguese:
                    return "Remover tarefa do pacote";
                case Enums.LanguageType.Polish:
                    return "Usuń zadanie z pakietu";
                default:
                    return "Remove Task From Bundle";
            }
        }

        /// <summary>
        /// Returns the tooltip shown for Active Mode when it is on. The product name stays
        /// untranslated in every language, and only the words around it change, so the text keeps
        /// the same sentence order in each language.
        /// </summary>
        public static string ActiveModeOnTooltipString()
        {
            switch (CYROREXState.Instance.UILanguage)
            {
                case Enums.LanguageType.English_USA:
                case Enums.LanguageType.English_GB:
                    return "Active Mode: CYROREX automatically uses the active view or sheet for annotation tasks (tagging or dimensioning)";
                case Enums.LanguageType.German:
                    return "Aktiver Modus: CYROREX verwendet automatisch die aktive Ansicht oder den Plan für Beschriftungsaufgaben (Tagging oder Bemaßung)";
                case Enums.LanguageType.Spanish:
                    return "Modo activo: CYROREX usa automáticamente la vista o plano activo para tareas de anotación (etiquetado o acotación)";
                case Enums.LanguageType.French:
                    return "Mode actif: CYROREX utilise automatiquement la vue ou la feuille active pour les tâches d'annotation (étiquetage ou cotation)";
                case Enums.LanguageType.Italian:
                    return "Modalità attiva: CYROREX utilizza automaticamente la vista o la tavola attiva per le attività di annotazione (etichettatura o quotatura)";
                case Enums.LanguageType.Brazilian_Portuguese:
                    return "Modo ativo: O CYROREX usa automaticamente a vista ou folha ativa para tarefas de anotação (etiquetagem ou cotação)";
                case Enums.LanguageType.Polish:
                    return "Tryb aktywny: CYROREX automatycznie używa aktywnego widoku lub arkusza dla zadań adnotacji (tagowanie lub wymiarowanie)";
                default:
                    return "Active Mode: CYROREX automatically uses the active view or sheet for annotation tasks (tagging or dimensioning)";
            }
        }

        /// <summary>
        /// Returns the tooltip for Active Mode when it is off, the counterpart of
        /// ActiveModeOnTooltipString. These texts contain an em dash and the others contain
        /// accented letters, so the file must keep an encoding such as UTF-8 or those characters
        /// will be garbled when the strings are shown.
        /// </summary>
        public static string ActiveModeOffTooltipString()
        {
            switch (CYROREXState.Instance.UILanguage)
            {
                case Enums.LanguageType.English_USA:
                case Enums.LanguageType.English_GB:
                    return "Active Mode: Off — CYROREX will not automatically use the active view or sheet.";
                case Enums.LanguageType.German:
                    return "Aktiver Modus: Aus — CYROREX verwendet nicht automatisch die aktive Ansicht oder den Plan.";
                case Enums.LanguageType.Spanish:
                    return "Modo activo: Desactivado — CYROREX no usará automáticamente la vista o plano activo.";
                case Enums.LanguageType.French:
                    return "Mode actif: Désactivé — CYROREX n'utilisera pas automatiquement la vue ou la feuille active.";
                case Enums.LanguageType.Italian:
                    return "Modalità attiva: Disattivata — CYROREX non utilizzerà automaticamente la vista o la tavola attiva.";
                case Enums.LanguageType.Brazilian_Portuguese:
                    return "Modo ativo: Desligado — O CYROREX não usará automaticamente a vista ou folha ativa.";
                case Enums.LanguageType.Polish:
                    return "Tryb aktywny: Wyłączony — CYROREX nie będzie automatycznie używać aktywnego widoku lub arkusza.";
                default:
                    return "Active Mode: Off — CYROREX will not automatically use the active view or sheet.";
            }
        }
    }
}
