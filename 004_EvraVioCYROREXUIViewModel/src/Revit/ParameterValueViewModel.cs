/*
 * Pairs a parameter with an element so the pair can act as one key. Two pairs are equal when their
 * parameters share a ParameterId and their elements are equal by ElementViewModel.Equals. The hash
 * mixes both ids, and ToString gives an empty string.
 */
using System;
using EvraVio.CYROREX.UI.ViewModel.Revit.Elements;
using EvraVio.CYROREX.UI.ViewModel.State;

namespace EvraVio.CYROREX.UI.ViewModel.Revit
{
    public class ParameterValueViewModel
    {
        public ParameterViewModel Parameter { get; }

        public ElementViewModel Element { get; }

        public ParameterValueViewModel(ParameterViewModel parameter, ElementViewModel element)
        {
            Parameter = parameter;
            Element = element;
        }

        public override string ToString()
        {
            return "";
        }

        public override bool Equals(object obj)
        {
            var p = obj as ParameterValueViewModel;
            return p != null && p.Parameter.Equals(Parameter) && p.Element.Equals(Element);
        }

        public override int GetHashCode()
        {
            // The ids are weighted differently so swapped values rarely collide. For example,
            // ParameterId 2 and ElementId 3 give 17*2 + 31*3 = 127, while ParameterId 3 and
            // ElementId 2 give 113. Both Parameter and Element must be non-null here and in
            // Equals.
            return 17 * Parameter.ParameterId + 31 * Element.ElementId;
        }
    }
}
