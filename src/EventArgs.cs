/// <summary>
/// Carries no data. Empty is a single shared instance for events without data.
/// </summary>
public class EventArgs {
	public static readonly EventArgs Empty = new EventArgs();
}
