namespace ConfigGUI.ViewModel;

public interface IRestoreStatus
{
    string Message { get; set; }
}
