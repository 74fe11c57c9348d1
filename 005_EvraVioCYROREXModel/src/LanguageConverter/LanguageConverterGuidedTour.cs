/*
 * Returns the text for guided-tour screens in a chosen UI language. Each static method switches on
 * a LanguageType and returns one fixed string literal per supported language. The two English
 * variants share one branch, and any value that matches no case falls back to the English text.
 * Most methods take the language as an argument, so the caller picks which language applies. Three
 * parameterless methods read the current UI language from the shared CYROREXState singleton at the
 * moment they are called. The class keeps no state of its own and its methods never call one
 * another, so they can be called in any order and any number of times.
 */
using System.Linq;
using System.Threading.Tasks;
using EvraVio.CYROREX.Model.Enums;
using EvraVio.CYROREX.Model.Models;

namespace EvraVio.CYROREX.Model.LanguageConverter
{
    /// <summary>
    /// Translations for Guided Tour text.
    /// </summary>
    public static class LanguageConverterGuidedTour
    {
        #region Welcome Screen

        /// <summary>
        /// Returns the label for starting a tour. For example, LanguageType.Polish returns the
        /// Polish label and LanguageType.English_GB returns the English one. Every branch returns a
        /// non-null literal, so the method has no empty or failing result. Any LanguageType outside
        /// the named cases reaches default and gets the English text.
        /// </summary>
        public static string StartGuidedTour(LanguageType language)
        {
            // The switch compares enum values directly. An integer cast to LanguageType that
            // matches no named member still lands in default and does not throw, so a stored
            // language value that falls outside the enum degrades to English.
            switch (language)
            {
                // English_USA and English_GB fall through to one return, so both English variants
                // always show the same text. British English can only get its own wording if this
                // pair is split into two separate cases.
                case LanguageType.English_USA:
                case LanguageType.English_GB:
                    return "Start Guided Tour";
                case LanguageType.German:
                    return "Geführte Tour starten";
                case LanguageType.Spanish:
                    return "Iniciar Tour Guiado";
                case LanguageType.French:
                    return "Démarrer la visite guidée";
                case LanguageType.Italian:
                    return "Inizia il tour guidato";
                // Brazilian_Portuguese returns the same literal as the Spanish branch above. They
                // are separate cases, so editing one leaves the other unchanged.
                case LanguageType.Brazilian_Portuguese:
                    return "Iniciar Tour Guiado";
                case LanguageType.Polish:
                    return "Rozpocznij przewodnik";
                // The default duplicates the English literal. If the English wording changes, this
                // literal has to change with it, or languages without a case will keep showing the
                // old text.
                default:
                    return "Start Guided Tour";
            }
        }

        /// <summary>
        /// Returns the noun-only tour label. In every language the text here is the StartGuidedTour
        /// text with the start verb removed. For example, English "Start Guided Tour" becomes
        /// "Guided Tour", and German "Geführte Tour starten" becomes "Geführte Tour". A wording
        /// change in one method therefore leaves the pair inconsistent unless the other method
        /// changes too.
        /// </summary>
        public static string GuidedTour(LanguageType language)
        {
            switch (language)
            {
                case LanguageType.English_USA:
                case LanguageType.English_GB:
                    return "Guided Tour";
                case LanguageType.German:
                    return "Geführte Tour";
                case LanguageType.Spanish:
                    return "Tour Guiado";
                case LanguageType.French:
                    return "Visite guidée";
                case LanguageType.Italian:
                    return "Tour guidato";
                // This Portuguese literal again matches the Spanish one, so the two languages stay
                // identical only as long as both branches are edited together.
                case LanguageType.Brazilian_Portuguese:
                    return "Tour Guiado";
                case LanguageType.Polish:
                    return "Przewodnik";
                // Unlisted languages receive the English noun label, the same value the English
                // cases return.
                default:
                    return "Guided Tour";
            }
        }

        #endregion

        #region Tour Complete

        /// <summary>
        /// Unlike most members, this method takes no language argument. It reads
        /// CYROREXState.Instance.UILanguage on every call, so the text follows the current UI language
        /// at the moment it is shown.
        /// </summary>
        public static string Tourcompleted()
        {
            // The language comes from CYROREXState.Instance rather than from an argument, so that
            // singleton must exist before this is called. If Instance were null, the property
            // access would throw instead of reaching the default branch.
            switch (CYROREXState.Instance.UILanguage)
            {
                case LanguageType.English_USA:
                case LanguageType.English_GB:
                    // The English sentence and the default at the bottom are the same literal.
                    // They must stay identical for languages without a case to match English.
                    return "Tour completed! You're ready to use CYROREX.";
                case LanguageType.German:
                    return "Tour abgeschlossen! Du bist bereit, CYROREX zu verwenden.";
                case LanguageType.Spanish:
                    return "¡Tour completado! Ya estás listo para usar CYROREX.";
                case LanguageType.French:
                    return "Visite terminée ! Vous êtes prêt à utiliser CYROREX.";
                case LanguageType.Italian:
                    return "Tour completato! Sei pronto per usare CYROREX.";
                case LanguageType.Brazilian_Portuguese:
                    return "Tour concluído! Você está pronto para usar o CYROREX.";
                case LanguageType.Polish:
                    return "Przewodnik ukończony! Możesz już korzystać z CYROREX.";
                default:
                    return "Tour completed! You're ready to use CYROREX.";
            }
        }

        #endregion

        #region Tour Skipped

        /// <summary>
        /// Like Tourcompleted, this reads CYROREXState.Instance.UILanguage rather than a parameter. The
        /// text tells the user the tour can be restarted from the navigation menu, so that menu
        /// entry has to stay reachable.
        /// </summary>
        public static string TourSkipped()
        {
            // The same precondition holds as in Tourcompleted, because the state singleton is
            // dereferenced on every call. A string that was already returned stays in its old
            // language, so after UILanguage changes the caller has to ask again to get the new
            // text.
            switch (CYROREXState.Instance.UILanguage)
            {
                case LanguageType.English_USA:
                case LanguageType.English_GB:
                    // The English text promises a restart from the navigation menu. The Learn
                    // CYROREX group further down supplies labels for that menu's tour entries, so
                    // the wording here and those labels describe the same place.
                    return "Tour skipped. You can restart it anytime from the navigation menu.";
                case LanguageType.German:
                    return "Tour übersprungen. Du kannst sie jederzeit über das Navigationsmenü erneut starten.";
                case LanguageType.Spanish:
                    return "Tour omitido. Puedes reiniciarlo en cualquier momento desde el menú de navegación.";
                case LanguageType.French:
                    return "Visite ignorée. Vous pouvez la relancer à tout moment depuis le menu de navigation.";
                case LanguageType.Italian:
                    return "Tour saltato. Puoi riavviarlo in qualsiasi momento dal menu di navigazione.";
                case LanguageType.Brazilian_Portuguese:
                    return "Tour ignorado. Você pode reiniciá-lo a qualquer momento pelo menu de navegação.";
                case LanguageType.Polish:
                    return "Przewodnik pominięty. Możesz go ponownie uruchomić w dowolnym momencie z menu nawigacji.";
                default:
                    // The default repeats the English literal, so any language that has no case
                    // here still sees the restart hint.
                    return "Tour skipped. You can restart it anytime from the navigation menu.";
            }
        }

        #endregion

        #region Tour Welcome Screen

        /// <summary>
        /// Returns the heading of the welcome screen. Every branch embeds the product name
        /// literally, so renaming the product means editing all seven returns plus the default.
        /// </summary>
        public static string TourWelcomeTitle(LanguageType language)
        {
            // With English_USA the result is "Welcome to CYROREX!". With an unlisted value the
            // default returns that same string.
            switch (language)
            {
                case LanguageType.English_USA:
                case LanguageType.English_GB:
                    return "Welcome to CYROREX!";
                case LanguageType.German:
                    return "Willkommen bei CYROREX!";
                case LanguageType.Spanish:
                    return "¡Bienvenido a CYROREX!";
                case LanguageType.French:
                    // The French literal puts no space before the exclamation mark, while
                    // Tourcompleted's French text does. The two are separate literals, so
                    // typographic choices do not carry over between methods.
                    return "Bienvenue sur CYROREX!";
                case LanguageType.Italian:
                    return "Benvenuto in CYROREX!";
                case LanguageType.Brazilian_Portuguese:
                    return "Bem-vindo ao CYROREX!";
                case LanguageType.Polish:
                    return "Witamy w CYROREX!";
                default:
                    return "Welcome to CYROREX!";
            }
        }

        /// <summary>
        /// Pairs with TourWelcomeTitle by name. Both take the language from the caller, so passing
        /// the same value to each keeps the heading and its paragraph in one language.
        /// </summary>
        public static string TourWelcomeDescription(LanguageType language)
        {
            switch (language)
            {
                case LanguageType.English_USA:
                case LanguageType.English_GB:
                    // The product and the host application are both named inside the sentence. A
                    // change to either name has to be repeated in every branch and in the default.
                    return "CYROREX helps you automate Revit documentation tasks. Let's take a quick tour to get you started with the main features.";
                case LanguageType.German:
                    return "CYROREX hilft Ihnen, Revit-Dokumentationsaufgaben zu automatisieren. Lassen Sie uns eine kurze Tour machen, um Sie mit den Hauptfunktionen vertraut zu machen.";
                case LanguageType.Spanish:
                    return "CYROREX le ayuda a automatizar tareas de documentación en Revit. Hagamos un recorrido rápido para comenzar con las funciones principales.";
                case LanguageType.French:
                    return "CYROREX vous aide à automatiser les tâches de documentation Revit. Faisons une visite rapide pour vous familiariser avec les fonctionnalités principales.";
                case LanguageType.Italian:
                    return "CYROREX ti aiuta ad automatizzare le attività di documentazione Revit. Facciamo un breve tour per iniziare con le funzionalità principali.";
                case LanguageType.Brazilian_Portuguese:
                    return "O CYROREX ajuda você a automatizar tarefas de documentação do Revit. Vamos fazer um tour rápido para começar com os recursos principais.";
                case LanguageType.Polish:
                    return "CYROREX pomaga automatyzować zadania dokumentacji Revit. Zróbmy krótką wycieczkę, aby zapoznać Cię z głównymi funkcjami.";
                default:
                    return "CYROREX helps you automate Revit documentation tasks. Let's take a quick tour to get you started with the main features.";
            }
        }

        #endregion

        #region How CYROREX Works Screen

        /// <summary>
        /// Returns the heading of the concepts screen. The word used for bundles differs by
        /// language: Pakete in German, Paquetes in Spanish, Lots in French, Pacchetti in Italian,
        /// Pacotes in Portuguese and Pakiety in Polish. The same words recur in every later
        /// bundle-related method, so changing a term means editing every method of that language.
        /// </summary>
        public static string TourUnderstandingTasksBundlesTitle(LanguageType language)
        {
            switch (language)
            {
                case LanguageType.English_USA:
                case LanguageType.English_GB:
                    return "Understanding Tasks and Bundles";
                case LanguageType.German:
                    return "Aufgaben und Pakete verstehen";
                case LanguageType.Spanish:
                    return "Entendiendo Tareas y Paquetes";
                case LanguageType.French:
                    return "Comprendre les Tâches et les Lots";
                case LanguageType.Italian:
                    return "Comprendere Attività e Pacchetti";
                case LanguageType.Brazilian_Portuguese:
                    return "Entendendo Tarefas e Pacotes";
                case LanguageType.Polish:
                    return "Zrozumienie Zadań i Pakietów";
                default:
                    return "Understanding Tasks and Bundles";
            }
        }

