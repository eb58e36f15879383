/*
 * Describes the person-checkpoint widget kind to the host: its display name, description, tag,
 * widget type and icon name. CreateWidget returns a new widget carrying the constructor defaults.
 */
using System;
using TelreRex.Client.SDK;

namespace TelreRex.PersonCheckpoint.Core;

public class PersonCheckpointWidgetDescriptor : WidgetDescriptor
{
    public PersonCheckpointWidgetDescriptor()
        : base("Контроль соблюдения режима", "Виджет контроля соблюдения режима", "person_сheckpoint")
    {
    }

    public override Type WidgetType { get; } = typeof(PersonCheckpointWidget);
    public override string IconName { get; } = "TelreRex.PersonCheckpointWidget";
    
    public override Widget CreateWidget() => new PersonCheckpointWidget();
}
