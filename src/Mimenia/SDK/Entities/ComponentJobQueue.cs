namespace Mimenia.SDK.Entities
{
    /// <summary>
    /// Production queue: jobs run one after another and leave drops to be claimed.
    /// </summary>
    public class ComponentJobQueue : ComponentBase<ComponentJobQueueSettings, ComponentJobQueueData>
    {
        public override string NameShort() => "JOB";

        public override string NameFull() => "Job queue";
    }
}
