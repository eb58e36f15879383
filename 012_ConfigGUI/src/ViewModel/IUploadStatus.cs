/*
 * Upload result that carries a settable message text.
 */
namespace ConfigGUI.ViewModel;

public interface IUploadStatus
{
    string Message { get; set; }
}