        /// <summary>
        /// Each literal contains two embedded line feeds. They split an intro line from one line
        /// per concept, giving three lines in total. A text element that renders line feeds shows
        /// those three lines, and one that collapses whitespace runs them together.
        /// </summary>
        public static string TourUnderstandingTasksBundlesDescription(LanguageType language)
        {
            switch (language)
            {
                case LanguageType.English_USA:
                case LanguageType.English_GB:
                    // The English text lists four example workflow steps after the bundle
                    // definition. Each translation repeats that list in its own words, so adding
                    // or removing a step means touching all seven branches and the default.
                    return "CYROREX is built around two concepts:\nTasks, which perform single automation actions.\nBundles, which chain tasks to create workflows such as creating views, adding dimensions and tags, generating sheets, and placing views on them.";
                case LanguageType.German:
                    return "CYROREX basiert auf zwei Konzepten:\nAufgaben, die einzelne Automatisierungsaktionen ausführen.\nPakete, die Aufgaben verketten, um Workflows zu erstellen, wie z.B. Ansichten erstellen, Bemaßungen und Beschriftungen hinzufügen, Pläne generieren und Ansichten darauf platzieren.";
                case LanguageType.Spanish:
                    return "CYROREX se basa en dos conceptos:\nTareas, que realizan acciones de automatización individuales.\nPaquetes, que encadenan tareas para crear flujos de trabajo como crear vistas, agregar cotas y etiquetas, generar planos y colocar vistas en ellos con un solo click.";
                case LanguageType.French:
                    return "CYROREX repose sur deux concepts:\nLes Tâches, qui effectuent des actions d'automatisation individuelles.\nLes Lots, qui enchaînent les tâches pour créer des flux de travail comme créer des vues, ajouter des cotes et étiquettes, générer des feuilles et y placer des vues.";
                case LanguageType.Italian:
                    return "CYROREX si basa su due concetti:\nAttività, che eseguono singole azioni di automazione.\nPacchetti, che concatenano attività per creare flussi di lavoro come creare viste, aggiungere quote e etichette, generare tavole e posizionare viste su di esse.";
                case LanguageType.Brazilian_Portuguese:
                    return "O CYROREX é construído em torno de dois conceitos:\nTarefas, que executam ações de automação individuais.\nPacotes, que encadeiam tarefas para criar fluxos de trabalho como criar vistas, adicionar cotas e etiquetas, gerar folhas e colocar vistas nelas.";
                case LanguageType.Polish:
                    return "CYROREX opiera się na dwóch koncepcjach:\nZadania, które wykonują pojedyncze akcje automatyzacji.\nPakiety, które łączą zadania w łańcuchy, tworząc przepływy pracy, takie jak tworzenie widoków, dodawanie wymiarów i oznaczeń, generowanie arkuszy i umieszczanie na nich widoków.";
                default:
                    // The default matches the English literal character for character, including
                    // both line feeds.
                    return "CYROREX is built around two concepts:\nTasks, which perform single automation actions.\nBundles, which chain tasks to create workflows such as creating views, adding dimensions and tags, generating sheets, and placing views on them.";
            }
        }

        #endregion

        #region Tasks/Bundles Panel

        /// <summary>
        /// Returns the panel heading. Its terms for tasks and bundles match
        /// TourUnderstandingTasksBundlesTitle in each language, for example Aufgaben/Pakete in
        /// German.
        /// </summary>
        public static string TourTasksBundlesPanelTitle(LanguageType language)
        {
            switch (language)
            {
                case LanguageType.English_USA:
                case LanguageType.English_GB:
                    return "Tasks/Bundles Panel";
                case LanguageType.German:
                    // The German title joins the two nouns with a slash and a hyphen, while the
                    // other languages write panel as a separate word. Each form is its own literal
                    // and can be adjusted independently.
                    return "Aufgaben/Pakete-Panel";
                case LanguageType.Spanish:
                    return "Panel de Tareas/Paquetes";
                case LanguageType.French:
                    return "Panneau Tâches/Lots";
                case LanguageType.Italian:
                    return "Pannello Attività/Pacchetti";
                case LanguageType.Brazilian_Portuguese:
                    return "Painel de Tarefas/Pacotes";
                case LanguageType.Polish:
                    return "Panel Zadań/Pakietów";
                default:
                    return "Tasks/Bundles Panel";
            }
        }

        /// <summary>
        /// Returns a single short sentence per language. Like the other description methods, it has
        /// no placeholders, so it needs no formatting before display.
        /// </summary>
        public static string TourTasksBundlesPanelDescription(LanguageType language)
        {
            switch (language)
            {
                case LanguageType.English_USA:
                case LanguageType.English_GB:
                    return "This is where all your tasks and bundles live.";
                case LanguageType.German:
                    return "Hier befinden sich alle Ihre Aufgaben und Pakete.";
                case LanguageType.Spanish:
                    return "Aquí es donde se encuentran todas tus tareas y paquetes.";
                case LanguageType.French:
                    return "C'est ici que se trouvent toutes vos tâches et lots.";
                case LanguageType.Italian:
                    return "Qui si trovano tutte le tue attività e pacchetti.";
                case LanguageType.Brazilian_Portuguese:
                    return "É aqui que todas as suas tarefas e pacotes ficam.";
                case LanguageType.Polish:
                    return "Tutaj znajdują się wszystkie Twoje zadania i pakiety.";
                default:
                    return "This is where all your tasks and bundles live.";
            }
        }

        #endregion

        #region Opening a Task

        /// <summary>
        /// Returns the heading of the step that opens a task. It pairs with
        /// TourOpeningTaskDescription, which announces an automatic selection.
        /// </summary>
        public static string TourOpeningTaskTitle(LanguageType language)
        {
            switch (language)
            {
                case LanguageType.English_USA:
                case LanguageType.English_GB:
                    return "Opening a Task";
                case LanguageType.German:
                    return "Eine Aufgabe öffnen";
                case LanguageType.Spanish:
                    return "Abrir una Tarea";
                case LanguageType.French:
                    return "Ouvrir une Tâche";
                case LanguageType.Italian:
                    return "Aprire un'Attività";
                case LanguageType.Brazilian_Portuguese:
                    return "Abrindo uma Tarefa";
                case LanguageType.Polish:
                    return "Otwieranie Zadania";
                default:
                    return "Opening a Task";
            }
        }

        /// <summary>
        /// The sentence tells the user that the first task will be selected for them. The text
        /// therefore assumes the task list has at least one entry when this step is shown.
        /// </summary>
        public static string TourOpeningTaskDescription(LanguageType language)
        {
            switch (language)
            {
                case LanguageType.English_USA:
                case LanguageType.English_GB:
                    // Where English mentions the properties panel, the German translation uses
                    // Eigenschaftenpanel, the same word TourPropertiesPanelTitle returns. This
                    // keeps the step and the next heading consistent.
                    return "Click on any task to open its properties panel. Let me select the first task for you to demonstrate.";
                case LanguageType.German:
                    return "Klicken Sie auf eine beliebige Aufgabe, um das Eigenschaftenpanel zu öffnen. Lassen Sie mich die erste Aufgabe für Sie auswählen, um es zu demonstrieren.";
                case LanguageType.Spanish:
                    return "Haz clic en cualquier tarea para abrir su panel de propiedades. Déjame seleccionar la primera tarea para demostrárselo.";
                case LanguageType.French:
                    return "Cliquez sur n'importe quelle tâche pour ouvrir son panneau de propriétés. Laissez-moi sélectionner la première tâche pour vous faire une démonstration.";
                case LanguageType.Italian:
                    return "Fai clic su qualsiasi attività per aprire il pannello delle proprietà. Lascia che selezioni la prima attività per dimostrartelo.";
                case LanguageType.Brazilian_Portuguese:
                    return "Clique em qualquer tarefa para abrir seu painel de propriedades. Deixe-me selecionar a primeira tarefa para demonstrar.";
                case LanguageType.Polish:
                    return "Kliknij dowolne zadanie, aby otworzyć panel właściwości. Pozwól, że wybiorę pierwsze zadanie, aby to zademonstrować.";
                default:
                    return "Click on any task to open its properties panel. Let me select the first task for you to demonstrate.";
            }
        }

        #endregion

        #region Properties Panel

        /// <summary>
        /// Returns the heading of the properties step. Its wording in each language is reused
        /// inside TourPropertiesPanelDescription, for example "Panneau de Propriétés" in the
        /// heading and "Le panneau Propriétés" in the French sentence.
        /// </summary>
        public static string TourPropertiesPanelTitle(LanguageType language)
        {
            switch (language)
            {
                case LanguageType.English_USA:
                case LanguageType.English_GB:
                    return "Properties Panel";
                case LanguageType.German:
                    return "Eigenschaftenpanel";
                case LanguageType.Spanish:
                    return "Panel de Propiedades";
                case LanguageType.French:
                    return "Panneau de Propriétés";
                case LanguageType.Italian:
                    return "Pannello Proprietà";
                case LanguageType.Brazilian_Portuguese:
                    return "Painel de Propriedades";
                case LanguageType.Polish:
                    return "Panel Właściwości";
                default:
                    return "Properties Panel";
            }
        }

        /// <summary>
        /// Returns a one-sentence summary of the panel. The three examples at the end (naming,
        /// dimension styles, offsets) appear in every branch, so the translations cover the same
        /// list.
        /// </summary>
        public static string TourPropertiesPanelDescription(LanguageType language)
        {
            switch (language)
            {
                case LanguageType.English_USA:
                case LanguageType.English_GB:
                    return "The Properties panel lets you select the elements the task acts on and configure settings to match your desired output, such as view naming, dimension styles, and offsets.";
                case LanguageType.German:
                    return "Das Eigenschaftenpanel ermöglicht es Ihnen, die Elemente auszuwählen, auf die die Aufgabe wirkt, und Einstellungen zu konfigurieren, die Ihrer gewünschten Ausgabe entsprechen, wie z.B. Ansichtsbenennung, Bemaßungsstile und Versätze.";
                case LanguageType.Spanish:
                    return "El panel de Propiedades le permite seleccionar los elementos sobre los que actúa la tarea y configurar ajustes para que coincidan con tu salida deseada, como nombres de vistas, estilos de cotas y desplazamientos.";
                case LanguageType.French:
                    return "Le panneau Propriétés vous permet de sélectionner les éléments sur lesquels la tâche agit et de configurer les paramètres pour correspondre à votre sortie souhaitée, comme le nommage des vues, les styles de cotes et les décalages.";
                case LanguageType.Italian:
                    return "Il pannello Proprietà ti consente di selezionare gli elementi su cui agisce l'attività e configurare le impostazioni per corrispondere all'output desiderato, come denominazione delle viste, stili di quota e offset.";
                case LanguageType.Brazilian_Portuguese:
                    return "O painel de Propriedades permite selecionar os elementos nos quais a tarefa atua e configurar ajustes para corresponder à sua saída desejada, como nomenclatura de vistas, estilos de cotas e deslocamentos.";
                case LanguageType.Polish:
                    return "Panel Właściwości pozwala wybrać elementy, na które działa zadanie, i skonfigurować ustawienia odpowiadające pożądanemu wynikowi, takie jak nazewnictwo widoków, style wymiarów i przesunięcia.";
                default:
                    // The default repeats the English sentence unchanged. A language without a
                    // case therefore sees the full English summary rather than an empty string.
                    return "The Properties panel lets you select the elements the task acts on and configure settings to match your desired output, such as view naming, dimension styles, and offsets.";
            }
        }

        #endregion

        #region Selection Tab

        /// <summary>
        /// Returns the tab heading. The term for the tab matches the one
        /// TourElementSelectionOptionDescription uses when it points the user to this tab, for
        /// example "Karta Wyboru" in Polish.
        /// </summary>
        public static string TourSelectionTabTitle(LanguageType language)
        {
            switch (language)
            {
                case LanguageType.English_USA:
                case LanguageType.English_GB:
                    return "Selection Tab";
                case LanguageType.German:
                    return "Auswahl-Tab";
                case LanguageType.Spanish:
                    return "Pestaña de Selección";
                case LanguageType.French:
                    return "Onglet Sélection";
                case LanguageType.Italian:
                    return "Scheda Selezione";
                case LanguageType.Brazilian_Portuguese:
                    return "Aba de Seleção";
                case LanguageType.Polish:
                    return "Karta Wyboru";
                default:
                    return "Selection Tab";
            }
        }

