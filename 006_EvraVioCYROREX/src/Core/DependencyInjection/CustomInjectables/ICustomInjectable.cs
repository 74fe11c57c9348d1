using System.Reflection;

namespace EvraVio.CYROREX.Core.DependencyInjection.CustomInjectables
{
    /// <summary>
    /// Implemented by parameter attributes that supply a parameter's value themselves; the injector
    /// asks them before its registry.
    /// </summary>
    public interface ICustomInjectable
    {
        bool TryFillCustomParameter(out object value, ParameterInfo parameter);
    }
}
