/*
 * An automation action that carries an ID and a Name, with no behavior here.
 */
namespace TelreRex.Analytics.Core
{
    public class RaiseEventAction : IAutomationAction
    {
        public int ID { get; set; }

        public string Name { get; set; }
    }
}
