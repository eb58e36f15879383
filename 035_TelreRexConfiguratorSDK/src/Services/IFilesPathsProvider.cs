/*
 * Supplies SessionFullPath, the full path used for the session.
 */
namespace TelreRex.Configurator.SDK.Services;

public interface IFilesPathsProvider
    {
        string SessionFullPath { get; }
    }
