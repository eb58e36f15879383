namespace TelreRex.EventHandling.Views;

public partial class CaptureEnterpriseView
{
    public CaptureEnterpriseView()
    {
        InitializeComponent();
    }
}
