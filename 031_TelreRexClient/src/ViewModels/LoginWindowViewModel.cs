/*
 * Catel view model that adds no properties, commands or logic to its base.
 */
using Catel.MVVM;

namespace TelreRex.Client.ViewModels
{
    public class LoginWindowViewModel : ViewModelBase
    {
        public LoginWindowViewModel()
        {
        }
    }
}
