/*
 * Wraps a factory that DependencyInjector calls on each lookup with that lookup's overrides. The
 * parameterless form ignores them, and the implicit conversions let plain delegates be registered.
 */
using System;

namespace EvraVio.CYROREX.Core.DependencyInjection
{
    public readonly struct LazyDependency
    {
        public Func<object[], object> Factory { get; }

        public LazyDependency(Func<object[], object> factory) => Factory = factory;
        public LazyDependency(Func<object> factory) : this(x => factory()) { }


        public static implicit operator LazyDependency(Func<object> fnc) => new LazyDependency(fnc);
        public static implicit operator LazyDependency(Func<object[], object> fnc) => new LazyDependency(fnc);
    }
}
