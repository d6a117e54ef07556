using System.Reflection;
using PhoneNumberUtility;

namespace DrugInteractionApp.Droid.PhoneNumberDroid
{
    /// <summary>
    /// Gives PhoneNumberUtility its texts from the app's string resources, looked up by resource name.
    /// </summary>
    public class AndroidResourceProvider : ResourceProvider
    {
        public static void SetAsProvider()
        {
            Current = new AndroidResourceProvider();
        }

        public override string GetString(string name)
        {
            FieldInfo field = typeof(Resource.String).GetField(name);
            return field == null ? null : Android.App.Application.Context.GetString((int)field.GetValue(null));
        }
    }
}
