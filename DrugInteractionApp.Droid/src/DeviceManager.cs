/*
 * Gathers device identity and diagnostic text on Android and implements
 * INetworkCredentialsProvider, with no stored state: each member queries the system afresh.
 * DeviceInfo joins the private helpers into one multi-line report of make, model, OS level, HTTP
 * user agent, memory and storage. The memory and storage helpers catch every exception and fall
 * back to fixed failure messages, so a failed read shows up in the text rather than as an error.
 * GetHttpHandler builds a new handler on each call.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Provider;
using Android.Telephony;
using DrugInteractionApp;
using DrugInteractionApp.WebAPIManager;
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;

namespace DrugInteractionApp.Droid
{
    /// <summary>
    /// Device manager.
    /// </summary>
    class DeviceManager : INetworkCredentialsProvider
    {
        /// <summary>
        /// Gets the device id.
        /// </summary>
        /// <returns>The device id.</returns>
		public string GetDeviceId()
        {
            // An empty string is returned when the telephony service is unavailable.
            TelephonyManager mTelephonyMgr = Application.Context.GetSystemService(Context.TelephonyService) as TelephonyManager;
            string ID = "";
            if (null != mTelephonyMgr)
            {
                // From Android 10 (Q) ordinary apps can no longer read the hardware device id, so
                // the per-device Secure.AndroidId setting is used instead.
                if (Build.VERSION.SdkInt >= BuildVersionCodes.Q)
                {
                    ID = Android.Provider.Settings.Secure.GetString(Android.App.Application.Context.ContentResolver, Android.Provider.Settings.Secure.AndroidId);
                }
                else
                {
                    ID = mTelephonyMgr.DeviceId;
                }
            }

            return ID;
        }


        /// <summary>
        /// Gets the Sim serial number
        /// </summary>
        /// <value>The Sim Serial Number</value>
        public string SimSerialNumber
        {
            get
            {
                try
                {
                    TelephonyManager mTelephonyMgr = Application.Context.GetSystemService(Context.TelephonyService) as TelephonyManager;
                    // A missing telephony service raises a NullReferenceException here; that and
                    // any Java or permission error become an empty string.
                    return mTelephonyMgr.SimSerialNumber;
                }
                catch (Java.Lang.Exception ex)
                {
                    return "";
                }
                catch (Exception ex)
                {
                    return "";
                }
            }
        }

        /// <summary>
        /// Gets the device info.
        /// </summary>
        /// <value>The device info.</value>
        public string DeviceInfo
        {
            get
            {
                // GetMakeModelAndOSInfo already contains a line break, so the result spans five
                // lines.
                return string.Format
                    (
                        "{0}\n{1}\n{2}\n{3}",
                            GetMakeModelAndOSInfo(), GetUserAgent(),
                            GetMemoryDetails(), GetStorageInfo()
                    );
            }
        }

        /// <summary>
        /// Gets the http handler.
        /// </summary>
        /// <returns>The http handler.</returns>
        public HttpClientHandler GetHttpHandler()
        {
            HttpClientHandler handler = new HttpClientHandler();
            handler.Proxy = null; //Set the Proxy to Null, No Proxy will be used to connect to a URL
            return handler;
        }

        /// <summary>
        /// Gets the memory details.
        /// </summary>
        /// <returns>The memory details.</returns>
        private string GetMemoryDetails()
        {
            // This text is kept if reading fails or finds nothing.
            string memoryDetails = "MemInfo read failed.";

            // API 15 and below parse /proc/meminfo; newer versions ask ActivityManager.MemoryInfo.
            if (Build.VERSION.SdkInt <= Android.OS.BuildVersionCodes.IceCreamSandwichMr1)
            {
                Java.IO.RandomAccessFile reader = null;
                try
                {
                    using (reader = new Java.IO.RandomAccessFile("/proc/meminfo", "r"))
                    {
                        StringBuilder builder = new StringBuilder();
                        string data;
                        do
                        {
                            data = reader.ReadLine();

                            if (data != null)
                            {
                                // Only lines starting with MemTotal or MemFree, in any letter
                                // case, are kept, in file order.
                                if (data.StartsWith("memfree", StringComparison.OrdinalIgnoreCase) || data.StartsWith("memtotal", StringComparison.OrdinalIgnoreCase))
                                {
                                    builder.Append(data);
                                    builder.Append(", ");
                                }
                            }
                        }
                        while (data != null);
                        // Trim strips the trailing separator, e.g. "MemTotal: 1024 kB" and
                        // "MemFree: 512 kB" give "RAM (MemTotal: 1024 kB, MemFree: 512 kB)".
                        memoryDetails = builder.Length > 0 ? string.Format("RAM ({0})", builder.ToString().Trim(new char[] { ',', ' ' })) : memoryDetails;
                    }
                }
                catch (Java.Lang.Exception ex)
                {
                    //ignore
                }
                catch (Exception ex)
                {
                    //ignore
                }
            }
            else
            {
                try
                {
                    using (ActivityManager activityManager = (ActivityManager)Android.App.Application.Context.GetSystemService(Context.ActivityService))
                    {
                        ActivityManager.MemoryInfo memInfo = new ActivityManager.MemoryInfo();
                        activityManager.GetMemoryInfo(memInfo);
                        // TotalMem and AvailMem are in bytes; integer division by 1024 gives kB,
                        // e.g. 2147483648 bytes becomes 2097152 kB. The available figure is shown
                        // under the MemFree label, matching the older format.
                        memoryDetails = string.Format("MemTotal: {0} kB, MemFree: {1} kB", memInfo.TotalMem / 1024, memInfo.AvailMem / 1024);
                    }
                }
                catch (Java.Lang.Exception ex)
                {
                    //ignore
                }
                catch (Exception ex)
                {
                    //ignore
                }
            }

            return memoryDetails;
        }

        /// <summary>
        /// Gets the user agent.
        /// </summary>
        /// <returns>The user agent.</returns>
        private string GetUserAgent()
        {
            // Returns the runtime's default HTTP user-agent string from the http.agent system
            // property.
            return Java.Lang.JavaSystem.GetProperty("http.agent");
        }

        /// <summary>
        /// Gets the make model and OS info.
        /// </summary>
        /// <returns>The make model and OS info.</returns>
        private string GetMakeModelAndOSInfo()
        {
            // Placeholders run out of order: manufacturer, model, brand, device, hardware,
            // product, then a new line with the numeric and enum API level, e.g. "Android 29 Q".
            // Null or blank values become empty, leaving double spaces.
            return string.Format
                (
                    "{0} {1} {4} {5} {6} {7},\nAndroid {2} {3}",
                        string.IsNullOrWhiteSpace(Build.Manufacturer) ? "" : Build.Manufacturer,
                        string.IsNullOrWhiteSpace(Build.Model) ? "" : Build.Model, (int)Build.VERSION.SdkInt, Build.VERSION.SdkInt,
                        string.IsNullOrWhiteSpace(Build.Brand) ? "" : Build.Brand, string.IsNullOrWhiteSpace(Build.Device) ? "" : Build.Device,
                        string.IsNullOrWhiteSpace(Build.Hardware) ? "" : Build.Hardware, string.IsNullOrWhiteSpace(Build.Product) ? "" : Build.Product
                );
        }

        /// <summary>
        /// Gets the storage info.
        /// </summary>
        /// <returns>The storage info.</returns>
        private string GetStorageInfo()
        {
            string storageInfo = "Storage info read failed.";

            try
            {
                // Space is measured on the volume holding the app profile file, and only when that
                // file exists.
                using (Java.IO.File mFile = new Java.IO.File(AppProfileViewModel.FilePath))
                {
                    if (mFile.Exists())
                    {
                        // Bytes divided by 1048576 with truncation give MB, e.g. 64424509440 bytes
                        // shows as 61440 MB.
                        storageInfo = string.Format("Storage (Total Space: {0} MB Free Space: {1} MB)", mFile.TotalSpace / 1048576, mFile.FreeSpace / 1048576);
                    }
                }
            }
            catch (Java.Lang.Exception ex)
            {
                //ignore
            }
            catch (Exception ex)
            {
                //ignore
            }

            return storageInfo;
        }
    }
}
