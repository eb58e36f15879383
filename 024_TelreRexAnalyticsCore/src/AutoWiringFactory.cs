/*
 * Scans all assemblies loaded in the current app domain once, at construction, and maps string
 * keys to types and to delegates that build them. Before the scan it loads each assembly named by
 * NecessaryAssembliesNames that isn't already present. Subclasses decide which types and keys each
 * assembly yields. Each stored delegate calls the supplied resolve function for its constructor's
 * parameters on every CreateInstance call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;

namespace TelreRex.Analytics.Core
{
    public abstract class AutoWiringFactory
    {
        private readonly IReadOnlyDictionary<string, Type> _knownTypes;
        private readonly IReadOnlyDictionary<string, Func<object>> _ctors;

        protected abstract IEnumerable<KeyValuePair<string, Type>> GetTypesFromAssembly(Assembly assembly);

        private Func<Type, object> Resolve { get; }

        /// <summary>
        /// This is read inside the base constructor, before any derived constructor body runs, so
        /// an override can only use state available at that point.
        /// </summary>
        protected virtual string[] NecessaryAssembliesNames => Array.Empty<string>();

        protected AutoWiringFactory(Func<Type, object> resolve)
        {
            Resolve = resolve ?? throw new ArgumentNullException(nameof(resolve));

            var assemblies = AppDomain.CurrentDomain.GetAssemblies();

            foreach (var assemblyName in NecessaryAssembliesNames)
            {
                // A name counts as loaded when some loaded assembly's full name starts with it, so
                // a shorter name also matches a longer one with the same prefix.
                if (assemblies.FirstOrDefault(a => a.FullName.StartsWith(assemblyName)) != null)
                {
                    continue;
                }

                try
                {
                    AppDomain.CurrentDomain.Load(new AssemblyName(assemblyName));
                }
                catch(Exception e)
                {
                    var sb = new StringBuilder();

                    for (Exception inner = e; inner != null; inner = inner.InnerException)
                    {
                        sb.AppendLine(inner.ToString());
                    }

                    // A load failure ends construction with the original exception.
                    throw;
                }

                // Refreshed so the type scan below includes the newly loaded assembly.
                assemblies = AppDomain.CurrentDomain.GetAssemblies();
            }

            // A ReflectionTypeLoadException skips that whole assembly instead of failing
            // construction; ToList forces the query inside the try, so the exception is caught
            // there.
            var allTypes = assemblies.SelectMany(a =>
            {
                try
                {
                    return GetTypesFromAssembly(a).ToList();
                }
                catch (ReflectionTypeLoadException)
                {
                    return new List<KeyValuePair<string, Type>>();
                }
            });

            var knownTypes = new Dictionary<string, Type>();
            var ctors = new Dictionary<string, Func<object>>();

            // A type whose constructor lookup fails, or whose key is already taken, is skipped.
            // Since ctors.Add runs first, a duplicate fails before knownTypes changes, so both
            // dictionaries keep the same keys and the first type seen wins.
            foreach (var type in allTypes)
            {
                try
                {
                    var ctor = FindCtor(type.Value);
                    ctors.Add(type.Key, ctor);
                    knownTypes.Add(type.Key, type.Value);
                }
                catch(Exception)
                {
                    // broken factory
                }
            }

            _knownTypes = knownTypes;
            _ctors = ctors;
        }

        private Func<object> FindCtor(Type type)
        {
            var ctors = type.GetConstructors();

            // Single throws unless there is exactly one public constructor, which drops the type
            // in the loop above.
            var ctor = ctors.Single();
            var ctorParams = ctor.GetParameters();

            var parametersTypes = ctorParams.Select(x => x.ParameterType).ToArray();

            // Parameter types are captured once; each call resolves them in declaration order and
            // invokes the constructor.
            return () =>
            {
                var parameters = parametersTypes.Select(x => Resolve(x)).ToArray();
                return ctor.Invoke(parameters);
            };
        }

        protected object CreateInstance(string key)
        {
            // Throws KeyNotFoundException for an unregistered key, so callers check IsKnown first.
            return _ctors[key]();
        }

        protected bool IsKnown(string key)
        {
            return _knownTypes.ContainsKey(key);
        }

        protected bool TryGetType(string key, out Type type)
        {
            return _knownTypes.TryGetValue(key, out type);
        }
    }
}
