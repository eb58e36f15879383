// Stands in for Catel's Catel.IoC.RegistrationType.
namespace Catel.IoC;

public enum RegistrationType
{
    Singleton,
    Transient
}