        /// <summary>
        /// The description names three kinds of elements (levels, rooms, views) and then mentions
        /// filters. A change to the supported element kinds is only reflected here if all eight
        /// literals are edited.
        /// </summary>
        public static string TourSelectionTabDescription(LanguageType language)
        {
            switch (language)
            {
                case LanguageType.English_USA:
                case LanguageType.English_GB:
                    return "The Selection tab lets you choose which elements the task will process. Select levels, rooms, views, or other elements depending on the task type. You can also use filters to refine your selection.";
                case LanguageType.German:
                    return "Der Auswahl-Tab ermöglicht es Ihnen, auszuwählen, welche Elemente die Aufgabe verarbeiten soll. Wählen Sie Ebenen, Räume, Ansichten oder andere Elemente je nach Aufgabentyp. Sie können auch Filter verwenden, um Ihre Auswahl zu verfeinern.";
                case LanguageType.Spanish:
                    return "La pestaña de Selección le permite elegir qué elementos procesará la tarea. Selecciona niveles, habitaciones, vistas u otros elementos dependiendo del tipo de tarea. También puedes usar filtros para refinar tu selección.";
                case LanguageType.French:
                    return "L'onglet Sélection vous permet de choisir les éléments que la tâche traitera. Sélectionnez des niveaux, des pièces, des vues ou d'autres éléments selon le type de tâche. Vous pouvez également utiliser des filtres pour affiner votre sélection.";
                case LanguageType.Italian:
                    // The Italian text renders rooms as "locali", and the Portuguese text renders
                    // them as "ambientes". These domain words are chosen per language and do not
                    // come from a shared glossary.
                    return "La scheda Selezione ti consente di scegliere quali elementi elaborerà l'attività. Seleziona livelli, locali, viste o altri elementi a seconda del tipo di attività. Puoi anche utilizzare filtri per affinare la tua selezione.";
                case LanguageType.Brazilian_Portuguese:
                    return "A aba de Seleção permite escolher quais elementos a tarefa processará. Selecione níveis, ambientes, vistas ou outros elementos dependendo do tipo de tarefa. Você também pode usar filtros para refinar sua seleção.";
                case LanguageType.Polish:
                    return "Karta Wyboru pozwala wybrać, które elementy zadanie będzie przetwarzać. Wybierz poziomy, pomieszczenia, widoki lub inne elementy w zależności od typu zadania. Możesz również użyć filtrów, aby zawęzić wybór.";
                default:
                    return "The Selection tab lets you choose which elements the task will process. Select levels, rooms, views, or other elements depending on the task type. You can also use filters to refine your selection.";
            }
        }

        #endregion

        #region Settings Tab

        /// <summary>
        /// Returns the heading of the settings step. The German title joins the noun and "Tab" with
        /// a hyphen, as the other German tab titles in this class do.
        /// </summary>
        public static string TourSettingsTabTitle(LanguageType language)
        {
            switch (language)
            {
                case LanguageType.English_USA:
                case LanguageType.English_GB:
                    return "Settings Tab";
                case LanguageType.German:
                    return "Einstellungen-Tab";
                case LanguageType.Spanish:
                    return "Pestaña de Configuración";
                case LanguageType.French:
                    return "Onglet Paramètres";
                case LanguageType.Italian:
                    return "Scheda Impostazioni";
                case LanguageType.Brazilian_Portuguese:
                    return "Aba de Configurações";
                case LanguageType.Polish:
                    return "Karta Ustawień";
                default:
                    return "Settings Tab";
            }
        }

        /// <summary>
        /// Lists the kinds of task options by example and closes with a prompt to customize them.
        /// Every branch keeps that two-sentence structure.
        /// </summary>
        public static string TourSettingsTabDescription(LanguageType language)
        {
            switch (language)
            {
                case LanguageType.English_USA:
                case LanguageType.English_GB:
                    return "The Settings tab contains task-specific options like naming schemes, view templates, dimension types, and more. Customize these to match your workflow.";
                case LanguageType.German:
                    return "Der Einstellungen-Tab enthält aufgabenspezifische Optionen wie Benennungsschemata, Ansichtsvorlagen, Bemaßungstypen und mehr. Passen Sie diese an Ihren Workflow an.";
                case LanguageType.Spanish:
                    return "La pestaña de Configuración contiene opciones específicas de la tarea como esquemas de nomenclatura, plantillas de vista, tipos de cotas y más. Personalízalas para que coincidan con tu flujo de trabajo.";
                case LanguageType.French:
                    return "L'onglet Paramètres contient des options spécifiques à la tâche comme les schémas de nommage, les gabarits de vue, les types de cotes et plus encore. Personnalisez-les pour correspondre à votre flux de travail.";
                case LanguageType.Italian:
                    return "La scheda Impostazioni contiene opzioni specifiche dell'attività come schemi di denominazione, modelli di vista, tipi di quota e altro. Personalizzali per adattarli al tuo flusso di lavoro.";
                case LanguageType.Brazilian_Portuguese:
                    return "A aba de Configurações contém opções específicas da tarefa como esquemas de nomenclatura, modelos de vista, tipos de cotas e mais. Personalize-os para corresponder ao seu fluxo de trabalho.";
                case LanguageType.Polish:
                    return "Karta Ustawień zawiera opcje specyficzne dla zadania, takie jak schematy nazewnictwa, szablony widoków, typy wymiarów i inne. Dostosuj je do swojego przepływu pracy.";
                default:
                    return "The Settings tab contains task-specific options like naming schemes, view templates, dimension types, and more. Customize these to match your workflow.";
            }
        }

        #endregion

        #region Information Tab

        /// <summary>
        /// Returns the heading of the information step. Its tab word follows the same pattern as
        /// the Selection and Settings titles in each language, for example Scheda in Italian and
        /// Aba in Portuguese.
        /// </summary>
        public static string TourInformationTabTitle(LanguageType language)
        {
            switch (language)
            {
                case LanguageType.English_USA:
                case LanguageType.English_GB:
                    return "Information Tab";
                case LanguageType.German:
                    return "Informationen-Tab";
                case LanguageType.Spanish:
                    return "Pestaña de Información";
                case LanguageType.French:
                    return "Onglet Informations";
                case LanguageType.Italian:
                    return "Scheda Informazioni";
                case LanguageType.Brazilian_Portuguese:
                    return "Aba de Informações";
                case LanguageType.Polish:
                    return "Karta Informacji";
                default:
                    return "Information Tab";
            }
        }

        /// <summary>
        /// The sentence names four actions: rename, edit the description, change the icon, and
        /// organize into tabs. The translations keep all four in the same order.
        /// </summary>
        public static string TourInformationTabDescription(LanguageType language)
        {
            switch (language)
            {
                case LanguageType.English_USA:
                case LanguageType.English_GB:
                    return "The Information tab allows you to rename the task, update its description, customize the task icon, and organize tasks into custom tabs.";
                case LanguageType.German:
                    return "Der Informationen-Tab ermöglicht es Ihnen, die Aufgabe umzubenennen, ihre Beschreibung zu aktualisieren, das Aufgabensymbol anzupassen und Aufgaben in benutzerdefinierten Tabs zu organisieren.";
                case LanguageType.Spanish:
                    return "La pestaña de Información le permite renombrar la tarea, actualizar su descripción, personalizar el icono de la tarea y organizar tareas en pestañas personalizadas.";
                case LanguageType.French:
                    return "L'onglet Informations vous permet de renommer la tâche, de mettre à jour sa description, de personnaliser l'icône de la tâche et d'organiser les tâches dans des onglets personnalisés.";
                case LanguageType.Italian:
                    return "La scheda Informazioni ti consente di rinominare l'attività, aggiornare la sua descrizione, personalizzare l'icona dell'attività e organizzare le attività in schede personalizzate.";
                case LanguageType.Brazilian_Portuguese:
                    return "A aba de Informações permite renomear a tarefa, atualizar sua descrição, personalizar o ícone da tarefa e organizar tarefas em abas personalizadas.";
                case LanguageType.Polish:
                    return "Karta Informacji pozwala zmienić nazwę zadania, zaktualizować jego opis, dostosować ikonę zadania i organizować zadania w niestandardowych kartach.";
                default:
                    return "The Information tab allows you to rename the task, update its description, customize the task icon, and organize tasks into custom tabs.";
            }
        }

        #endregion

        #region Running Tasks

        /// <summary>
        /// Returns the heading of the run step. Its wording differs from TourRunTaskBundleTitle,
        /// which belongs to the shorter tour, so the two headings can be edited separately.
        /// </summary>
        public static string TourRunningTasksTitle(LanguageType language)
        {
            switch (language)
            {
                case LanguageType.English_USA:
                case LanguageType.English_GB:
                    return "Running Tasks";
                case LanguageType.German:
                    return "Aufgaben ausführen";
                case LanguageType.Spanish:
                    return "Ejecutar Tareas";
                case LanguageType.French:
                    return "Exécuter les Tâches";
                case LanguageType.Italian:
                    return "Eseguire Attività";
                case LanguageType.Brazilian_Portuguese:
                    return "Executando Tarefas";
                case LanguageType.Polish:
                    return "Uruchamianie Zadań";
                default:
                    return "Running Tasks";
            }
        }

        /// <summary>
        /// Describes a control that appears on hover, then warns that elements must be selected
        /// first. The warning is the last sentence in every language.
        /// </summary>
        public static string TourRunningTasksDescription(LanguageType language)
        {
            switch (language)
            {
                case LanguageType.English_USA:
                case LanguageType.English_GB:
                    // The English and default literals are identical, so an unlisted language also
                    // receives the hover instruction and the warning.
                    return "When you hover over a task, a play button appears. Click it to execute the task. Make sure you've selected elements first!";
                case LanguageType.German:
                    return "Wenn Sie mit der Maus über eine Aufgabe fahren, erscheint eine Wiedergabetaste. Klicken Sie darauf, um die Aufgabe auszuführen. Stellen Sie sicher, dass Sie zuerst Elemente ausgewählt haben!";
                case LanguageType.Spanish:
                    return "Cuando pasas el cursor sobre una tarea, aparece un botón de reproducción. Haz clic en él para ejecutar la tarea. ¡Asegúrate de haber seleccionado elementos primero!";
                case LanguageType.French:
                    return "Lorsque vous survolez une tâche, un bouton de lecture apparaît. Cliquez dessus pour exécuter la tâche. Assurez-vous d'avoir d'abord sélectionné des éléments!";
                case LanguageType.Italian:
                    return "Quando passi il mouse su un'attività, appare un pulsante di riproduzione. Fai clic per eseguire l'attività. Assicurati di aver selezionato prima gli elementi!";
                case LanguageType.Brazilian_Portuguese:
                    return "Quando você passa o mouse sobre uma tarefa, um botão de reprodução aparece. Clique nele para executar a tarefa. Certifique-se de ter selecionado elementos primeiro!";
                case LanguageType.Polish:
                    return "Po najechaniu kursorem na zadanie pojawia się przycisk odtwarzania. Kliknij go, aby wykonać zadanie. Upewnij się, że najpierw wybrałeś elementy!";
                default:
                    return "When you hover over a task, a play button appears. Click it to execute the task. Make sure you've selected elements first!";
            }
        }

        #endregion

        #region Working with Bundles

        /// <summary>
        /// Returns the heading that opens the bundle part of the tour. Each language uses its own
        /// bundle noun, matching the concepts screen title.
        /// </summary>
        public static string TourWorkingWithBundlesTitle(LanguageType language)
        {
            switch (language)
            {
                case LanguageType.English_USA:
                case LanguageType.English_GB:
                    return "Working with Bundles";
                case LanguageType.German:
                    return "Mit Paketen arbeiten";
                case LanguageType.Spanish:
                    return "Trabajando con Paquetes";
                case LanguageType.French:
                    return "Travailler avec les Lots";
                case LanguageType.Italian:
                    return "Lavorare con i Pacchetti";
                case LanguageType.Brazilian_Portuguese:
                    return "Trabalhando com Pacotes";
                case LanguageType.Polish:
                    return "Praca z Pakietami";
                default:
                    return "Working with Bundles";
            }
        }

        /// <summary>
        /// The text says bundles pass results from one task to the next.
        /// TourElementSelectionOptionDescription repeats that idea later when it names the option
        /// that uses the previous output.
        /// </summary>
        public static string TourWorkingWithBundlesDescription(LanguageType language)
        {
            switch (language)
            {
                case LanguageType.English_USA:
                case LanguageType.English_GB:
                    return "Let's explore a bundle to see how tasks work together. Bundles chain multiple tasks, passing results from one task to the next.";
                case LanguageType.German:
                    return "Lassen Sie uns ein Paket erkunden, um zu sehen, wie Aufgaben zusammenarbeiten. Pakete verketten mehrere Aufgaben und übergeben Ergebnisse von einer Aufgabe zur nächsten.";
                case LanguageType.Spanish:
                    return "Exploremos un paquete para ver cómo las tareas trabajan juntas. Los paquetes encadenan múltiples tareas, pasando resultados de una tarea a la siguiente.";
                case LanguageType.French:
                    return "Explorons un lot pour voir comment les tâches fonctionnent ensemble. Les lots enchaînent plusieurs tâches, en passant les résultats d'une tâche à la suivante.";
                case LanguageType.Italian:
                    return "Esploriamo un pacchetto per vedere come le attività lavorano insieme. I pacchetti concatenano più attività, passando i risultati da un'attività alla successiva.";
                case LanguageType.Brazilian_Portuguese:
                    return "Vamos explorar um pacote para ver como as tarefas funcionam juntas. Os pacotes encadeiam múltiplas tarefas, passando resultados de uma tarefa para a próxima.";
                case LanguageType.Polish:
                    return "Przyjrzyjmy się pakietowi, aby zobaczyć, jak zadania współpracują ze sobą. Pakiety łączą wiele zadań w łańcuch, przekazując wyniki z jednego zadania do następnego.";
                default:
                    return "Let's explore a bundle to see how tasks work together. Bundles chain multiple tasks, passing results from one task to the next.";
            }
        }

