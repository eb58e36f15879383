/*
 * Describes the QR-code widget: its type, Material icon name, Russian display name and
 * description, the key "QrCode", and a factory that returns a new QrCodeWidget.
 */
using TelreRex.Client.SDK;
using System;

namespace TelreRex.EventFeed
{
    public class QrCodeWidgetDescriptor : WidgetDescriptor
    {
        public override Type WidgetType { get; } = typeof(QrCodeWidget);

        public override string IconName { get; } = "Material.Qrcode";

        public QrCodeWidgetDescriptor() : base("Распознавание QR-кодов", "Виджет распознавания QR-кодов", "QrCode")
        {
        }

        public override Widget CreateWidget()
        {
            return new QrCodeWidget();
        }
    }
}
