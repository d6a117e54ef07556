namespace PhoneNumberUtility
{
	/// <summary>
	/// Gives the texts the library shows by name; a platform sets its own as Current, and a name it
	/// does not hold gives null.
	/// </summary>
	public abstract class ResourceProvider
	{
		public static ResourceProvider Current { get; protected set; }

		public abstract string GetString(string name);
	}
}