        #endregion

        #region Tasks Inside a Bundle

        /// <summary>
        /// Returns the heading for the step inside a bundle. The Polish title is shorter than a
        /// literal rendering and drops the word for "inside", and it is kept as its own literal.
        /// </summary>
        public static string TourTasksInsideBundleTitle(LanguageType language)
        {
            switch (language)
            {
                case LanguageType.English_USA:
                case LanguageType.English_GB:
                    return "Tasks Inside a Bundle";
                case LanguageType.German:
                    return "Aufgaben innerhalb eines Pakets";
                case LanguageType.Spanish:
                    return "Tareas Dentro de un Paquete";
                case LanguageType.French:
                    return "Tâches à l'intérieur d'un Lot";
                case LanguageType.Italian:
                    return "Attività all'interno di un Pacchetto";
                case LanguageType.Brazilian_Portuguese:
                    return "Tarefas Dentro de um Pacote";
                case LanguageType.Polish:
                    return "Zadania w Pakiecie";
                default:
                    return "Tasks Inside a Bundle";
            }
        }

        /// <summary>
        /// As in TourOpeningTaskDescription, the text announces that the first task will be
        /// selected. Here it refers to the first task inside the current bundle, so that bundle is
        /// expected to hold at least one task.
        /// </summary>
        public static string TourTasksInsideBundleDescription(LanguageType language)
        {
            switch (language)
            {
                case LanguageType.English_USA:
                case LanguageType.English_GB:
                    return "Each bundle contains multiple tasks that run in sequence. Let me select the first task inside this bundle to show you its settings.";
                case LanguageType.German:
                    return "Jedes Paket enthält mehrere Aufgaben, die nacheinander ausgeführt werden. Lassen Sie mich die erste Aufgabe in diesem Paket auswählen, um Ihnen die Einstellungen zu zeigen.";
                case LanguageType.Spanish:
                    return "Cada paquete contiene múltiples tareas que se ejecutan en secuencia. Déjame seleccionar la primera tarea dentro de este paquete para mostrarte su configuración.";
                case LanguageType.French:
                    return "Chaque lot contient plusieurs tâches qui s'exécutent en séquence. Laissez-moi sélectionner la première tâche de ce lot pour vous montrer ses paramètres.";
                case LanguageType.Italian:
                    return "Ogni pacchetto contiene più attività che vengono eseguite in sequenza. Lasciami selezionare la prima attività all'interno di questo pacchetto per mostrarti le sue impostazioni.";
                case LanguageType.Brazilian_Portuguese:
                    return "Cada pacote contém múltiplas tarefas que são executadas em sequência. Deixe-me selecionar a primeira tarefa dentro deste pacote para mostrar suas configurações.";
                case LanguageType.Polish:
                    return "Każdy pakiet zawiera wiele zadań wykonywanych w sekwencji. Pozwól, że wybiorę pierwsze zadanie w tym pakiecie, aby pokazać Ci jego ustawienia.";
                default:
                    return "Each bundle contains multiple tasks that run in sequence. Let me select the first task inside this bundle to show you its settings.";
            }
        }

        #endregion

        #region Element Selection Option

        /// <summary>
        /// Returns the option heading. The German heading uses the plural "Elementauswahloptionen",
        /// and the same word appears in quotes inside the German description, so the two must
        /// change together.
        /// </summary>
        public static string TourElementSelectionOptionTitle(LanguageType language)
        {
            switch (language)
            {
                case LanguageType.English_USA:
                case LanguageType.English_GB:
                    return "Element Selection Option";
                case LanguageType.German:
                    return "Elementauswahloptionen";
                case LanguageType.Spanish:
                    return "Opción de Selección de Elementos";
                case LanguageType.French:
                    return "Option de Sélection d'Éléments";
                case LanguageType.Italian:
                    return "Opzione di Selezione Elementi";
                case LanguageType.Brazilian_Portuguese:
                    return "Opção de Seleção de Elementos";
                case LanguageType.Polish:
                    return "Opcja Wyboru Elementów";
                default:
                    return "Element Selection Option";
            }
        }

        /// <summary>
        /// Each description quotes the option's display name and then names the choice that uses
        /// output from the previous task. Those embedded names only stay accurate while the
        /// Selection tab shows the same labels in that language.
        /// </summary>
        public static string TourElementSelectionOptionDescription(LanguageType language)
        {
            switch (language)
            {
                case LanguageType.English_USA:
                case LanguageType.English_GB:
                    return "Notice the 'Element Selection Option' in the Selection tab. This is the power of Bundles: tasks can automatically use elements created by previous tasks by selecting Output from Previous Task.";
                case LanguageType.German:
                    // The German branch wraps both names in single quotes, while the French and
                    // Italian branches quote neither. Single quotes inside a double-quoted C#
                    // literal need no escaping.
                    return "Beachten Sie die 'Elementauswahloptionen' im Auswahl-Tab. Das ist die Stärke von Paketen: Aufgaben können automatisch Elemente verwenden, die von vorherigen Aufgaben erstellt wurden, indem Sie 'Ausgabe der vorherigen Aufgabe' auswählen.";
                case LanguageType.Spanish:
                    return "Observa la 'Opción de Selección de Elementos' en la pestaña de Selección. Este es el poder de los Paquetes: las tareas pueden usar automáticamente elementos creados por tareas anteriores seleccionando Salida de la Tarea Anterior.";
                case LanguageType.French:
                    return "Remarquez l'Option de Sélection d'Éléments dans l'onglet Sélection. C'est la puissance des Lots: les tâches peuvent automatiquement utiliser les éléments créés par les tâches précédentes en sélectionnant Sortie de la Tâche Précédente.";
                case LanguageType.Italian:
                    return "Nota l'Opzione di Selezione Elementi nella scheda Selezione. Questa è la potenza dei Pacchetti: le attività possono utilizzare automaticamente gli elementi creati dalle attività precedenti selezionando Output dall'Attività Precedente.";
                case LanguageType.Brazilian_Portuguese:
                    return "Observe a 'Opção de Seleção de Elementos' na aba de Seleção. Este é o poder dos Pacotes: as tarefas podem usar automaticamente elementos criados por tarefas anteriores selecionando Saída da Tarefa Anterior.";
                case LanguageType.Polish:
                    return "Zwróć uwagę na 'Opcję Wyboru Elementów' w karcie Wyboru. To jest siła Pakietów: zadania mogą automatycznie używać elementów utworzonych przez poprzednie zadania, wybierając Wyjście z Poprzedniego Zadania.";
                default:
                    return "Notice the 'Element Selection Option' in the Selection tab. This is the power of Bundles: tasks can automatically use elements created by previous tasks by selecting Output from Previous Task.";
            }
        }

        #endregion

        #region Creating New Tasks

        /// <summary>
        /// Returns the heading for creating items. The slash form covers both tasks and bundles in
        /// one title in every language.
        /// </summary>
        public static string TourCreatingNewTitle(LanguageType language)
        {
            switch (language)
            {
                case LanguageType.English_USA:
                case LanguageType.English_GB:
                    return "Creating New Tasks/Bundles";
                case LanguageType.German:
                    return "Neue Aufgaben/Pakete erstellen";
                case LanguageType.Spanish:
                    return "Crear Nuevas Tareas/Paquetes";
                case LanguageType.French:
                    return "Créer de Nouvelles Tâches/Lots";
                case LanguageType.Italian:
                    return "Creare Nuove Attività/Pacchetti";
                case LanguageType.Brazilian_Portuguese:
                    return "Criando Novas Tarefas/Pacotes";
                case LanguageType.Polish:
                    return "Tworzenie Nowych Zadań/Pakietów";
                default:
                    return "Creating New Tasks/Bundles";
            }
        }

        /// <summary>
        /// The sentence tells the user to click a '+' control and names three task types as
        /// examples. The example names are translated per language, for example Bemaßen and
        /// Beschriften in German.
        /// </summary>
        public static string TourCreatingNewDescription(LanguageType language)
        {
            switch (language)
            {
                case LanguageType.English_USA:
                case LanguageType.English_GB:
                    // The default repeats this English literal. If the '+' control ever changes,
                    // both this branch and the default have to change.
                    return "Now let's go back to the task list. Click the '+' button to create a new task or bundle. Choose from various task types like Create Views, Dimension, Tag, and more.";
                case LanguageType.German:
                    return "Nun kehren wir zur Aufgabenliste zurück. Klicken Sie auf die '+'-Schaltfläche, um eine neue Aufgabe oder ein neues Paket zu erstellen. Wählen Sie aus verschiedenen Aufgabentypen wie Ansichten erstellen, Bemaßen, Beschriften und mehr.";
                case LanguageType.Spanish:
                    return "Ahora volvamos a la lista de tareas. Haz clic en el botón '+' para crear una nueva tarea o paquete. Elige entre varios tipos de tareas como Crear Vistas, Acotar, Etiquetar y más.";
                case LanguageType.French:
                    return "Maintenant, retournons à la liste des tâches. Cliquez sur le bouton '+' pour créer une nouvelle tâche ou un nouveau lot. Choisissez parmi différents types de tâches comme Créer des Vues, Coter, Étiqueter et plus.";
                case LanguageType.Italian:
                    return "Ora torniamo all'elenco delle attività. Fai clic sul pulsante '+' per creare una nuova attività o pacchetto. Scegli tra vari tipi di attività come Crea Viste, Quota, Etichetta e altro.";
                case LanguageType.Brazilian_Portuguese:
                    return "Agora vamos voltar à lista de tarefas. Clique no botão '+' para criar uma nova tarefa ou pacote. Escolha entre vários tipos de tarefas como Criar Vistas, Cotar, Etiquetar e mais.";
                case LanguageType.Polish:
                    return "Teraz wróćmy do listy zadań. Kliknij przycisk '+', aby utworzyć nowe zadanie lub pakiet. Wybierz spośród różnych typów zadań, takich jak Utwórz Widoki, Wymiaruj, Oznacz i inne.";
                default:
                    return "Now let's go back to the task list. Click the '+' button to create a new task or bundle. Choose from various task types like Create Views, Dimension, Tag, and more.";
            }
        }

        #endregion

        #region Task Storage

        /// <summary>
        /// Returns the storage heading, phrased as a question-like clause in every language without
        /// a question mark.
        /// </summary>
        public static string TourTaskStorageTitle(LanguageType language)
        {
            switch (language)
            {
                case LanguageType.English_USA:
                case LanguageType.English_GB:
                    return "Where Tasks/Bundles Are Saved";
                case LanguageType.German:
                    return "Wo Aufgaben/Pakete gespeichert werden";
                case LanguageType.Spanish:
                    return "Dónde se Guardan las Tareas/Paquetes";
                case LanguageType.French:
                    return "Où les Tâches/Lots sont Enregistrés";
                case LanguageType.Italian:
                    return "Dove vengono Salvate le Attività/Pacchetti";
                case LanguageType.Brazilian_Portuguese:
                    return "Onde as Tarefas/Pacotes são Salvos";
                case LanguageType.Polish:
                    return "Gdzie są Zapisywane Zadania/Pakiety";
                default:
                    return "Where Tasks/Bundles Are Saved";
            }
        }

