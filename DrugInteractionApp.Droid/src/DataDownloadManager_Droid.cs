/*
 * Downloads a gzip data set from the server, unpacks it to JSON and loads it into the local
 * database in three steps that must run in order: DownloadData writes tmp/data.gz, ExtractFile
 * reads it and writes tmp/data.json, and UpdateData reads that file and updates the profile. The
 * steps share only the file paths set in the constructor. Each step reports its outcome through an
 * ActionToPerform whose RequiredAction tells the caller what to do next. The class is marked
 * obsolete as an error, so any code that references it fails to compile.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Net.Http;
using System.Threading.Tasks;
using System.Net.Http.Headers;
using System.Collections.Generic;
using System.IO.Compression;

using DrugInteractionApp.DAL;
using DrugInteractionApp.WebAPIModel;
using DrugInteractionApp.WebAPIModel.JsonDataModel;
using DrugInteractionApp.WebAPIManager;
using Newtonsoft.Json;

namespace DrugInteractionApp.Droid
{
    [Obsolete("This class has obseleted. Please use methods, to download files, provided by BaseActivity", true)]
    class DataDownloadManager_Droid : BaseWebAPIManager
    {
        string tempFolderPath;
        string downloadFilePath;
        string downloadFileName = "data.gz";
        string jsonFileName = "data.json";

        /// <summary>
        /// Creates tmp under the app's personal folder if needed; the download path is fixed, so
        /// each download overwrites the last file.
        /// </summary>
        public DataDownloadManager_Droid()
        {
            ConsoleLogger.Output.Info("Here downloader4", "CynoTo");
            string documentsPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);
            this.tempFolderPath = Path.Combine(documentsPath, "tmp");
            if (!Directory.Exists(tempFolderPath))
            {
                Directory.CreateDirectory(tempFolderPath);
            }
            this.downloadFilePath = Path.Combine(tempFolderPath, this.downloadFileName);
        }

        public async Task<ActionToPerform> DownloadData(string deviceId ,int datasetId = 0)
        {
            ActionToPerform action = new ActionToPerform();

            using HttpClient client = new HttpClient();
            client.BaseAddress = serverRootURL;

            client.DefaultRequestHeaders.Add("Accept", "application/json");
            // Both media types are accepted because the server may answer with either a gzip file
            // or a JSON status body.
            client.DefaultRequestHeaders.Add("Accept", "application/x-gzip");

            Guid guid = Guid.Empty;
            // A missing or unparseable profile GUID leaves Guid.Empty, which is what gets sent.
            Guid.TryParse(AppProfileViewModel.GetProfile().GUID, out guid);

            StringContent content = new StringContent(JsonConvert.SerializeObject(new DataRequestModel() { AppId = AppProfileViewModel.ApplicationId,AppVersion = AppProfileViewModel.ApplicationVersion, DeviceId = deviceId, GUID = guid, DatasetID = datasetId }));
            content.Headers.ContentType = new MediaTypeHeaderValue("application/json");
            try
            {
                using HttpResponseMessage response = await client.PostAsync("download/downloaddataset", content);
                if (response.IsSuccessStatusCode)
                {
                    MediaTypeHeaderValue mediaType = new MediaTypeHeaderValue("application/x-gzip");
                    // A gzip body is the data itself; any other content type is read as a
                    // DataResponseModel. A response with no Content-Type throws
                    // NullReferenceException here, which the outer catch turns into a
                    // DismissDialog failure.
                    if (response.Content.Headers.ContentType.MediaType == mediaType.MediaType)
                    {
                        using (Stream fileStream = await response.Content.ReadAsStreamAsync())
                        {
                            using (Stream localStream = new FileStream(this.downloadFilePath, FileMode.Create))
                            {
                                // Success is set only once the copy has completed; a failed copy
                                // throws to the catch below.
                                await fileStream.CopyToAsync(localStream);
                                action.SetAction(true);
                            }
                        }
                    }
                    else
                    {
                        var responseBody = await response.Content.ReadAsStringAsync();
                        DataResponseModel downloadData;
                        try
                        {
                            downloadData = JsonConvert.DeserializeObject<DataResponseModel>(responseBody);
                        }
                        catch (Exception ex)
                        {
                            HttpValidator validator = new HttpValidator();
                            // Unreadable JSON gives a fixed error with RequiredAction.None, unlike
                            // the other failure paths, which ask for DismissDialog or ShowMessage.
                            action.SetAction(false, validator.GetError("ERROR WHILE DOWNLOADING"), RequiredAction.None);
                            return action;
                        }
                        if (downloadData.IsValid)
                        {
                            // A valid JSON answer without a file still counts as success and asks
                            // the caller to replace data.
                            action.SetAction(true, "", RequiredAction.ReplaceData);
                        }
                        else
                        {
                            
                            action.SetAction(false, downloadData.Error, RequiredAction.ShowMessage);
                        }
                    }
                }
                else
                {
                    var message = "";
                    HttpValidator validator = new HttpValidator();
                    // An empty message is passed, so the error text comes entirely from
                    // HttpValidator.
                    string error = validator.GetError(message);
                    action.SetAction(false, error, RequiredAction.DismissDialog);
                }
            }
            catch (Exception ex)
            {
                var message = ex.Message;
                HttpValidator validator = new HttpValidator();
                string error = validator.GetError(message);
                action.SetAction(false, error, RequiredAction.DismissDialog);
            }
            return action;
        }

        public async Task<ActionToPerform> ExtractFile()
        {
            ActionToPerform action = new ActionToPerform();
            // The file is opened outside the try, so a missing data.gz throws to the caller
            // instead of returning a failed action.
            using (Stream compressedFileStream = new FileStream(this.downloadFilePath, FileMode.Open))
            {
                try
                {
                    List<byte> jsonDataInBytes = new List<byte>();
                    // Decompression runs on a thread-pool thread; the whole data set is held in
                    // memory, first as bytes and then as one string.
                    jsonDataInBytes = await Task.Run(() => { return Decompress(compressedFileStream); });
                    var data = Encoding.UTF8.GetString(jsonDataInBytes.ToArray(), 0, jsonDataInBytes.Count);
                    jsonDataInBytes = null;
                    string jsonFilePath = Path.Combine(tempFolderPath, this.jsonFileName);
                    using (Stream jsonFile = new FileStream(jsonFilePath, FileMode.Create))
                    {
                        using (StreamWriter jsonWriter = new StreamWriter(jsonFile))
                        {
                            await jsonWriter.WriteAsync(data);
                        }
                    }
                    action.SetAction(true, "", RequiredAction.None);

                }
                catch (Exception ex)
                {
                    action.SetAction(false, ex.Message, RequiredAction.None);
                }
            }
            return action;
        }

        /// <summary>
        /// Reads one byte at a time until ReadByte returns -1 at end of data; disposing the
        /// GZipStream also closes the file stream passed in.
        /// </summary>
        private List<byte> Decompress(Stream stream)
        {
            List<byte> output = new List<byte>();
            using (GZipStream compressedData = new GZipStream(stream, CompressionMode.Decompress))
            {
                byte resultByte = 0;
                while (true)
                {
                    int result = compressedData.ReadByte();
                    if (result == -1)
                        break;

                    resultByte = (byte)result;

                    output.Add(resultByte);
                }
            }
            return output;
        }

        
        public async Task<ActionToPerform> UpdateData()
        {
            ActionToPerform action = new ActionToPerform();
            string jsonFilePath = Path.Combine(tempFolderPath, this.jsonFileName);
            // There is no try here: a missing data.json or malformed JSON throws to the caller
            // rather than returning a failed action.
            using (Stream jsonFile = new FileStream(jsonFilePath, FileMode.Open))
            {
                using (StreamReader jsonReader = new StreamReader(jsonFile))
                {
                    string json = await jsonReader.ReadToEndAsync();
                    JsonDataModel model = await Task.Run(() => { return JsonConvert.DeserializeObject<JsonDataModel>(json); });
                    json = null;
                    var updateModel = await DataUpdateManager.UpdateDataAsync(model);
                    if (updateModel.IsSuccessful)
                    {
                        AppProfileViewModel oldModel = AppProfileViewModel.GetProfile();
                        // The new profile copies only GUID and the two selected ids from the old
                        // one; apart from IsDataExist and the two timestamps set here, every other
                        // field keeps its default.
                        AppProfileViewModel.SetProfile(new AppProfileViewModel() {IsDataExist=true, GUID = oldModel.GUID, SelectedDataSubsetId = oldModel.SelectedDataSubsetId, SelectedDatasetId = oldModel.SelectedDatasetId,DataDownloadDate = DateTime.Now ,DataUpdateCheck = DateTime.Now});
                        action.SetAction(true, "", RequiredAction.DataUpdated);
                    } 
                    else
                    {
                        HttpValidator validator = new HttpValidator();
                        action.SetAction(false, validator.GetError("ERROR OCCURED DURING UPDATING DATABASE"), RequiredAction.None);
                    }
                    
                }
            }
            return action;
        }
    }
}
