/*
 * Describes the face-recognition widget to the client with a title, a description, the key string
 * "FaceRecognition", an icon name and a factory that returns a new FaceRecognitionWidget.
 */
using TelreRex.Client.SDK;

namespace TelreRex.EventFeed;

public class FaceRecognitionWidgetDescriptor : WidgetDescriptor
{
    public override Type WidgetType { get; } = typeof(FaceRecognitionWidget);

    public override string IconName { get; } = "Material.CardAccountDetails";

    public FaceRecognitionWidgetDescriptor() : base("Распознавание лиц", "Виджет распознавание лиц", "FaceRecognition")
    {
    }

    public override Widget CreateWidget()
    {
        return new FaceRecognitionWidget();
    }
}
