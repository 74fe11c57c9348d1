/*
 * Resolves objects by Type from a registry that is shared process-wide through a singleton. A
 * lookup first tries caller-supplied override objects, then the registry, where a LazyDependency
 * is replaced by its factory's output each time. It then tries the custom strategies and finally
 * falls back to the type's default value. TryFillParameters uses the same lookup to build an
 * argument array for a parameter list, with attribute-provided values taking priority.
 */
using EvraVio.CYROREX.Core.DependencyInjection.CustomInjectables;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;

namespace EvraVio.CYROREX.Core.DependencyInjection
{
    public class DependencyInjector
    {
        public static DependencyInjector Instance { get; } = new DependencyInjector();
        private static Dictionary<Type, object> Registry { get; } = new Dictionary<Type, object>();

        /// <summary>
        /// These are consulted in list order, only after a registry miss. The first strategy
        /// returning Success wins, and its value is returned as-is.
        /// </summary>
        public static List<Func<DependencyInjector, Type, (bool Success, object Value)>> CustomDepedancyAquisitionStrategies { get; private set; } = new List<Func<DependencyInjector, Type, (bool Success, object Value)>>();

        private DependencyInjector() { }

        public object this[Type t]
        {
            get => Get(t);
            set => AddSet(t, value);
        }

        public void AddLazy<T>(Func<object[], T> tLazy) => AddLazy(typeof(T), new LazyDependency(x => tLazy.Invoke(x)));
        public void AddLazy(Type t, LazyDependency tLazy) => AddSet(t, tLazy);
        /// <summary>
        /// Stores the instance under T and, if different, also under its runtime type, because
        /// lookups match the key exactly. Example: AddSet&lt;IService&gt;(new Service()) makes both
        /// IService and Service resolvable.
        /// </summary>
        public void AddSet<T>(T tInstance)
        {
            var tInterface = typeof(T);
            var tType = tInstance.GetType();

            AddSet(tInterface, tInstance);
            if (tInterface == tType)
                return;
            AddSet(tType, tInstance);
        }


        public void AddSet(Type tType, object tInstance)
        {
            lock (Registry)
            {
                // Registering a type again replaces the earlier entry, so the last registration
                // wins.
                if (Registry.ContainsKey(tType))
                    Registry[tType] = tInstance;
                else
                    Registry.Add(tType, tInstance);
            }
        }

        public T Get<T>(params object[] tmpOverrides)
        {
            object ret = Get(typeof(T), tmpOverrides);
            // TryGet already expands registry lazies. This check covers a LazyDependency that came
            // from an override or a custom strategy, and its factory gets the same overrides.
            if (
                ret is LazyDependency lre
            )
                return (T)lre.Factory(tmpOverrides);

            return (T)ret;

        }

        public object Get(Type type, params object[] tmpOverrides)
        {
            object ret;
            TryGet(out ret, type, tmpOverrides);
            return ret;
        }
        public bool TryGet(out object ret, Type type, params object[] tmpOverrides)
        {
            if (tmpOverrides != null && tmpOverrides.Any())
            {
                // The first non-null override whose runtime type is assignable to the requested
                // type wins. Example: asking for IService with overrides ("x", a, b), where a and
                // b implement it, returns a.
                var types = tmpOverrides.Where(x => x != null && type.IsAssignableFrom(x.GetType()));
                if (types.Any())
                {
                    if (types.Skip(1).Any())
                        ret = types.First();
                    else
                        ret = types.Single();
                    return true;
                }
            }

            if (Registry.TryGetValue(type, out ret))
            {
                // The factory runs on every lookup with the caller's overrides, so a lazy entry
                // can build a new object per request.
                if (ret is LazyDependency lre)
                    ret = lre.Factory(tmpOverrides);
                return true;
            }
            foreach (var strat in CustomDepedancyAquisitionStrategies)
            {
                var ob = strat(this, type);
                if (ob.Success)
                {
                    ret = ob.Value;
                    return true;
                }
            }

            // When nothing matches, value types get a default-constructed instance and reference
            // types get null, and false tells the caller no source matched.
            ret = GetDefault(type);
            return false;
        }

        private bool TryFillCustomParameter(out object value, ParameterInfo parameter)
        {
            foreach (var attrib in parameter.GetCustomAttributes().Where(x => x is ICustomInjectable).Cast<ICustomInjectable>())
            {
                if (attrib.TryFillCustomParameter(out value, parameter))
                    return true;
            }
            value = null;
            return false;
        }
        /// <summary>
        /// Fills each parameter from the first source that succeeds: an ICustomInjectable
        /// attribute, then the lookup, then the declared default, then the type default if the
        /// parameter is optional. A required parameter with none of these returns false, leaving
        /// later slots null.
        /// </summary>
        private bool TryFillParameters(out object[] values, ParameterInfo[] parameters, params object[] tmpOverrides)
        {
            values = new object[parameters.Length];

            for (int i = 0; i < parameters.Length; i++)
            {
                if (TryFillCustomParameter(out var value, parameters[i]))
                {
                    values[i] = value;
                    continue;
                }

                if (TryGet(out var ret, parameters[i].ParameterType, tmpOverrides))
                {
                    values[i] = ret;
                    continue;
                }

                if (parameters[i].HasDefaultValue)
                {
                    values[i] = parameters[i].DefaultValue;
                    continue;
                }

                if (!parameters[i].IsOptional)
                    return false;

                values[i] = GetDefault(parameters[i].ParameterType);
            }
            return true;
        }

        public object GetDefault<T>()
        {
            return GetDefault(typeof(T));
        }

        public object GetDefault(Type type)
        {
            if (type.IsValueType)
                return Activator.CreateInstance(type);
            else
                return null;
        }
    }
}
