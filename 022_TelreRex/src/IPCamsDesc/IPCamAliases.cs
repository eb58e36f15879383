/*
 * Keeps a process-wide map from alias model types to the model each one stands for, so that
 * different model types can be compared as the same camera.
 */
using System.Collections.Generic;

namespace TelreRex.IPCamsDesc
{
    internal static class IPCamAliases
    {
        private static Dictionary<IPCamModelType, IPCamModelType> autonyms = new Dictionary<IPCamModelType, IPCamModelType>();

        public static bool HasAutonym(IPCamModelType model)
        {
            return autonyms.ContainsKey(model);
        }

        public static IPCamModelType? GetAutonym(IPCamModelType model)
        {
            return !autonyms.TryGetValue(model, out IPCamModelType value) ? null : value;
        }

        /// <summary>
        /// A type with no entry stands for itself. Only one level is resolved: if A is an alias of
        /// B and B is an alias of C, A resolves to B, not to C.
        /// </summary>
        public static bool AliasesEqual(this IPCamModelType model1, IPCamModelType model2)
        {
            var autonym1 = GetAutonym(model1) ?? model1;
            var autonym2 = GetAutonym(model2) ?? model2;
            return autonym1 == autonym2;
        }

        public static void AddAlias(IPCamModelType @alias, IPCamModelType autonym)
        {
            // Registering an alias again replaces its earlier target.
            autonyms[alias] = autonym;
        }
    }
}
