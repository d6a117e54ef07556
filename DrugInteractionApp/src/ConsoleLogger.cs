/*
 * Abstract logging sink reached through the static Output instance. The subsystem overload passes
 * the enum's name as the tag.
 */
namespace DrugInteractionApp
{
	public abstract class ConsoleLogger
	{
		public static ConsoleLogger Output {
			get;
			set;
		}

		public abstract void Info(string message, string tag = "CynoTo");
		public abstract void Error (string message, string tag = "CynoTo");

		public void Info(string message, SubsystemEnum subsystem)
		{
			Info(message, subsystem.ToString());
		}
	}
}
