using System.IO;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Support.V4.View;
using Android.Views;
using Android.Widget;
using DrugInteractionApp.DAL;
using DrugInteractionApp.ViewModel;

namespace DrugInteractionApp.Droid.ExtensionMethod
{
    /// <summary>
    /// Helpers the screens call on Android types: download state, pager tabs and the ads.
    /// </summary>
    public static class ExtensionMethods
    {
        /// <summary>
        /// The state of a download, or null when the download manager holds no such download; localFilePath is
        /// the file the download is written to.
        /// </summary>
        public static DownloadStatus? GetDownloadStatus(this DownloadManager downloadManager, long downloadId, out string localFilePath)
        {
            localFilePath = null;
            using (DownloadManager.Query query = new DownloadManager.Query())
            {
                query.SetFilterById(downloadId);
                using (var cursor = downloadManager.InvokeQuery(query))
                {
                    if (cursor == null || !cursor.MoveToFirst())
                    {
                        return null;
                    }
                    string localUri = cursor.GetString(cursor.GetColumnIndex("local_uri"));
                    if (!string.IsNullOrEmpty(localUri))
                    {
                        localFilePath = new System.Uri(localUri).LocalPath;
                    }
                    return (DownloadStatus)cursor.GetInt(cursor.GetColumnIndex("status"));
                }
            }
        }

        /// <summary>
        /// A new action bar tab with the given text; selecting it shows the page at the tab's position.
        /// </summary>
        public static ActionBar.Tab GetViewPageTab(this ViewPager viewPager, ActionBar actionBar, string text, Context context)
        {
            ActionBar.Tab tab = actionBar.NewTab();
            tab.SetText(text);
            tab.TabSelected += (sender, e) =>
            {
                viewPager.CurrentItem = tab.Position;
            };
            return tab;
        }

        /// <summary>
        /// Shows the bottom ad from the downloaded ads, or hides the view when there is none.
        /// </summary>
        public static void SetBottomAd(this ImageView imageView, Context context = null)
        {
            context = context ?? Application.Context;
            AdViewModel ad = AdViewModel.GetBottomAd();
            Bitmap bitmap = null;
            if (ad != null)
            {
                string adFile = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(Database.FilePath), context.GetString(Resource.String.ads_root_dir_name), ad.FileName);
                if (File.Exists(adFile))
                {
                    bitmap = BitmapFactory.DecodeFile(adFile);
                }
            }
            if (bitmap != null)
            {
                imageView.SetImageBitmap(bitmap);
                imageView.Visibility = ViewStates.Visible;
            }
            else
            {
                imageView.Visibility = ViewStates.Gone;
            }
        }

        /// <summary>
        /// Adds the bottom ad below the list's rows.
        /// </summary>
        public static void SetBottomAd(this ListView listView, LayoutInflater inflater)
        {
            View footer = inflater.Inflate(Resource.Layout.NavigateButton, null);
            footer.FindViewById<ImageView>(Resource.Id.imgBtnVideoStart).SetBottomAd();
            listView.AddFooterView(footer);
        }

        /// <summary>
        /// The height at which the image fills the screen's width, at least 1 pixel.
        /// </summary>
        public static int GetHeightForDevice(this Bitmap bitmap, Context context)
        {
            int screenWidth = context.Resources.DisplayMetrics.WidthPixels;
            return System.Math.Max(1, (int)((long)screenWidth * bitmap.Height / System.Math.Max(1, bitmap.Width)));
        }
    }
}
