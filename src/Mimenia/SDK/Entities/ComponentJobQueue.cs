/*
 * Declares a component with short name JOB and full name Job Queue, marked PerSecond; its
 * behaviour comes from ComponentBase.
 */
namespace Mimenia.SDK.Entities
{
    [ComponentUpdate(UpdateEvent.PerSecond)]
    public class ComponentJobQueue : ComponentBase<ComponentJobQueueSettings, ComponentJobQueueData>
    {
        public override string NameShort()
        {
            return "JOB";
        }

        public override string NameFull()
        {
            return "Job Queue";
        }
    }
}
