namespace DrugInteractionApp
{
	/// <summary>
	/// The part of the app a log line comes from; its name is the log tag.
	/// </summary>
	public enum SubsystemEnum
	{
		CynoTo
	}
}