        /// <summary>
        /// Each literal has one embedded line feed that puts the tip on its own line after the
        /// storage statement. The tip prefix is translated per language, for example Tipp, Consejo,
        /// Astuce, Suggerimento, Dica and Wskazówka.
        /// </summary>
        public static string TourTaskStorageDescription(LanguageType language)
        {
            switch (language)
            {
                case LanguageType.English_USA:
                case LanguageType.English_GB:
                    // The English and default literals are identical, line feed included. An
                    // unlisted language therefore also sees the tip on a second line.
                    return "Tasks and Bundles are saved in each Revit project, keeping configurations project-specific.\nTip: Save commonly used tasks and bundles in your Revit template.";
                case LanguageType.German:
                    return "Aufgaben und Pakete werden in jedem Revit-Projekt gespeichert, wodurch Konfigurationen projektspezifisch bleiben.\nTipp: Speichern Sie häufig verwendete Aufgaben und Pakete in Ihrer Revit-Vorlage.";
                case LanguageType.Spanish:
                    return "Las Tareas y Paquetes se guardan en cada proyecto de Revit, manteniendo las configuraciones específicas del proyecto.\nConsejo: Guarda las tareas y paquetes de uso común en tu plantilla de Revit.";
                case LanguageType.French:
                    return "Les Tâches et Lots sont enregistrés dans chaque projet Revit, gardant les configurations spécifiques au projet.\nAstuce: Enregistrez les tâches et lots couramment utilisés dans votre gabarit Revit.";
                case LanguageType.Italian:
                    return "Le Attività e i Pacchetti vengono salvati in ogni progetto Revit, mantenendo le configurazioni specifiche del progetto.\nSuggerimento: Salva le attività e i pacchetti di uso comune nel tuo modello Revit.";
                case LanguageType.Brazilian_Portuguese:
                    return "As Tarefas e Pacotes são salvos em cada projeto do Revit, mantendo as configurações específicas do projeto.\nDica: Salve tarefas e pacotes comumente usados no seu modelo do Revit.";
                case LanguageType.Polish:
                    return "Zadania i Pakiety są zapisywane w każdym projekcie Revit, zachowując konfiguracje specyficzne dla projektu.\nWskazówka: Zapisz często używane zadania i pakiety w swoim szablonie Revit.";
                default:
                    return "Tasks and Bundles are saved in each Revit project, keeping configurations project-specific.\nTip: Save commonly used tasks and bundles in your Revit template.";
            }
        }

        #endregion

        #region Import/Export

        /// <summary>
        /// Returns the heading of the import and export step. German and French return the same
        /// literal as English, so those three branches could drift apart only if one is edited
        /// alone.
        /// </summary>
        public static string TourImportExportTitle(LanguageType language)
        {
            switch (language)
            {
                case LanguageType.English_USA:
                case LanguageType.English_GB:
                    return "Import & Export";
                case LanguageType.German:
                    return "Import & Export";
                case LanguageType.Spanish:
                    return "Importar y Exportar";
                case LanguageType.French:
                    return "Import & Export";
                case LanguageType.Italian:
                    return "Importa ed Esporta";
                case LanguageType.Brazilian_Portuguese:
                    return "Importar e Exportar";
                case LanguageType.Polish:
                    return "Import i Eksport";
                default:
                    return "Import & Export";
            }
        }

        /// <summary>
        /// The ".cyrorex" file extension appears literally in every translation. If the export
        /// extension changes, all seven texts and the default must change with it.
        /// </summary>
        public static string TourImportExportDescription(LanguageType language)
        {
            // As in every other method, the switch returns only from inside a case, so control
            // never falls out of the method without a value.
            switch (language)
            {
                case LanguageType.English_USA:
                case LanguageType.English_GB:
                    return "Share task configurations with your team! Export tasks as .cyrorex files and import them to share standard workflows.";
                case LanguageType.German:
                    return "Teilen Sie Aufgabenkonfigurationen mit Ihrem Team! Exportieren Sie Aufgaben als .cyrorex-Dateien und importieren Sie sie, um Standard-Workflows zu teilen.";
                case LanguageType.Spanish:
                    return "¡Comparte configuraciones de tareas con tu equipo! Exporta tareas como archivos .cyrorex e impórtalas para compartir flujos de trabajo estándar.";
                case LanguageType.French:
                    return "Partagez les configurations de tâches avec votre équipe! Exportez les tâches sous forme de fichiers .cyrorex et importez-les pour partager des flux de travail standard.";
                case LanguageType.Italian:
                    return "Condividi le configurazioni delle attività con il tuo team! Esporta le attività come file .cyrorex e importale per condividere flussi di lavoro standard.";
                case LanguageType.Brazilian_Portuguese:
                    return "Compartilhe configurações de tarefas com sua equipe! Exporte tarefas como arquivos .cyrorex e importe-os para compartilhar fluxos de trabalho padrão.";
                case LanguageType.Polish:
                    return "Udostępniaj konfiguracje zadań swojemu zespołowi! Eksportuj zadania jako pliki .cyrorex i importuj je, aby udostępniać standardowe przepływy pracy.";
                default:
                    return "Share task configurations with your team! Export tasks as .cyrorex files and import them to share standard workflows.";
            }
        }

        #endregion

        #region AI Assistant

        /// <summary>
        /// Returns the assistant heading. English and the default return one assistant name, while
        /// the other six languages return a translated phrase built around the product name. The
        /// two groups therefore show different names for the same screen.
        /// </summary>
        public static string TourAIAssistantTitle(LanguageType language)
        {
            switch (language)
            {
                case LanguageType.English_USA:
                case LanguageType.English_GB:
                    return "EvraVio AI";
                case LanguageType.German:
                    return "CYROREX KI-Assistent";
                case LanguageType.Spanish:
                    return "Asistente de IA de CYROREX";
                case LanguageType.French:
                    return "Assistant IA CYROREX";
                case LanguageType.Italian:
                    return "Assistente IA CYROREX";
                case LanguageType.Brazilian_Portuguese:
                    return "Assistente de IA do CYROREX";
                case LanguageType.Polish:
                    return "Asystent AI CYROREX";
                default:
                    return "EvraVio AI";
            }
        }

        /// <summary>
        /// Invites the user to the assistant screen in natural-language terms. Every branch refers
        /// to the assistant as in the translated titles, so the names used here follow the
        /// non-English pattern of TourAIAssistantTitle.
        /// </summary>
        public static string TourAIAssistantDescription(LanguageType language)
        {
            switch (language)
            {
                case LanguageType.English_USA:
                case LanguageType.English_GB:
                    // The English and default literals here use "the AI Assistant", not the name
                    // returned by the English title above. The heading and the description are
                    // separate literals.
                    return "Try the AI Assistant! Navigate here to describe what you want to accomplish in natural language, and CYROREX will help create tasks for you.";
                case LanguageType.German:
                    return "Probieren Sie den KI-Assistenten aus! Navigieren Sie hierher, um in natürlicher Sprache zu beschreiben, was Sie erreichen möchten, und CYROREX wird Ihnen helfen, Aufgaben zu erstellen.";
                case LanguageType.Spanish:
                    return "¡Prueba el Asistente de IA! Navega aquí para describir lo que quieres lograr en lenguaje natural, y CYROREX le ayudará a crear tareas.";
                case LanguageType.French:
                    return "Essayez l'Assistant IA! Naviguez ici pour décrire ce que vous voulez accomplir en langage naturel, et CYROREX vous aidera à créer des tâches.";
                case LanguageType.Italian:
                    return "Prova l'Assistente IA! Naviga qui per descrivere ciò che vuoi realizzare in linguaggio naturale, e CYROREX ti aiuterà a creare attività.";
                case LanguageType.Brazilian_Portuguese:
                    return "Experimente o Assistente de IA! Navegue aqui para descrever o que você quer realizar em linguagem natural, e o CYROREX ajudará a criar tarefas para você.";
                case LanguageType.Polish:
                    return "Wypróbuj Asystenta AI! Przejdź tutaj, aby opisać w języku naturalnym, co chcesz osiągnąć, a CYROREX pomoże Ci utworzyć zadania.";
                default:
                    return "Try the AI Assistant! Navigate here to describe what you want to accomplish in natural language, and CYROREX will help create tasks for you.";
            }
        }

        #endregion

        #region Status Report

        /// <summary>
        /// Returns the status report heading. The French literal contains an apostrophe, which
        /// needs no escaping inside a double-quoted C# string.
        /// </summary>
        public static string TourStatusReportTitle(LanguageType language)
        {
            switch (language)
            {
                case LanguageType.English_USA:
                case LanguageType.English_GB:
                    return "Status Report";
                case LanguageType.German:
                    return "Statusbericht";
                case LanguageType.Spanish:
                    return "Informe de Estado";
                case LanguageType.French:
                    return "Rapport d'État";
                case LanguageType.Italian:
                    return "Rapporto di Stato";
                case LanguageType.Brazilian_Portuguese:
                    return "Relatório de Status";
                case LanguageType.Polish:
                    return "Raport Statusu";
                default:
                    return "Status Report";
            }
        }

        /// <summary>
        /// Describes the report as the place for execution logs and troubleshooting. Each
        /// translation keeps both sentences.
        /// </summary>
        public static string TourStatusReportDescription(LanguageType language)
        {
            switch (language)
            {
                case LanguageType.English_USA:
                case LanguageType.English_GB:
                    return "Check the Status Report to view task execution logs and app activity. This is where you can see detailed results of your task runs and troubleshoot any issues.";
                case LanguageType.German:
                    return "Überprüfen Sie den Statusbericht, um Aufgabenausführungsprotokolle und App-Aktivitäten anzuzeigen. Hier können Sie detaillierte Ergebnisse Ihrer Aufgabenausführungen sehen und Probleme beheben.";
                case LanguageType.Spanish:
                    return "Revisa el Informe de Estado para ver los registros de ejecución de tareas y la actividad de la aplicación. Aquí es donde puedes ver los resultados detallados de tus ejecuciones de tareas y solucionar problemas.";
                case LanguageType.French:
                    return "Consultez le Rapport d'État pour voir les journaux d'exécution des tâches et l'activité de l'application. C'est ici que vous pouvez voir les résultats détaillés de vos exécutions de tâches et résoudre les problèmes.";
                case LanguageType.Italian:
                    return "Controlla il Rapporto di Stato per visualizzare i registri di esecuzione delle attività e l'attività dell'app. Qui puoi vedere i risultati dettagliati delle tue esecuzioni di attività e risolvere eventuali problemi.";
                case LanguageType.Brazilian_Portuguese:
                    return "Verifique o Relatório de Status para ver os logs de execução de tarefas e a atividade do aplicativo. É aqui que você pode ver os resultados detalhados das execuções de suas tarefas e solucionar problemas.";
                case LanguageType.Polish:
                    return "Sprawdź Raport Statusu, aby wyświetlić dzienniki wykonywania zadań i aktywność aplikacji. Tutaj możesz zobaczyć szczegółowe wyniki wykonanych zadań i rozwiązywać problemy.";
                default:
                    return "Check the Status Report to view task execution logs and app activity. This is where you can see detailed results of your task runs and troubleshoot any issues.";
            }
        }

        #endregion

        #region Finish Screen

        /// <summary>
        /// Returns the heading of the full tour's final screen. The German and French literals are
        /// the same text that TourAllSetTitle returns, but each method holds its own copy.
        /// </summary>
        public static string TourFinishTitle(LanguageType language)
        {
            switch (language)
            {
                case LanguageType.English_USA:
                case LanguageType.English_GB:
                    return "You're Ready!";
                case LanguageType.German:
                    return "Sie sind bereit!";
                case LanguageType.Spanish:
                    return "¡Estás Listo!";
                case LanguageType.French:
                    return "Vous êtes Prêt!";
                case LanguageType.Italian:
                    return "Sei Pronto!";
                case LanguageType.Brazilian_Portuguese:
                    return "Você está Pronto!";
                case LanguageType.Polish:
                    return "Jesteś Gotowy!";
                default:
                    return "You're Ready!";
            }
        }

        /// <summary>
        /// Summarizes the tour in one sentence and names the AI Assistant as a source of help. The
        /// closing mention of the assistant appears in every branch.
        /// </summary>
        public static string TourFinishDescription(LanguageType language)
        {
            switch (language)
            {
                case LanguageType.English_USA:
                case LanguageType.English_GB:
                    // The default is the same English sentence, so an unlisted language ends the
                    // tour with the English summary.
                    return "That's the basics! Explore the app, try creating tasks, use bundles to chain tasks together, and leverage the AI Assistant for help.";
                case LanguageType.German:
                    return "Das sind die Grundlagen! Erkunden Sie die App, versuchen Sie Aufgaben zu erstellen, verwenden Sie Pakete, um Aufgaben miteinander zu verketten, und nutzen Sie den KI-Assistenten für Hilfe.";
                case LanguageType.Spanish:
                    return "¡Eso es lo básico! Explora la aplicación, intenta crear tareas, usa paquetes para encadenar tareas y aprovecha el Asistente de IA para obtener ayuda.";
                case LanguageType.French:
                    return "C'est les bases! Explorez l'application, essayez de créer des tâches, utilisez des lots pour enchaîner les tâches et utilisez l'Assistant IA pour obtenir de l'aide.";
                case LanguageType.Italian:
                    return "Questi sono i fondamenti! Esplora l'app, prova a creare attività, usa i pacchetti per concatenare le attività e sfrutta l'Assistente IA per aiuto.";
                case LanguageType.Brazilian_Portuguese:
                    return "Esses são os conceitos básicos! Explore o aplicativo, tente criar tarefas, use pacotes para encadear tarefas e aproveite o Assistente de IA para obter ajuda.";
                case LanguageType.Polish:
                    return "To podstawy! Eksploruj aplikację, spróbuj tworzyć zadania, używaj pakietów do łączenia zadań w łańcuchy i korzystaj z Asystenta AI, aby uzyskać pomoc.";
                default:
                    return "That's the basics! Explore the app, try creating tasks, use bundles to chain tasks together, and leverage the AI Assistant for help.";
            }
        }

