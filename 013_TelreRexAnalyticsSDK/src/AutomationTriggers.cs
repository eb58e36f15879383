/*
 * Declares automation rule parts as plain data types: one action that names an event to raise by
 * ID and Name, and a family of triggers that each name one condition, such as a person, a group, a
 * line, an area or a car. No JSON attributes are present, so Json.NET uses the property names as
 * keys. The abstract bases have protected constructors, so only subclasses are created.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace TelreRex.Analytics.SDK
{
    public abstract class AutomationAction
    {
        protected AutomationAction() { }
    }

    public class RaiseEventAction : AutomationAction
    {
        public int ID { get; set; }

        public string Name { get; set; }
    }

    public abstract class AutomationTrigger
    {
        protected AutomationTrigger() { }
    }

    public class PersonTrigger : AutomationTrigger
    {
        public string PersonID { get; set; }
    }

    public abstract class PersonGroupTriggerBase : AutomationTrigger
    {
        public string GroupID { get; set; }
    }

    /// <summary>
    /// Shares GroupID with ExcludePersonGroupTrigger through the base; only the concrete type
    /// distinguishes including a group from excluding it.
    /// </summary>
    public class PersonGroupTrigger : PersonGroupTriggerBase
    {
    }

    public class ExcludePersonGroupTrigger : PersonGroupTriggerBase
    {
    }
    
    public class ExcludePersonGroupsTrigger : AutomationTrigger
    {
        public IReadOnlyList<string> Groups { get; set; }
    }  

    public class NotRecognizedPersonTrigger : AutomationTrigger
    {
    }

    /// <summary>
    /// The In and Out crossings carry the same LineID and the direction lives only in the type; the
    /// intrusion pair below follows the same pattern with AreaID.
    /// </summary>
    public class LineCrossedInTrigger : AutomationTrigger
    {
        public int LineID { get; set; }
    }

    public class LineCrossedOutTrigger : AutomationTrigger
    {
        public int LineID { get; set; }
    }

    public class IntrusionEnteredTrigger : AutomationTrigger
    {
        public int AreaID { get; set; }
    }

    public class IntrusionExitedTrigger : AutomationTrigger
    {
        public int AreaID { get; set; }
    }

    public class FaceDetectedTrigger : AutomationTrigger
    {
    }

    public class FakeFaceDetectedTrigger : AutomationTrigger
    {
    }

    public class HumanDetectedTrigger : AutomationTrigger
    {
    }

    public class CarTrigger : DirectionTrigger
    {
        public string Number { get; set; }
    }

    public class CarGroupTrigger : DirectionTrigger
    {
        public string GroupID { get; set; }
    }
}
