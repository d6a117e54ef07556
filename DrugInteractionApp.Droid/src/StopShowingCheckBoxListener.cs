/*
 * Each time the box is ticked or cleared, its state is saved as a boolean in the app's private
 * shared preferences, with the file name and key both read from string resources.
 */
using Android.App;
using Android.Content;
using Android.Widget;
using System;

namespace DrugInteractionApp.Droid
{
    class StopShowingCheckBoxListener : Java.Lang.Object, CompoundButton.IOnCheckedChangeListener
    {
        public void OnCheckedChanged(CompoundButton buttonView, bool isChecked)
        {
            string prefsName = Application.Context.GetString(Resource.String.prefsName);
            using (ISharedPreferences prefs = Application.Context.GetSharedPreferences(prefsName, FileCreationMode.Private))
            {
                using (ISharedPreferencesEditor editor = prefs.Edit())
                {
                    editor.PutBoolean(Application.Context.GetString(Resource.String.keyStopSubscribing), isChecked);
                    // Commit writes synchronously, before the editor and preferences are disposed.
                    editor.Commit();
                }
            }

        }
    }

}
