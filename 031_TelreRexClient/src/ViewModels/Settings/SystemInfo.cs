/*
 * Holds a snapshot of the machine's hardware and OS details and renders it as one plain-text
 * report. SystemInfo.GetAllText writes a fixed product header with the build version and process
 * bitness. It then writes the OS, CPU, each GPU, each network adapter and memory sections in that
 * order, each produced by that part's GetAllInformation. The labels are fixed Russian text, and
 * values are inserted as given, so a null string property prints as empty.
 */
using System.Collections.Generic;
using System.Text;
using TelreRex.Client.Localization;

namespace TelreRex.Client.ViewModels.Settings
{
    public class SystemInfo
    {
        public IReadOnlyList<GPUInfo> GPUInfo { get; set; }
        public CPUInfo CPUInfo { get; set; }
        public WindowsInfo WindowsInfo { get; set; }
        public IReadOnlyList<EthernetInfo> EthernetInfo { get; set; }
        public MemoryInfo MemoryInfo { get; set; }

        /// <summary>
        /// Reads the product version from the file of the executing assembly and appends "(x64)" or
        /// "(x86)" according to the bitness of the process, not the OS.
        /// </summary>
        private static string GetInfoVersion()
        {
            var assemblyInfo = System.Diagnostics.FileVersionInfo.GetVersionInfo(
                System.Reflection.Assembly.GetExecutingAssembly().Location);
            string processType = System.Environment.Is64BitProcess ? "(x64)" : "(x86)";

            return $"{assemblyInfo.ProductVersion} {processType}";
        }

        /// <summary>
        /// All five properties must be set: a null one throws NullReferenceException, while an
        /// empty list just leaves a section with only its heading. Each part's text already ends in
        /// a newline, so AppendLine leaves a blank line after every section.
        /// </summary>
        public string GetAllText()
        {
            StringBuilder builder = new StringBuilder();

            builder.AppendLine($"Domination {Global.Language.Version} 2.20");
            builder.AppendLine($"Domination Сборка {GetInfoVersion()}");

            builder.AppendLine();

            builder.AppendLine(WindowsInfo.GetAllInformation());

            builder.AppendLine(CPUInfo.GetAllInformation());

            builder.AppendLine("Графические адаптеры:");
            foreach (var gpuInfo in GPUInfo)
            {
                builder.AppendLine(gpuInfo.GetAllInformation());
            }

            builder.AppendLine("Сетевые адаптеры:");
            foreach (var etherInfo in EthernetInfo)
            {
                builder.AppendLine(etherInfo.GetAllInformation());
            }

            builder.AppendLine("Оперативная память:");
            builder.AppendLine(MemoryInfo.GetAllInformation());

            return builder.ToString();
        }
    }

    public class MemoryInfo
    {
        public string Capacity { get; set; }
        public string EngagedCapacity { get; set; }

        /// <summary>
        /// Capacity values are strings and are printed without unit conversion.
        /// </summary>
        public string GetAllInformation()
        {
            StringBuilder builder = new StringBuilder();

            builder.AppendLine($"Общий объем: {Capacity}");
            builder.AppendLine($"Занято памяти: {EngagedCapacity}");

            return builder.ToString();
        }
    }

    public class GPUInfo
    {
        public string Name { get; set; }
        public string Capacity { get; set; }
        public string Status { get; set; }
        public string DriverVersion { get; set; }
        public string AdapterType { get; set; }

        /// <summary>
        /// Prints the name on its own unlabeled line, followed by four labeled lines.
        /// </summary>
        public string GetAllInformation()
        {
            StringBuilder builder = new StringBuilder();

            builder.AppendLine($"{Name}");
            builder.AppendLine($"Состояние: {Status}");
            builder.AppendLine($"Память: {Capacity}");
            builder.AppendLine($"Тип адаптера: {AdapterType}");
            builder.AppendLine($"Версия драйвера: {DriverVersion}");

            return builder.ToString();
        }
    }

    public class CPUInfo
    {
        public string Name { get; set; }
        public int NumberOfCores { get; set; }
        public int NumberOfProcessors { get; set; }

        /// <summary>
        /// NumberOfProcessors is printed as the logical-processor count and NumberOfCores as the
        /// core count.
        /// </summary>
        public string GetAllInformation()
        {
            StringBuilder builder = new StringBuilder();

            builder.AppendLine($"Процессор: {Name}");
            builder.AppendLine($"Кол-во логических процессоров: {NumberOfProcessors}");
            builder.AppendLine($"Кол-во ядер: {NumberOfCores}");

            return builder.ToString();
        }
    }

    public class WindowsInfo
    {
        public string Caption { get; set; }
        public string Version { get; set; }
        public string VersionCore { get; set; }
        public string Architecture { get; set; }

        /// <summary>
        /// Architecture is printed under the bitness label as given.
        /// </summary>
        public string GetAllInformation()
        {
            StringBuilder builder = new StringBuilder();

            builder.AppendLine($"OC: {Caption}");
            builder.AppendLine($"Версия: {Version}");
            builder.AppendLine($"Версия ядра: {VersionCore}");
            builder.AppendLine($"Битность: {Architecture}");

            return builder.ToString();
        }
    }

    public class EthernetInfo
    {
        public string Name { get; set; }
        public string IP { get; set; }
        public string Mask { get; set; }
        public string Gateway { get; set; }
        public string Speed { get; set; }
        public string Type { get; set; }
        /// <summary>
        /// Prints the adapter name unlabeled, then type, IP, mask, gateway and speed, one per line.
        /// </summary>
        public string GetAllInformation()
        {
            StringBuilder builder = new StringBuilder();

            builder.AppendLine($"{Name}");
            builder.AppendLine($"Тип сети: {Type}");
            builder.AppendLine($"IP: {IP}");
            builder.AppendLine($"Маска сети: {Mask}");
            builder.AppendLine($"Шлюз: {Gateway}");
            builder.AppendLine($"Скорость: {Speed}");

            return builder.ToString();
        }
    }
}
