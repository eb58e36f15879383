/*
 * Immutable record holding a camera's address, port, user name and password.
 */
namespace ConfigGUI.Model.Video;

public record CameraConnectionSettings(string Address, int Port, string UserName, string Password);
