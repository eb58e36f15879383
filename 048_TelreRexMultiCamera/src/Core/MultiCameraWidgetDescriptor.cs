/*
 * Describes the multi-camera counting widget to the host: its widget type, icon name, Russian
 * display name and description, and a lowercased identifier ("multicamera"). CreateWidget returns
 * a fresh widget that holds its constructor defaults.
 */
using TelreRex.Client.SDK;
using System;

namespace TelreRex.MultiCamera.Core
{
    public class MultiCameraWidgetDescriptor : WidgetDescriptor
    {
        public override Type WidgetType { get; } = typeof(MultiCameraWidget);

        public override string IconName { get; } = "TelreRex.ClassCountingWidget";

        public MultiCameraWidgetDescriptor() : base
            (
                "Мультикамерный подсчет объектов",
                "Виджет мультикамерного подсчета объектов",
                nameof(MultiCamera).ToLower()
            )
        {
        }

        public override Widget CreateWidget() => new MultiCameraWidget();
    }
}
