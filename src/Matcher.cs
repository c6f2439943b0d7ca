/// <summary>
/// Tag of the log lines about matching the runner's body to targets.
/// </summary>
public class Matcher
{
}
