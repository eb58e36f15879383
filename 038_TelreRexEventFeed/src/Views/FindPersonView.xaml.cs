using System.Windows;
using TelreRex.EventFeed.FaceRecognition.Helpers;

namespace TelreRex.EventFeed.Views;

/// <summary>
/// Логика взаимодействия для FindPersonView.xaml
/// </summary>
public partial class FindPersonView : IFaceViewIdentifier
{
    /// <summary>
    /// Carries IFaceViewIdentifier but defines no members of its own.
    /// </summary>
    public FindPersonView()
    {
        InitializeComponent();
    }
}