        #endregion

        #region Quick Start Screen

        /// <summary>
        /// Returns the heading of the quick-start screen. The Italian title is shorter than the
        /// others and omits the word for start.
        /// </summary>
        public static string TourQuickStartTitle(LanguageType language)
        {
            switch (language)
            {
                case LanguageType.English_USA:
                case LanguageType.English_GB:
                    return "Quick Start Guide";
                case LanguageType.German:
                    return "Schnellstartanleitung";
                case LanguageType.Spanish:
                    return "Guía de Inicio Rápido";
                case LanguageType.French:
                    return "Guide de Démarrage Rapide";
                case LanguageType.Italian:
                    return "Guida Rapida";
                case LanguageType.Brazilian_Portuguese:
                    return "Guia de Início Rápido";
                case LanguageType.Polish:
                    return "Przewodnik Szybkiego Startu";
                default:
                    return "Quick Start Guide";
            }
        }

        /// <summary>
        /// Returns one sentence that promises a few steps. The steps themselves come from the three
        /// Title/Description pairs that follow, which a caller requests separately.
        /// </summary>
        public static string TourQuickStartDescription(LanguageType language)
        {
            switch (language)
            {
                case LanguageType.English_USA:
                case LanguageType.English_GB:
                    return "Let's get you started with the essentials of CYROREX in just a few steps.";
                case LanguageType.German:
                    return "Lassen Sie uns Sie mit den Grundlagen von CYROREX in nur wenigen Schritten vertraut machen.";
                case LanguageType.Spanish:
                    return "Vamos a comenzar con lo esencial de CYROREX en solo unos pocos pasos.";
                case LanguageType.French:
                    return "Commençons avec l'essentiel de CYROREX en quelques étapes seulement.";
                case LanguageType.Italian:
                    return "Iniziamo con gli elementi essenziali di CYROREX in pochi passaggi.";
                case LanguageType.Brazilian_Portuguese:
                    return "Vamos começar com o essencial do CYROREX em apenas alguns passos.";
                case LanguageType.Polish:
                    return "Zacznijmy od podstaw CYROREX w zaledwie kilku krokach.";
                default:
                    return "Let's get you started with the essentials of CYROREX in just a few steps.";
            }
        }

        /// <summary>
        /// Returns the first quick-start step heading. It uses the slash form for task and bundle,
        /// as the other quick-start titles do.
        /// </summary>
        public static string TourSelectTaskBundleTitle(LanguageType language)
        {
            switch (language)
            {
                case LanguageType.English_USA:
                case LanguageType.English_GB:
                    return "Select a Task/Bundle";
                case LanguageType.German:
                    return "Eine Aufgabe/Paket auswählen";
                case LanguageType.Spanish:
                    return "Seleccionar una Tarea/Paquete";
                case LanguageType.French:
                    return "Sélectionner une Tâche/Lot";
                case LanguageType.Italian:
                    return "Seleziona un'Attività/Pacchetto";
                case LanguageType.Brazilian_Portuguese:
                    return "Selecionar uma Tarefa/Pacote";
                case LanguageType.Polish:
                    return "Wybierz Zadanie/Pakiet";
                default:
                    return "Select a Task/Bundle";
            }
        }

        /// <summary>
        /// The text refers to a settings panel, and the German wording matches that. The full
        /// tour's TourOpeningTaskDescription calls the same place a properties panel, and the two
        /// texts are independent literals.
        /// </summary>
        public static string TourSelectTaskBundleDescription(LanguageType language)
        {
            switch (language)
            {
                case LanguageType.English_USA:
                case LanguageType.English_GB:
                    return "Click on any task/bundle from the list to open its settings panel.";
                case LanguageType.German:
                    return "Klicken Sie auf eine beliebige Aufgabe/Paket in der Liste, um das Einstellungspanel zu öffnen.";
                case LanguageType.Spanish:
                    return "Haz clic en cualquier tarea/paquete de la lista para abrir su panel de configuración.";
                case LanguageType.French:
                    return "Cliquez sur n'importe quelle tâche/lot de la liste pour ouvrir son panneau de paramètres.";
                case LanguageType.Italian:
                    return "Fai clic su qualsiasi attività/pacchetto dall'elenco per aprire il pannello delle impostazioni.";
                case LanguageType.Brazilian_Portuguese:
                    return "Clique em qualquer tarefa/pacote da lista para abrir seu painel de configurações.";
                case LanguageType.Polish:
                    return "Kliknij dowolne zadanie/pakiet z listy, aby otworzyć panel ustawień.";
                default:
                    return "Click on any task/bundle from the list to open its settings panel.";
            }
        }

        /// <summary>
        /// Returns the second quick-start heading. Spanish and Portuguese return the same literal,
        /// in separate cases.
        /// </summary>
        public static string TourConfigureSettingsTitle(LanguageType language)
        {
            switch (language)
            {
                case LanguageType.English_USA:
                case LanguageType.English_GB:
                    return "Configure Settings";
                case LanguageType.German:
                    return "Einstellungen konfigurieren";
                case LanguageType.Spanish:
                    return "Configurar Ajustes";
                case LanguageType.French:
                    return "Configurer les Paramètres";
                case LanguageType.Italian:
                    return "Configura Impostazioni";
                case LanguageType.Brazilian_Portuguese:
                    return "Configurar Ajustes";
                case LanguageType.Polish:
                    return "Skonfiguruj Ustawienia";
                default:
                    return "Configure Settings";
            }
        }

        /// <summary>
        /// Returns a two-sentence instruction. The texts have no placeholders and need no per-task
        /// values inserted.
        /// </summary>
        public static string TourConfigureSettingsDescription(LanguageType language)
        {
            switch (language)
            {
                case LanguageType.English_USA:
                case LanguageType.English_GB:
                    return "Adjust the settings to match your needs. Each task has specific options.";
                case LanguageType.German:
                    return "Passen Sie die Einstellungen an Ihre Bedürfnisse an. Jede Aufgabe hat spezifische Optionen.";
                case LanguageType.Spanish:
                    return "Ajusta la configuración según tus necesidades. Cada tarea tiene opciones específicas.";
                case LanguageType.French:
                    return "Ajustez les paramètres selon vos besoins. Chaque tâche a des options spécifiques.";
                case LanguageType.Italian:
                    return "Regola le impostazioni in base alle tue esigenze. Ogni attività ha opzioni specifiche.";
                case LanguageType.Brazilian_Portuguese:
                    return "Ajuste as configurações de acordo com suas necessidades. Cada tarefa tem opções específicas.";
                case LanguageType.Polish:
                    return "Dostosuj ustawienia do swoich potrzeb. Każde zadanie ma specyficzne opcje.";
                default:
                    return "Adjust the settings to match your needs. Each task has specific options.";
            }
        }

        /// <summary>
        /// Returns the third quick-start heading. The German and French literals use articles that
        /// agree with both nouns in the slash form, for example "la Tâche/le Lot".
        /// </summary>
        public static string TourRunTaskBundleTitle(LanguageType language)
        {
            switch (language)
            {
                case LanguageType.English_USA:
                case LanguageType.English_GB:
                    return "Run the Task/Bundle";
                case LanguageType.German:
                    return "Die Aufgabe/das Paket ausführen";
                case LanguageType.Spanish:
                    return "Ejecutar la Tarea/Paquete";
                case LanguageType.French:
                    return "Exécuter la Tâche/le Lot";
                case LanguageType.Italian:
                    return "Esegui l'Attività/Pacchetto";
                case LanguageType.Brazilian_Portuguese:
                    return "Executar a Tarefa/Pacote";
                case LanguageType.Polish:
                    return "Uruchom Zadanie/Pakiet";
                default:
                    return "Run the Task/Bundle";
            }
        }

        /// <summary>
        /// Returns a single exclamatory instruction. It refers to a play button, matching the
        /// control described in TourRunningTasksDescription.
        /// </summary>
        public static string TourRunTaskBundleDescription(LanguageType language)
        {
            switch (language)
            {
                case LanguageType.English_USA:
                case LanguageType.English_GB:
                    return "Select your elements and click the play button to run the task!";
                case LanguageType.German:
                    return "Wählen Sie Ihre Elemente aus und klicken Sie auf die Wiedergabetaste, um die Aufgabe auszuführen!";
                case LanguageType.Spanish:
                    return "¡Selecciona tus elementos y haz clic en el botón de reproducción para ejecutar la tarea!";
                case LanguageType.French:
                    return "Sélectionnez vos éléments et cliquez sur le bouton de lecture pour exécuter la tâche!";
                case LanguageType.Italian:
                    return "Seleziona i tuoi elementi e fai clic sul pulsante di riproduzione per eseguire l'attività!";
                case LanguageType.Brazilian_Portuguese:
                    return "Selecione seus elementos e clique no botão de reprodução para executar a tarefa!";
                case LanguageType.Polish:
                    return "Wybierz swoje elementy i kliknij przycisk odtwarzania, aby uruchomić zadanie!";
                default:
                    return "Select your elements and click the play button to run the task!";
            }
        }

        /// <summary>
        /// Returns the first heading of the assistant tour. Its wording is independent of
        /// TourAIAssistantTitle in the full tour.
        /// </summary>
        public static string TourMeetAIAssistantTitle(LanguageType language)
        {
            switch (language)
            {
                case LanguageType.English_USA:
                case LanguageType.English_GB:
                    return "Meet the AI Assistant";
                case LanguageType.German:
                    return "Lernen Sie den KI-Assistenten kennen";
                case LanguageType.Spanish:
                    return "Conoce al Asistente de IA";
                case LanguageType.French:
                    return "Découvrez l'Assistant IA";
                case LanguageType.Italian:
                    return "Incontra l'Assistente IA";
                case LanguageType.Brazilian_Portuguese:
                    return "Conheça o Assistente de IA";
                case LanguageType.Polish:
                    return "Poznaj Asystenta AI";
                default:
                    return "Meet the AI Assistant";
            }
        }

        /// <summary>
        /// As in TourAIAssistantTitle, English and the default name the assistant differently from
        /// the other six languages. The German text, for example, calls it the CYROREX
        /// KI-Assistent.
        /// </summary>
        public static string TourMeetAIAssistantDescription(LanguageType language)
        {
            switch (language)
            {
                case LanguageType.English_USA:
                case LanguageType.English_GB:
                    return "EvraVio AI helps you create and configure tasks using natural language.";
                case LanguageType.German:
                    return "Der CYROREX KI-Assistent hilft Ihnen, Aufgaben in natürlicher Sprache zu erstellen und zu konfigurieren.";
                case LanguageType.Spanish:
                    return "El Asistente de IA de CYROREX le ayuda a crear y configurar tareas usando lenguaje natural.";
                case LanguageType.French:
                    return "L'Assistant IA CYROREX vous aide à créer et configurer des tâches en utilisant le langage naturel.";
                case LanguageType.Italian:
                    return "L'Assistente IA CYROREX ti aiuta a creare e configurare attività usando il linguaggio naturale.";
                case LanguageType.Brazilian_Portuguese:
                    return "O Assistente de IA do CYROREX ajuda você a criar e configurar tarefas usando linguagem natural.";
                case LanguageType.Polish:
                    return "Asystent AI CYROREX pomaga tworzyć i konfigurować zadania przy użyciu języka naturalnego.";
                default:
                    return "EvraVio AI helps you create and configure tasks using natural language.";
            }
        }

        /// <summary>
        /// Returns the heading of the step where the user types a request. Titles in this section
        /// use an imperative or second-person form in every language.
        /// </summary>
        public static string TourDescribeTaskTitle(LanguageType language)
        {
            switch (language)
            {
                case LanguageType.English_USA:
                case LanguageType.English_GB:
                    return "Describe Your Task";
                case LanguageType.German:
                    return "Beschreiben Sie Ihre Aufgabe";
                case LanguageType.Spanish:
                    return "Describe tu Tarea";
                case LanguageType.French:
                    return "Décrivez Votre Tâche";
                case LanguageType.Italian:
                    return "Descrivi la tua Attività";
                case LanguageType.Brazilian_Portuguese:
                    return "Descreva sua Tarefa";
                case LanguageType.Polish:
                    return "Opisz Swoje Zadanie";
                default:
                    return "Describe Your Task";
            }
        }

