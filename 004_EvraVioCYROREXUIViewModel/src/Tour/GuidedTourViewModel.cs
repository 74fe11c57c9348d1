/*
 * Runs a step-by-step guided tour. A caller starts it with a list of steps, then moves forward,
 * back or to an index, and each move that changes the position raises OnTourStateChanged so
 * listeners can refresh. Moving forward off a step can also raise OnTourActionRequested with that
 * step's exit action. Instance lazily creates one shared object, but the public constructor
 * permits others.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace EvraVio.CYROREX.UI.ViewModel.Tour
{
    public class GuidedTourViewModel
    {
        private static GuidedTourViewModel _instance;
        public static GuidedTourViewModel Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new GuidedTourViewModel();
                }
                return _instance;
            }
        }

        public bool IsActive { get; set; }
        public int CurrentStepIndex { get; set; }
        public List<TourStepViewModel> Steps { get; set; }

        public TourStepViewModel CurrentStep
        {
            get
            {
                // Checks the index against both ends, so an empty list or an out-of-range index
                // gives null instead of throwing.
                if (Steps != null && Steps.Count > CurrentStepIndex && CurrentStepIndex >= 0)
                {
                    return Steps[CurrentStepIndex];
                }
                return null;
            }
        }

        public bool IsFirstStep => CurrentStepIndex == 0;
        /// <summary>
        /// With no steps, Count - 1 is -1, so index 0 already counts as last and NextStep does
        /// nothing.
        /// </summary>
        public bool IsLastStep => (Steps == null || CurrentStepIndex >= (Steps.Count - 1));

        public GuidedTourViewModel()
        {
            Steps = new List<TourStepViewModel>();
            IsActive = false;
            CurrentStepIndex = 0;
        }

        public void StartTour(List<TourStepViewModel> steps)
        {
            Steps = steps ?? new List<TourStepViewModel>();
            CurrentStepIndex = 0;
            IsActive = true;
            NotifyStateChanged();
        }

        public void NextStep()
        {
            if (!IsLastStep)
            {
                // Raised before the index moves, so handlers still see the step being left as
                // CurrentStep.
                if (CurrentStep?.ActionOnExit is TourAction exitAction && exitAction != TourAction.None)
                {
                    RequestAction(exitAction);
                }
                
                CurrentStepIndex++;
                NotifyStateChanged();
            }
        }

        public void PreviousStep()
        {
            if (!IsFirstStep)
            {
                CurrentStepIndex--;
                NotifyStateChanged();
            }
        }

        public void GoToStep(int stepIndex)
        {
            // Out-of-range indices are ignored without notification; with 3 steps, GoToStep(3)
            // leaves the position unchanged.
            if (Steps != null && stepIndex >= 0 && stepIndex < Steps.Count)
            {
                CurrentStepIndex = stepIndex;
                NotifyStateChanged();
            }
        }

        public void EndTour()
        {
            IsActive = false;
            CurrentStepIndex = 0;
            NotifyStateChanged();
        }

        public void Reset()
        {
            // Unlike EndTour, this also drops the steps and raises no state-change event.
            IsActive = false;
            CurrentStepIndex = 0;
            Steps = new List<TourStepViewModel>();
        }

        public event Action OnTourStateChanged;
        public event Action<TourAction> OnTourActionRequested;

        public void NotifyStateChanged()
        {
            OnTourStateChanged?.Invoke();
        }

        public void RequestAction(TourAction action)
        {
            OnTourActionRequested?.Invoke(action);
        }
    }
}
