// Stands in for Catel's Catel.Collections.SuspensionMode.
namespace Catel.Collections;

public enum SuspensionMode
{
    Adding
}