        /// <summary>
        /// Each description holds two example requests in single quotes, translated per language.
        /// They are sample text only and are not parsed by anything in this class.
        /// </summary>
        public static string TourDescribeTaskDescription(LanguageType language)
        {
            switch (language)
            {
                case LanguageType.English_USA:
                case LanguageType.English_GB:
                    // The default repeats these English example requests. An unlisted language
                    // therefore sees English samples even if its users would type in another
                    // language.
                    return "Simply type what you want to accomplish. For example: 'Create floor plans for all levels' or 'Tag all doors in the active view'.";
                case LanguageType.German:
                    return "Geben Sie einfach ein, was Sie erreichen möchten. Zum Beispiel: 'Grundrisse für alle Ebenen erstellen' oder 'Alle Türen in der aktiven Ansicht beschriften'.";
                case LanguageType.Spanish:
                    return "Simplemente escribe lo que quieres lograr. Por ejemplo: 'Crear planos de planta para todos los niveles' o 'Etiquetar todas las puertas en la vista activa'.";
                case LanguageType.French:
                    return "Tapez simplement ce que vous voulez accomplir. Par exemple: 'Créer des plans d'étage pour tous les niveaux' ou 'Étiqueter toutes les portes dans la vue active'.";
                case LanguageType.Italian:
                    return "Digita semplicemente ciò che vuoi realizzare. Ad esempio: 'Crea piante per tutti i livelli' o 'Etichetta tutte le porte nella vista attiva'.";
                case LanguageType.Brazilian_Portuguese:
                    return "Simplesmente digite o que você quer realizar. Por exemplo: 'Criar plantas para todos os níveis' ou 'Etiquetar todas as portas na vista ativa'.";
                case LanguageType.Polish:
                    return "Po prostu wpisz, co chcesz osiągnąć. Na przykład: 'Utwórz rzuty dla wszystkich poziomów' lub 'Oznacz wszystkie drzwi w aktywnym widoku'.";
                default:
                    return "Simply type what you want to accomplish. For example: 'Create floor plans for all levels' or 'Tag all doors in the active view'.";
            }
        }

        /// <summary>
        /// Returns the heading of the step where suggestions are reviewed. Each language has a
        /// literal of its own.
        /// </summary>
        public static string TourReviewSuggestionsTitle(LanguageType language)
        {
            switch (language)
            {
                case LanguageType.English_USA:
                case LanguageType.English_GB:
                    return "Review Suggestions";
                case LanguageType.German:
                    return "Vorschläge überprüfen";
                case LanguageType.Spanish:
                    return "Revisar Sugerencias";
                case LanguageType.French:
                    return "Examiner les Suggestions";
                case LanguageType.Italian:
                    return "Rivedi i Suggerimenti";
                case LanguageType.Brazilian_Portuguese:
                    return "Revisar Sugestões";
                case LanguageType.Polish:
                    return "Przejrzyj Sugestie";
                default:
                    return "Review Suggestions";
            }
        }

        /// <summary>
        /// The text states that suggestions are added to the task list only after the user confirms
        /// them. Every translation keeps the confirm step.
        /// </summary>
        public static string TourReviewSuggestionsDescription(LanguageType language)
        {
            switch (language)
            {
                case LanguageType.English_USA:
                case LanguageType.English_GB:
                    return "The AI will suggest task configurations. Review them and confirm to add to your task list.";
                case LanguageType.German:
                    return "Die KI wird Aufgabenkonfigurationen vorschlagen. Überprüfen Sie diese und bestätigen Sie, um sie zu Ihrer Aufgabenliste hinzuzufügen.";
                case LanguageType.Spanish:
                    return "La IA sugerirá configuraciones de tareas. Revísalas y confirma para agregarlas a tu lista de tareas.";
                case LanguageType.French:
                    return "L'IA suggérera des configurations de tâches. Examinez-les et confirmez pour les ajouter à votre liste de tâches.";
                case LanguageType.Italian:
                    return "L'IA suggerirà configurazioni di attività. Esamina e conferma per aggiungerle alla tua lista di attività.";
                case LanguageType.Brazilian_Portuguese:
                    return "A IA sugerirá configurações de tarefas. Revise-as e confirme para adicionar à sua lista de tarefas.";
                case LanguageType.Polish:
                    return "AI zasugeruje konfiguracje zadań. Przejrzyj je i potwierdź, aby dodać do listy zadań.";
                default:
                    return "The AI will suggest task configurations. Review them and confirm to add to your task list.";
            }
        }

        /// <summary>
        /// Returns the closing heading of the assistant tour. The German literal is phrased
        /// idiomatically and is not a word-for-word rendering.
        /// </summary>
        public static string TourStartChattingTitle(LanguageType language)
        {
            switch (language)
            {
                case LanguageType.English_USA:
                case LanguageType.English_GB:
                    return "Start Chatting!";
                case LanguageType.German:
                    return "Los geht's mit dem Chat!";
                case LanguageType.Spanish:
                    return "¡Comienza a Chatear!";
                case LanguageType.French:
                    return "Commencez à Discuter!";
                case LanguageType.Italian:
                    return "Inizia a Chattare!";
                case LanguageType.Brazilian_Portuguese:
                    return "Comece a Conversar!";
                case LanguageType.Polish:
                    return "Zacznij Rozmawiać!";
                default:
                    return "Start Chatting!";
            }
        }

        /// <summary>
        /// Invites a first question about documentation automation in the host application. The
        /// host name appears literally in every branch.
        /// </summary>
        public static string TourStartChattingDescription(LanguageType language)
        {
            switch (language)
            {
                case LanguageType.English_USA:
                case LanguageType.English_GB:
                    return "Try asking the AI Assistant anything about Revit documentation automation.";
                case LanguageType.German:
                    return "Versuchen Sie, den KI-Assistenten alles über die Revit-Dokumentationsautomatisierung zu fragen.";
                case LanguageType.Spanish:
                    return "Intenta preguntar al Asistente de IA cualquier cosa sobre la automatización de documentación de Revit.";
                case LanguageType.French:
                    return "Essayez de demander à l'Assistant IA tout ce qui concerne l'automatisation de la documentation Revit.";
                case LanguageType.Italian:
                    return "Prova a chiedere all'Assistente IA qualsiasi cosa sull'automazione della documentazione Revit.";
                case LanguageType.Brazilian_Portuguese:
                    return "Tente perguntar ao Assistente de IA qualquer coisa sobre automação de documentação do Revit.";
                case LanguageType.Polish:
                    return "Spróbuj zapytać Asystenta AI o cokolwiek związanego z automatyzacją dokumentacji Revit.";
                default:
                    return "Try asking the AI Assistant anything about Revit documentation automation.";
            }
        }

        #endregion

        #region Learn CYROREX Navigation Menu

        /// <summary>
        /// Returns the heading of the navigation menu group that lists the tours. Each literal
        /// embeds the product name.
        /// </summary>
        public static string LearnCYROREXTitle(LanguageType language)
        {
            switch (language)
            {
                case LanguageType.English_USA:
                case LanguageType.English_GB:
                    return "Learn CYROREX";
                case LanguageType.German:
                    return "CYROREX lernen";
                case LanguageType.Spanish:
                    return "Aprende CYROREX";
                case LanguageType.French:
                    return "Apprendre CYROREX";
                case LanguageType.Italian:
                    return "Impara CYROREX";
                case LanguageType.Brazilian_Portuguese:
                    return "Aprenda CYROREX";
                case LanguageType.Polish:
                    return "Naucz się CYROREX";
                default:
                    return "Learn CYROREX";
            }
        }

        /// <summary>
        /// Returns the menu's one-line intro. It speaks of choosing among several tours, and the
        /// Title/Description pairs that follow supply one entry each.
        /// </summary>
        public static string ChooseGuidedTourDescription(LanguageType language)
        {
            switch (language)
            {
                case LanguageType.English_USA:
                case LanguageType.English_GB:
                    return "Choose a guided tour to learn how to use CYROREX effectively.";
                case LanguageType.German:
                    return "Wählen Sie eine geführte Tour, um zu lernen, wie Sie CYROREX effektiv nutzen.";
                case LanguageType.Spanish:
                    return "Elige un recorrido guiado para aprender a usar CYROREX de manera efectiva.";
                case LanguageType.French:
                    return "Choisissez une visite guidée pour apprendre à utiliser CYROREX efficacement.";
                case LanguageType.Italian:
                    return "Scegli un tour guidato per imparare a usare CYROREX in modo efficace.";
                case LanguageType.Brazilian_Portuguese:
                    return "Escolha um tour guiado para aprender a usar o CYROREX de forma eficaz.";
                case LanguageType.Polish:
                    return "Wybierz wycieczkę z przewodnikiem, aby nauczyć się efektywnie korzystać z CYROREX.";
                default:
                    return "Choose a guided tour to learn how to use CYROREX effectively.";
            }
        }

        /// <summary>
        /// Returns the entry heading for the full tour. Spanish, Italian and Portuguese all return
        /// the same literal, in three separate cases.
        /// </summary>
        public static string CompleteTourTitle(LanguageType language)
        {
            switch (language)
            {
                case LanguageType.English_USA:
                case LanguageType.English_GB:
                    return "Complete Tour";
                case LanguageType.German:
                    return "Vollständige Tour";
                case LanguageType.Spanish:
                    return "Tour Completo";
                case LanguageType.French:
                    return "Visite Complète";
                case LanguageType.Italian:
                    return "Tour Completo";
                case LanguageType.Brazilian_Portuguese:
                    return "Tour Completo";
                case LanguageType.Polish:
                    return "Pełna Wycieczka";
                default:
                    return "Complete Tour";
            }
        }

        /// <summary>
        /// Lists what the full tour covers: tasks, settings, import/export and the assistant. This
        /// matches the sections of the full tour earlier in the class.
        /// </summary>
        public static string CompleteTourDescription(LanguageType language)
        {
            switch (language)
            {
                case LanguageType.English_USA:
                case LanguageType.English_GB:
                    return "A comprehensive walkthrough covering all features including tasks, settings, import/export, and the AI Assistant.";
                case LanguageType.German:
                    return "Eine umfassende Anleitung, die alle Funktionen abdeckt, einschließlich Aufgaben, Einstellungen, Import/Export und den KI-Assistenten.";
                case LanguageType.Spanish:
                    return "Un recorrido completo que cubre todas las funciones, incluyendo tareas, configuración, importar/exportar y el Asistente de IA.";
                case LanguageType.French:
                    return "Une présentation complète couvrant toutes les fonctionnalités, y compris les tâches, les paramètres, l'import/export et l'Assistant IA.";
                case LanguageType.Italian:
                    return "Una guida completa che copre tutte le funzionalità, incluse attività, impostazioni, importazione/esportazione e l'Assistente IA.";
                case LanguageType.Brazilian_Portuguese:
                    return "Um passo a passo completo cobrindo todos os recursos, incluindo tarefas, configurações, importar/exportar e o Assistente de IA.";
                case LanguageType.Polish:
                    return "Kompleksowy przewodnik obejmujący wszystkie funkcje, w tym zadania, ustawienia, import/eksport i Asystenta AI.";
                default:
                    return "A comprehensive walkthrough covering all features including tasks, settings, import/export, and the AI Assistant.";
            }
        }

        /// <summary>
        /// Returns the entry heading for the short tour. It differs from TourQuickStartTitle, which
        /// adds the word for guide and heads the tour screen itself.
        /// </summary>
        public static string QuickStartTitle(LanguageType language)
        {
            switch (language)
            {
                case LanguageType.English_USA:
                case LanguageType.English_GB:
                    return "Quick Start";
                case LanguageType.German:
                    return "Schnellstart";
                case LanguageType.Spanish:
                    return "Inicio Rápido";
                case LanguageType.French:
                    return "Démarrage Rapide";
                case LanguageType.Italian:
                    return "Avvio Rapido";
                case LanguageType.Brazilian_Portuguese:
                    return "Início Rápido";
                case LanguageType.Polish:
                    return "Szybki Start";
                default:
                    return "Quick Start";
            }
        }

