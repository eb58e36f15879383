/*
 * Records which analytics modules are active for one video cell, storing them as module-name
 * strings that DataContract serialization can persist. Add, Remove and Contains convert a module
 * to its name through AnalyticsModulesTypesConverter, and GetModules converts the names back.
 */
using TelreRex.Client.SDK;
using TelreRex.ClientCore.Helpers;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace TelreRex.ClientCore.Models
{
    [DataContract(Namespace = "")]
    public class VideoCellActiveDetector
    {
        [DataMember(Name = nameof(CellID))]
        public string CellID { get; private set; }

        /// <summary>
        /// DataMember works on private members, so this list is serialized even though callers
        /// reach it only through the methods.
        /// </summary>
        [DataMember(Name = nameof(Modules))]
        private List<string> Modules { get; set; }

        public int Count => Modules.Count;

        public VideoCellActiveDetector(string cellID)
        {
            this.CellID = cellID;
            Modules = new List<string>();
        }

        public void RemoveModule(AnalyticsModule module)
        {
            Modules.Remove(AnalyticsModulesTypesConverter.ToModuleName(module));
        }

        public void AddModule(AnalyticsModule module)
        {
            // Duplicates are not checked: a module added twice counts twice in Count, and it must
            // be removed twice, because List.Remove drops one occurrence.
            Modules.Add(AnalyticsModulesTypesConverter.ToModuleName(module));
        }

        public bool Contains(AnalyticsModule module)
        {
            return Modules.Contains(AnalyticsModulesTypesConverter.ToModuleName(module));
        }
        public IReadOnlyList<AnalyticsModule> GetModules()
        {
            return Modules.Select(AnalyticsModulesTypesConverter.ToModuleType).ToList();
        }
    }
}
