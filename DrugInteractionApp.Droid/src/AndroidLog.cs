namespace DrugInteractionApp.Droid
{
    /// <summary>
    /// The core's log output on Android: every message goes to the Android log under its tag.
    /// </summary>
    public class AndroidLog : ConsoleLogger
    {
        public override void Info(string message, string tag = "CynoTo")
        {
            Android.Util.Log.Info(tag, message);
        }

        public override void Error(string message, string tag = "CynoTo")
        {
            Android.Util.Log.Error(tag, message);
        }
    }
}
