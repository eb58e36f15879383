// Stands in for Catel's Catel.MVVM.Converters.IValueConverter.
namespace Catel.MVVM.Converters;

public interface IValueConverter : System.Windows.Data.IValueConverter
{
}
