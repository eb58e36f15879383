// Stands in for Catel's Catel.Data.INotifyDataWarningInfo.
using System;
using System.Collections;
using System.ComponentModel;

namespace Catel.Data;

public interface INotifyDataWarningInfo
{
    bool HasWarnings { get; }

    event EventHandler<DataErrorsChangedEventArgs> WarningsChanged;

    IEnumerable GetWarnings(string propertyName);
}
