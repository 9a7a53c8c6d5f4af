using System;
using System.Collections.Generic;
using System.Reflection;

namespace Mimenia.SDK.Tools
{
    /// <summary>
    /// What reflection tells about a script type: its subtypes in the loaded assemblies.
    /// </summary>
    public class ScriptInfo
    {
        private static readonly Dictionary<KeyValuePair<Type, bool>, ScriptInfo> cache = new Dictionary<KeyValuePair<Type, bool>, ScriptInfo>();

        /// <summary>
        /// Every type that derives from (or implements) the type, without the type itself; abstract ones only if asked.
        /// </summary>
        public readonly List<Type> Subtypes = new List<Type>();

        private ScriptInfo(Type _type, bool _withAbstract)
        {
            string home = _type.Assembly.GetName().Name;
            foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                // Only the type's own assembly and those built against it can hold subtypes.
                if (assembly != _type.Assembly && Array.TrueForAll(assembly.GetReferencedAssemblies(), a => a.Name != home))
                    continue;
                Type[] types;
                try
                {
                    types = assembly.GetTypes();
                }
                catch (ReflectionTypeLoadException e)
                {
                    types = e.Types;
                }
                foreach (Type t in types)
                    if (t != null && t != _type && _type.IsAssignableFrom(t) && (_withAbstract || !t.IsAbstract))
                        Subtypes.Add(t);
            }
        }

        public static ScriptInfo Get(Type _type, bool _withAbstract)
        {
            var key = new KeyValuePair<Type, bool>(_type, _withAbstract);
            ScriptInfo info;
            if (!cache.TryGetValue(key, out info))
                cache[key] = info = new ScriptInfo(_type, _withAbstract);
            return info;
        }
    }
}