        /// <summary>
        /// The description names the three quick-start steps in order: select, configure, run. This
        /// matches the order of the Select, Configure and Run pairs above. The dash is a plain
        /// hyphen with spaces around it.
        /// </summary>
        public static string QuickStartDescription(LanguageType language)
        {
            switch (language)
            {
                case LanguageType.English_USA:
                case LanguageType.English_GB:
                    return "Get started quickly with just the essentials - select, configure, and run your first task.";
                case LanguageType.German:
                    return "Starten Sie schnell mit den Grundlagen - wählen, konfigurieren und führen Sie Ihre erste Aufgabe aus.";
                case LanguageType.Spanish:
                    return "Comienza rápidamente con lo esencial - selecciona, configura y ejecuta tu primera tarea.";
                case LanguageType.French:
                    return "Commencez rapidement avec l'essentiel - sélectionnez, configurez et exécutez votre première tâche.";
                case LanguageType.Italian:
                    return "Inizia rapidamente con gli elementi essenziali - seleziona, configura ed esegui la tua prima attività.";
                case LanguageType.Brazilian_Portuguese:
                    return "Comece rapidamente com o essencial - selecione, configure e execute sua primeira tarefa.";
                case LanguageType.Polish:
                    return "Zacznij szybko od podstaw - wybierz, skonfiguruj i uruchom swoje pierwsze zadanie.";
                default:
                    return "Get started quickly with just the essentials - select, configure, and run your first task.";
            }
        }

        /// <summary>
        /// Returns the entry heading for the assistant tour. Each language has its own literal.
        /// </summary>
        public static string AIAssistantGuideTitle(LanguageType language)
        {
            switch (language)
            {
                case LanguageType.English_USA:
                case LanguageType.English_GB:
                    return "AI Assistant Guide";
                case LanguageType.German:
                    return "KI-Assistenten-Anleitung";
                case LanguageType.Spanish:
                    return "Guía del Asistente de IA";
                case LanguageType.French:
                    return "Guide de l'Assistant IA";
                case LanguageType.Italian:
                    return "Guida all'Assistente IA";
                case LanguageType.Brazilian_Portuguese:
                    return "Guia do Assistente de IA";
                case LanguageType.Polish:
                    return "Przewodnik po Asystencie AI";
                default:
                    return "AI Assistant Guide";
            }
        }

        /// <summary>
        /// English and the default name the assistant differently from the six translations, as in
        /// TourMeetAIAssistantDescription. A naming change has to be made in both groups.
        /// </summary>
        public static string AIAssistantGuideDescription(LanguageType language)
        {
            switch (language)
            {
                case LanguageType.English_USA:
                case LanguageType.English_GB:
                    return "Learn how to use EvraVio AI to create tasks using natural language.";
                case LanguageType.German:
                    return "Erfahren Sie, wie Sie den CYROREX KI-Assistenten verwenden, um Aufgaben in natürlicher Sprache zu erstellen.";
                case LanguageType.Spanish:
                    return "Aprende a usar el Asistente de IA de CYROREX para crear tareas usando lenguaje natural.";
                case LanguageType.French:
                    return "Apprenez à utiliser l'Assistant IA CYROREX pour créer des tâches en langage naturel.";
                case LanguageType.Italian:
                    return "Scopri come usare l'Assistente IA CYROREX per creare attività usando il linguaggio naturale.";
                case LanguageType.Brazilian_Portuguese:
                    return "Aprenda a usar o Assistente de IA do CYROREX para criar tarefas usando linguagem natural.";
                case LanguageType.Polish:
                    return "Naucz się, jak używać Asystenta AI CYROREX do tworzenia zadań przy użyciu języka naturalnego.";
                default:
                    return "Learn how to use EvraVio AI to create tasks using natural language.";
            }
        }

        /// <summary>
        /// Returns the entry heading for the task/bundle tour. The German form uses the singular
        /// "Paket", while several other German titles use the plural "Pakete".
        /// </summary>
        public static string TaskBundleSystemTitle(LanguageType language)
        {
            switch (language)
            {
                case LanguageType.English_USA:
                case LanguageType.English_GB:
                    return "Task/Bundle System";
                case LanguageType.German:
                    return "Aufgaben/Paket-System";
                case LanguageType.Spanish:
                    return "Sistema de Tareas/Paquetes";
                case LanguageType.French:
                    return "Système Tâches/Lots";
                case LanguageType.Italian:
                    return "Sistema Attività/Pacchetti";
                case LanguageType.Brazilian_Portuguese:
                    return "Sistema de Tarefas/Pacotes";
                case LanguageType.Polish:
                    return "System Zadań/Pakietów";
                default:
                    return "Task/Bundle System";
            }
        }

        /// <summary>
        /// Names three topics for the entry: what tasks and bundles are, how to create them, and
        /// how to share them. Every translation keeps all three.
        /// </summary>
        public static string TaskBundleSystemDescription(LanguageType language)
        {
            switch (language)
            {
                case LanguageType.English_USA:
                case LanguageType.English_GB:
                    return "Learn what Tasks and Bundles are, how to create them, and how to share them with your team.";
                case LanguageType.German:
                    return "Erfahren Sie, was Aufgaben und Pakete sind, wie Sie sie erstellen und mit Ihrem Team teilen.";
                case LanguageType.Spanish:
                    return "Aprende qué son las Tareas y Paquetes, cómo crearlos y cómo compartirlos con tu equipo.";
                case LanguageType.French:
                    return "Découvrez ce que sont les Tâches et les Lots, comment les créer et les partager avec votre équipe.";
                case LanguageType.Italian:
                    return "Scopri cosa sono le Attività e i Pacchetti, come crearli e come condividerli con il tuo team.";
                case LanguageType.Brazilian_Portuguese:
                    return "Aprenda o que são Tarefas e Pacotes, como criá-los e como compartilhá-los com sua equipe.";
                case LanguageType.Polish:
                    return "Dowiedz się, czym są Zadania i Pakiety, jak je tworzyć i udostępniać zespołowi.";
                default:
                    return "Learn what Tasks and Bundles are, how to create them, and how to share them with your team.";
            }
        }

        /// <summary>
        /// Returns the opening heading of the task/bundle tour. It is a longer form of
        /// TaskBundleSystemTitle that adds the word for understanding in each language.
        /// </summary>
        public static string TourUnderstandingSystemTitle(LanguageType language)
        {
            switch (language)
            {
                case LanguageType.English_USA:
                case LanguageType.English_GB:
                    return "Understanding the Task/Bundle System";
                case LanguageType.German:
                    return "Das Aufgaben/Paket-System verstehen";
                case LanguageType.Spanish:
                    return "Entendiendo el Sistema de Tareas/Paquetes";
                case LanguageType.French:
                    return "Comprendre le Système Tâches/Lots";
                case LanguageType.Italian:
                    return "Comprendere il Sistema Attività/Pacchetti";
                case LanguageType.Brazilian_Portuguese:
                    return "Entendendo o Sistema de Tarefas/Pacotes";
                case LanguageType.Polish:
                    return "Zrozumienie Systemu Zadań/Pakietów";
                default:
                    return "Understanding the Task/Bundle System";
            }
        }

        /// <summary>
        /// Returns one sentence naming tasks and bundles as the core building blocks. Each
        /// translation uses the same bundle noun as the rest of its language's texts.
        /// </summary>
        public static string TourUnderstandingSystemDescription(LanguageType language)
        {
            switch (language)
            {
                case LanguageType.English_USA:
                case LanguageType.English_GB:
                    return "Learn about the core building blocks of CYROREX: Tasks and Bundles.";
                case LanguageType.German:
                    return "Erfahren Sie mehr über die Kernbausteine von CYROREX: Aufgaben und Pakete.";
                case LanguageType.Spanish:
                    return "Aprende sobre los componentes fundamentales de CYROREX: Tareas y Paquetes.";
                case LanguageType.French:
                    return "Découvrez les éléments de base de CYROREX: Tâches et Lots.";
                case LanguageType.Italian:
                    return "Scopri i componenti fondamentali di CYROREX: Attività e Pacchetti.";
                case LanguageType.Brazilian_Portuguese:
                    return "Aprenda sobre os componentes básicos do CYROREX: Tarefas e Pacotes.";
                case LanguageType.Polish:
                    return "Poznaj podstawowe elementy CYROREX: Zadania i Pakiety.";
                default:
                    return "Learn about the core building blocks of CYROREX: Tasks and Bundles.";
            }
        }

        /// <summary>
        /// Returns the closing heading of the task/bundle tour. German and French return the same
        /// text as TourFinishTitle, but in separate literals, so editing one does not change the
        /// other.
        /// </summary>
        public static string TourAllSetTitle(LanguageType language)
        {
            switch (language)
            {
                case LanguageType.English_USA:
                case LanguageType.English_GB:
                    return "You're All Set!";
                case LanguageType.German:
                    return "Sie sind bereit!";
                case LanguageType.Spanish:
                    return "¡Todo Listo!";
                case LanguageType.French:
                    return "Vous êtes Prêt!";
                case LanguageType.Italian:
                    return "Tutto Pronto!";
                case LanguageType.Brazilian_Portuguese:
                    return "Tudo Pronto!";
                case LanguageType.Polish:
                    return "Wszystko Gotowe!";
                default:
                    return "You're All Set!";
            }
        }

        /// <summary>
        /// Closes the task/bundle tour by restating three actions: create tasks, combine them into
        /// bundles, and share them. The order is the same in every branch.
        /// </summary>
        public static string TourAllSetDescription(LanguageType language)
        {
            switch (language)
            {
                case LanguageType.English_USA:
                case LanguageType.English_GB:
                    return "Now you understand the Task/Bundle system! Create tasks for individual actions, combine them into bundles for workflows, and share them with your team.";
                case LanguageType.German:
                    return "Jetzt verstehen Sie das Aufgaben/Paket-System! Erstellen Sie Aufgaben für einzelne Aktionen, kombinieren Sie sie zu Paketen für Workflows und teilen Sie sie mit Ihrem Team.";
                case LanguageType.Spanish:
                    return "¡Ahora entiendes el sistema de Tareas/Paquetes! Crea tareas para acciones individuales, combínalas en paquetes para flujos de trabajo y compártelas con tu equipo.";
                case LanguageType.French:
                    return "Maintenant vous comprenez le système Tâches/Lots! Créez des tâches pour des actions individuelles, combinez-les en lots pour des flux de travail et partagez-les avec votre équipe.";
                case LanguageType.Italian:
                    return "Ora comprendi il sistema Attività/Pacchetti! Crea attività per azioni individuali, combinale in pacchetti per i flussi di lavoro e condividile con il tuo team.";
                case LanguageType.Brazilian_Portuguese:
                    return "Agora você entende o sistema de Tarefas/Pacotes! Crie tarefas para ações individuais, combine-as em pacotes para fluxos de trabalho e compartilhe-as com sua equipe.";
                case LanguageType.Polish:
                    return "Teraz rozumiesz system Zadań/Pakietów! Twórz zadania dla pojedynczych akcji, łącz je w pakiety dla przepływów pracy i udostępniaj je swojemu zespołowi.";
                default:
                    // The default repeats the English closing sentence, so an unlisted language
                    // still gets a complete final screen.
                    return "Now you understand the Task/Bundle system! Create tasks for individual actions, combine them into bundles for workflows, and share them with your team.";
            }
        }

        #endregion

        #region New To CYROREX?

        /// <summary>
        /// Like Tourcompleted and TourSkipped, this takes no argument and reads
        /// CYROREXState.Instance.UILanguage when called. It picks up a language change only on the next
        /// call.
        /// </summary>
        public static string NewToCYROREXTourPrompt()
        {
            // CYROREXState.Instance is dereferenced here, so, as in Tourcompleted and TourSkipped,
            // the singleton has to be set up before this prompt is requested. The value of
            // UILanguage at that moment alone picks the branch.
            switch (CYROREXState.Instance.UILanguage)
            {
                case LanguageType.English_USA:
                case LanguageType.English_GB:
                    // The prompt asks the user to click, so whatever displays it is expected to
                    // act as a clickable entry. The English text and the default below are
                    // identical.
                    return "New to CYROREX? Click here to take a tour!";
                case LanguageType.German:
                    return "Neu bei CYROREX? Klicken Sie hier für eine Tour!";
                case LanguageType.Spanish:
                    return "¿Nuevo en CYROREX? ¡Haz clic aquí para hacer la guía!";
                case LanguageType.French:
                    return "Nouveau sur CYROREX? Cliquez ici pour une visite!";
                case LanguageType.Italian:
                    return "Nuovo su CYROREX? Clicca qui per un tour!";
                case LanguageType.Brazilian_Portuguese:
                    return "Novo no CYROREX? Clique aqui para um tour!";
                case LanguageType.Polish:
                    return "Nowy w CYROREX? Kliknij tutaj, aby rozpocząć wycieczkę!";
                default:
                    return "New to CYROREX? Click here to take a tour!";
            }
        }

        #endregion
    }
}
