namespace ConfigGUI.ViewModel;

public interface IDeleteStatus
{
    string Message { get; set; }
}
