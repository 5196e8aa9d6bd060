// Stand-in for the maker's library Distrib.Model.Common (not available): localized strings from
// the Strings resources of the registered assemblies.
using System.Collections.Concurrent;
using System.Reflection;
using System.Resources;

namespace Ralvenor.Localization
{
    /// <summary>
    /// Looks a key up as "scope_key" in the Strings resources of the owner's assembly, or of the
    /// assembly a registered pair maps it to; a missing string gives the key itself.
    /// </summary>
    public class Localizer
    {
        public static Localizer Instance { get; } = new Localizer();

        private readonly ConcurrentDictionary<string, Assembly> _assemblies = new ConcurrentDictionary<string, Assembly>();
        private readonly ConcurrentDictionary<string, string> _pairs = new ConcurrentDictionary<string, string>();
        private readonly ConcurrentDictionary<string, ResourceManager> _resourceManagers = new ConcurrentDictionary<string, ResourceManager>();

        public void AddAssemblies(IEnumerable<Assembly> assemblies, IEnumerable<KeyValuePair<string, string>> pairs)
        {
            foreach (Assembly assembly in assemblies)
                _assemblies[assembly.GetName().Name] = assembly;
            foreach (KeyValuePair<string, string> pair in pairs)
                _pairs[pair.Key] = pair.Value;
        }

        public string GetValue(object owner, string scope, string key)
        {
            string assemblyName = owner.GetType().Assembly.GetName().Name;
            if (!_assemblies.ContainsKey(assemblyName))
                return key;
            if (_pairs.TryGetValue(assemblyName, out string target))
                assemblyName = target;

            ResourceManager resourceManager = _resourceManagers.GetOrAdd(assemblyName, name =>
            {
                Assembly assembly = Assembly.Load(name);
                string resourceName = assembly.GetManifestResourceNames().FirstOrDefault(m => m.EndsWith(".Strings.resources"));
                return resourceName == null ? null : new ResourceManager(resourceName[..^".resources".Length], assembly);
            });
            return resourceManager?.GetString(scope + "_" + key) ?? key;
        }
    }
}
