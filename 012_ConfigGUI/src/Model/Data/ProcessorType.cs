/*
 * Processor used for analysis, either CPU or GPU through CUDA, with display labels.
 */
using System.ComponentModel;

namespace ConfigGUI.Model.Data;

public enum ProcessorType
{
    [Description("CPU")]
    CPU,
    [Description("GPU CUDA")]
    GPUCUDA
}
