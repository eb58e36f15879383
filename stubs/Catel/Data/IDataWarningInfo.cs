// Stands in for Catel's Catel.Data.IDataWarningInfo.
namespace Catel.Data;

public interface IDataWarningInfo
{
    string Warning { get; }

    string this[string columnName] { get; }
}
