using TelreRex.EventFeed.FaceRecognition.Helpers;

namespace TelreRex.EventFeed.Views;

/// <summary>
/// Логика взаимодействия для FaceRecognitionView.xaml
/// </summary>
public partial class FaceRecognitionView : IFaceViewIdentifier
{
    /// <summary>
    /// Carries IFaceViewIdentifier but defines no members of its own.
    /// </summary>
    public FaceRecognitionView()
    {
        InitializeComponent();
    }
}
