/// <summary>
/// One entry of the recipes tab's job list: the main job or a batch job, shown by its name.
/// </summary>
internal class JobItem
{
    public JobItem(string jobDisplayText)
    {
        JobDisplayText = jobDisplayText;
    }

    public string JobDisplayText { get; set; }
}
