using System.Windows.Controls;

namespace TelreRex.EventFeed;

/// <summary>
/// Логика взаимодействия для FaceRecognitionHeaderView.xaml
/// </summary>
public partial class FaceRecognitionHeaderView : UserControl
{
    /// <summary>
    /// Header view for the face recognition view model, registered in FaceRecognitionPlugin.
    /// </summary>
    public FaceRecognitionHeaderView()
    {
        InitializeComponent();
    }
}
