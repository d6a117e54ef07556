/*
 * Talks to the dataset server over HTTP and turns a gzip-compressed JSON dataset into a database
 * update. GetDownloadToken posts the device's request and keeps the returned token in the static
 * DownloadToken. A caller then passes the downloaded compressed bytes to ProcessDownloadedData,
 * which gunzips, decodes, deserializes into JsonDataModel, hands the model to
 * DataUpdateManager.UpdateDataAsync and, on success, rewrites the app profile and calls
 * DisableToken to retire the token. GetDownloadToken and ProcessDownloadedData report their
 * outcome as an ActionToPerform whose RequiredAction tells the caller what to do next.
 * DownloadData is a single-request form of the same flow and can no longer be compiled against.
 */
using DrugInteractionApp.WebAPIModel;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.IO.Compression;
using System.Text;
using System.Threading.Tasks;

namespace DrugInteractionApp.WebAPIManager
{
    /// <summary>
    /// Inherits the static serverRootURL, and each request here builds its own HttpClient with that
    /// base address.
    /// </summary>
    public class DataDownloadManager : BaseWebAPIManager
    {
        /// <summary>
        /// Shared static state: GetDownloadToken sets it to the server's token on a valid response
        /// and to an empty string on an invalid one, and DisableToken falls back to it when given
        /// null.
        /// </summary>
        public static String DownloadToken { get; set; }

        /// <summary>
        /// The Obsolete error flag is true, so any call site fails to compile. It posts the request
        /// and reads the dataset from the same response, telling a gzip body apart from a JSON
        /// status body.
        /// </summary>
        [Obsolete("This method has obseleted. Please use download mechanism provided by platform specific project.", true)]
        public static async Task<ActionToPerform> DownloadData(String deviceId, Int32 datasetId = 0, Int32 selectedDataSubsetId = 0)
        {
            ConsoleLogger.Output.Info("Here downloader2", "CynoTo");
            ActionToPerform action = new ActionToPerform();            
            Guid guid = Guid.Empty;
            // If the stored profile GUID does not parse, TryParse leaves guid as Guid.Empty, and
            // that value is what the request carries.
            Guid.TryParse(AppProfileViewModel.GetProfile().GUID, out guid);
                        
            DataRequestModel requestData = new DataRequestModel()
            {
                AppId = AppProfileViewModel.ApplicationId,
                AppVersion = AppProfileViewModel.ApplicationVersion,
                DeviceId = deviceId,
                GUID = guid,
                DatasetID = datasetId
            };
                        
           
            DataResponseModel response;
            String messageJson = JsonConvert.SerializeObject(requestData);
            StringContent requestContent = new StringContent(messageJson);
            HttpClient request = new HttpClient();
                                   
            try
            {
                request.BaseAddress = serverRootURL;                             
                // Both media types are accepted because the server may answer with the compressed
                // dataset or with a JSON status body, and the branch below tells them apart by the
                // response content type.
                request.DefaultRequestHeaders.Add("Accept", "application/json");
                request.DefaultRequestHeaders.Add("Accept", "application/x-gzip");
                // Replaces StringContent's default text/plain type; the body stays UTF-8, which is
                // StringContent's default encoding.
                requestContent.Headers.ContentType = new MediaTypeHeaderValue("application/json");

                HttpResponseMessage responseMassage = await request.PostAsync("download/downloaddataset", requestContent);
                if (responseMassage.IsSuccessStatusCode)
                {
                    MediaTypeHeaderValue expectedResult = new System.Net.Http.Headers.MediaTypeHeaderValue("application/x-gzip");
                    // Only the media type is compared, so parameters on the header such as a
                    // charset do not affect the match.
                    if(responseMassage.Content.Headers.ContentType.MediaType == expectedResult.MediaType)
                    {
                        List<byte> respondContent = new List<byte>();
                        using (Stream fileStream = await responseMassage.Content.ReadAsStreamAsync())
                        {
                            // Runs on a thread-pool thread because Decompress pulls the gzip
                            // stream one byte at a time, which is slow for a large dataset.
                            respondContent = await Task.Run(() =>
                            {
                                return Decompress(fileStream);
                            });
                        }

                        // Encoding.Unicode is UTF-16 little-endian, so the decompressed payload
                        // must be in that encoding. The byte list is cleared and dropped right
                        // away so the large buffer can be collected before deserialization
                        // allocates the model.
                        String responseJson = Encoding.Unicode.GetString(respondContent.ToArray(), 0, respondContent.Count);
                        respondContent.Clear();
                        respondContent = null;

                        try
                        {
                            responseMassage.Dispose();
                            responseMassage = null;

                            // Deserialization also runs off the calling thread. The profile is
                            // rewritten only when UpdateDataAsync reports IsSuccessful.
                            if ((await DataUpdateManager.UpdateDataAsync(await Task.Run(() =>
                            {
                                WebAPIModel.JsonDataModel.JsonDataModel model = JsonConvert.DeserializeObject<WebAPIModel.JsonDataModel.JsonDataModel>(responseJson);
                                responseJson = null;
                                return model;
                            }))).IsSuccessful)
                            {
                                // Replaces the profile with a new object marking data as present
                                // and stamping both the download date and the update-check date
                                // with the current local time.
                                AppProfileViewModel.SetProfile(new AppProfileViewModel()
                                {
                                    IsDataExist = true,
                                    GUID = guid.ToString(),
                                    SelectedDataSubsetId = selectedDataSubsetId,
                                    SelectedDatasetId = datasetId,
                                    DataDownloadDate = DateTime.Now,
                                    DataUpdateCheck = DateTime.Now
                                });
                                action.SetAction(true, "", RequiredAction.CynoTo);
                            }
                            else
                            {
                                HttpValidator validator = new HttpValidator();
                                action.SetAction(false, validator.GetError(@"ERROR OCCURED DURING UPDATING DATABASE"), RequiredAction.None);
                            }

                        }
                        catch (Exception)
                        {
                            HttpValidator validator = new HttpValidator();
                            action.SetAction(false, validator.GetError(@"ERROR WHILE DECOMPRESSING FILE"), RequiredAction.None);
                            return action;
                        }
                    }
                    else
                    {
                        try
                        {
                            // A successful non-gzip body is read as a DataResponseModel. IsValid
                            // sends the caller on to RequiredAction.DownloadData; otherwise its
                            // Error is passed on with RequiredAction.EnterScratchCard.
                            response = JsonConvert.DeserializeObject<DataResponseModel>(await responseMassage.Content.ReadAsStringAsync());
                        }
                        catch (Exception)
                        {
                            HttpValidator validator = new HttpValidator();
                            action.SetAction(false, validator.GetError(@"ERROR WHILE DOWNLOADING"), RequiredAction.None);
                            return action;
                        }
                        finally
                        {
                            responseMassage.Dispose();
                            responseMassage = null;
                        }

                        if (response.IsValid)
                        {
                            action.SetAction(true, "", RequiredAction.DownloadData);
                        }
                        else
                        {
                            action.SetAction(false, response.Error, RequiredAction.EnterScratchCard);
                        }
                    }
                }
                else
                {
                    HttpValidator validator = new HttpValidator();
                    String errorMessage = "";
                    // Statuses that HttpValidator.IsServerError accepts use the main message;
                    // either way the caller is sent to RequiredAction.LogIn.
                    if(validator.IsServerError(responseMassage.StatusCode))
                    {
                        errorMessage = validator.GetError(error:errorMessage,isMainMessage:true);
                    }
                    else
                    {
                        errorMessage = validator.GetError(error: errorMessage);
                    }
                    action.SetAction(false, errorMessage, RequiredAction.LogIn);
                }
            }
            catch (TaskCanceledException)
            {
                String source = "Internet connection error.";
                HttpValidator validator = new HttpValidator();
                String message = validator.GetError(source);
                action.SetAction(false, message, RequiredAction.LogIn);
            }
            catch (Exception ex)
            {
                String source = ex.Message;
                HttpValidator validator = new HttpValidator();
                String message = validator.GetError(source);
                action.SetAction(false, message, RequiredAction.LogIn);
            }
            finally
            {
                // The finally runs on every path, including the early returns from the inner
                // catches, so the client and the content are always disposed.
                request.Dispose();
                requestContent.Dispose();
            }
            return action;
        }

        /// <summary>
        /// Posts the same request body as DownloadData to the same endpoint, but expects a JSON
        /// GetTokenResponseModel back. A valid response stores TokenId in DownloadToken, may update
        /// the profile expiry date and returns RequiredAction.CynoTo. Every failure, whether bad
        /// JSON, an invalid response, a non-success status or an exception, returns
        /// RequiredAction.LogIn.
        /// </summary>
        public static async Task<ActionToPerform> GetDownloadToken(String deviceId, Int32 datasetId = 0, Int32 selectedDataSubsetId = 0)
        {
            ActionToPerform action = new ActionToPerform();
            GetTokenResponseModel response;

            Guid guid = Guid.Empty;
            Guid.TryParse(AppProfileViewModel.GetProfile().GUID, out guid);

            DataRequestModel requestData = new DataRequestModel()
            {
                AppId = AppProfileViewModel.ApplicationId,
                AppVersion = AppProfileViewModel.ApplicationVersion,
                DeviceId = deviceId,
                GUID = guid,
                DatasetID = datasetId
            };


            String messageJson = JsonConvert.SerializeObject(requestData);
            StringContent requestContent = new StringContent(messageJson);
            HttpClient request = new HttpClient();

            try
            {
                request.BaseAddress = serverRootURL;
                request.DefaultRequestHeaders.Add("Accept", "application/json");
                request.DefaultRequestHeaders.Add("Accept", "application/x-gzip");
                requestContent.Headers.ContentType = new MediaTypeHeaderValue("application/json");
                HttpResponseMessage responseMassage = await request.PostAsync("download/downloaddataset", requestContent);
                if (responseMassage.IsSuccessStatusCode)
                {
                    // The body is read as a string whatever its content type, unlike DownloadData,
                    // which branches on gzip.
                    String responseJson = await responseMassage.Content.ReadAsStringAsync();
                    try
                    {
                        response = JsonConvert.DeserializeObject<GetTokenResponseModel>(responseJson);
                    }
                    catch (Exception)
                    {
                        HttpValidator validator = new HttpValidator();
                        action.SetAction(false, validator.GetError(@"GET_TOKEN_ERROR", isMainMessage: true), RequiredAction.LogIn);
                        return action;
                    }

                    if (response.IsValid)
                    {
                        DownloadToken = response.TokenId;
                                                
                        // The expiry is applied only when it is present and not a sentinel. Null,
                        // DateTime.MinValue and any time on the same calendar day as
                        // DateTime.MaxValue all leave AppProfileViewModel.ExpiryDate unchanged.
                        if(response.ExpiryDate != null && response.ExpiryDate != DateTime.MinValue && response.ExpiryDate.Value.Date != DateTime.MaxValue.Date)
                            AppProfileViewModel.ExpiryDate = response.ExpiryDate.Value;

                        action.SetAction(true, "", RequiredAction.CynoTo);
                    }
                    else
                    {
                        // After this, a DisableToken(null) call sends an empty last path segment.
                        DownloadToken = "";
                        action.SetAction(false, response.Error, RequiredAction.LogIn);
                    }
                }
                else
                {
                    HttpValidator validator = new HttpValidator();
                    String errorMessage = "";
                    if (validator.IsServerError(responseMassage.StatusCode))
                    {
                        errorMessage = validator.GetError(error: errorMessage, isMainMessage: true);
                    }
                    else
                    {
                        errorMessage = validator.GetError(error: errorMessage);
                    }
                    action.SetAction(false, errorMessage, RequiredAction.LogIn);
                }
            }
            catch (TaskCanceledException)
            {
                String source = "Internet connection error.";
                HttpValidator validator = new HttpValidator();
                String message = validator.GetError(source);
                action.SetAction(false, message, RequiredAction.LogIn);
            }
            catch (Exception ex)
            {
                String source = ex.Message;
                HttpValidator validator = new HttpValidator();
                String message = validator.GetError(source);
                action.SetAction(false, message, RequiredAction.LogIn);
            }
            finally
            {
                request.Dispose();
                requestContent.Dispose();
            }
            return action;
        }

        /// <summary>
        /// Turns the downloaded gzip bytes into a database update in a fixed order: gunzip, UTF-16
        /// decode, Json.NET deserialize, UpdateDataAsync, then the profile rewrite and the token
        /// disable. Decompression reads only bytes; fileStream is disposed but never read. Between
        /// stages each intermediate copy (the decompressed bytes, then the JSON string) is dropped
        /// and a collection is requested before the next stage allocates.
        /// </summary>
        public static async Task<ActionToPerform> ProcessDownloadedData(Stream fileStream, byte[] bytes, Int32 datasetId = 0, Int32 selectedDataSubsetId = 0)
        {
            ConsoleLogger.Output.Info("Processing Downloaded data", "CynoTo");

            ActionToPerform action = new ActionToPerform();
            List<byte> respondContent = new List<byte>();

            try
            {
                GC.Collect();
                ConsoleLogger.Output.Info("Garbage collection request made.", "CynoTo");

                // Disposes the caller's stream here, so the caller must not use it after this
                // call; a null stream is accepted, since using skips a null resource.
                using (fileStream)
                {
                    respondContent = await Task.Run(() =>
                    {
                        return DecompressBytes(bytes);
                    });
                }

                ConsoleLogger.Output.Info("Decoding from bytes", "CynoTo");

                // Same UTF-16 little-endian decoding as DownloadData.
                String responseJson = Encoding.Unicode.GetString(respondContent.ToArray(), 0, respondContent.Count);
                respondContent.Clear();
                fileStream = null;
                respondContent = null;

                GC.Collect();
                ConsoleLogger.Output.Info("Garbage collection request made.", "CynoTo");

                ConsoleLogger.Output.Info("Deserializing JSON", "CynoTo");

                WebAPIModel.JsonDataModel.JsonDataModel model = await Task.Run(() =>
                {
                    WebAPIModel.JsonDataModel.JsonDataModel temp = JsonConvert.DeserializeObject<WebAPIModel.JsonDataModel.JsonDataModel>(responseJson);
                    // Clears the captured string inside the lambda so the JSON text is no longer
                    // referenced once the model exists.
                    responseJson = null;
                    return temp;
                });

                GC.Collect();
                ConsoleLogger.Output.Info("Garbage collection request made.", "CynoTo");
                var updateResult = await DataUpdateManager.UpdateDataAsync(model);
                if (updateResult.IsSuccessful)
                {
                    ConsoleLogger.Output.Info("Data Updated Successfully.", "CynoTo");
                    Guid guid = Guid.Empty;
                    // The profile GUID is read again and written back unchanged when it parses;
                    // otherwise Guid.Empty's string is stored.
                    Guid.TryParse(AppProfileViewModel.GetProfile().GUID, out guid);
                    // The app loads the names only once data exists, so the first import has no load
                    // to wait for.
                    AppProfileViewModel.SetProfile(new AppProfileViewModel()
                    {
                        IsDataExist = true,
                        GUID = guid.ToString(),
                        SelectedDataSubsetId = selectedDataSubsetId,
                        SelectedDatasetId = datasetId,
                        DataDownloadDate = DateTime.Now,
                        DataUpdateCheck = DateTime.Now
                    }, AppProfileViewModel.GetProfile().IsDataExist);
                    action.SetAction(true, "", RequiredAction.CynoTo);
                    // Reached only after a successful update. The call is not awaited and uses the
                    // stored DownloadToken, so this method may return before the server has
                    // disabled the token.
                    DisableToken(null);
                }
                else
                {

                    // A failed update logs the Reason and returns RequiredAction.None, leaving the
                    // profile and DownloadToken untouched.
                    ConsoleLogger.Output.Info("Update Data Async Failed: " + updateResult.Reason, "CynoTo");
                    HttpValidator validator = new HttpValidator();
                    action.SetAction(false, validator.GetError(@"ERROR OCCURED DURING UPDATING DATABASE", isMainMessage: true), RequiredAction.None);
                }

            }
            catch (Exception ex)
            {
                // Any exception from decompression, decoding, deserialization or the update is
                // logged with its stack trace and returned with RequiredAction.None.
                ConsoleLogger.Output.Info(ex.Message + "\n" + ex.StackTrace, "CynoTo");
                HttpValidator validator = new HttpValidator();
                action.SetAction(false, validator.GetError("ERROR WHILE DECOMPRESSING FILE\n" + ex.Message, isMainMessage: true), RequiredAction.None);
                return action;
            }

            return action;
        }

        /// <summary>
        /// Gunzips a stream one ReadByte call at a time until ReadByte returns -1 at the end of the
        /// stream. GZipStream's leaveOpen defaults to false, so disposing it also closes the stream
        /// that was passed in.
        /// </summary>
        private static List<byte> Decompress(Stream stream)
        {
            ConsoleLogger.Output.Info("Extraction Started", "CynoTo");
            
            List<byte> allBytes = new List<byte>();

            using (GZipStream gzipStream = new GZipStream(stream, CompressionMode.Decompress))
            {
                byte value = 0;
                do
                {
                    Int32 nextByte = gzipStream.ReadByte();

                    if (nextByte == -1)
                        break;

                    value = (Byte)nextByte;

                    allBytes.Add(value);
                } while (true);

            }
            ConsoleLogger.Output.Info("Extraction Completed", "CynoTo"); 
            return allBytes;
        }

        /// <summary>
        /// Gunzips an in-memory array through a MemoryStream. The read buffer is as large as the
        /// compressed input, so each Read returns at most that many bytes; for example, 1,000
        /// compressed bytes that inflate to 10,000 take at least ten reads.
        /// </summary>
        private static List<byte> DecompressBytes(byte[] b)
        {
            List<byte> allBytes = new List<byte>();
            using (GZipStream gzipStream = new GZipStream(new MemoryStream(b), CompressionMode.Decompress))
            {
                int size = b.Length;
                byte[] buffer = new byte[size];

                using (MemoryStream memory = new MemoryStream())
                {
                    int count = 0;
                    do
                    {
                        count = gzipStream.Read(buffer, 0, size);
                        if (count > 0)
                        {
                            memory.Write(buffer, 0, count);
                        }
                    }
                    while (count > 0);

                    // Copies the bytes one at a time into a List<byte>, the type both
                    // decompressors return.
                    foreach (Byte x in memory.ToArray())
                    {
                        allBytes.Add(x);
                    }
                }
            }
            return allBytes;
        }

        /// <summary>
        /// Sends a GET asking the server to disable a token, where null selects the stored
        /// DownloadToken. Being async void, it cannot be awaited, and every exception is caught and
        /// logged. A non-success status is logged as an error and not retried.
        /// </summary>
        public static async void DisableToken(String downloadToken = null)
        {
            try
            {
                downloadToken = downloadToken == null ? DownloadToken : downloadToken;
                // The token becomes the last path segment; for example, a token abc gives
                // download/disabledownloadtoken/abc relative to serverRootURL.
                String Params = String.Format("download/disabledownloadtoken/{0}", downloadToken);

                using HttpClient client = new HttpClient() { BaseAddress = serverRootURL };
                client.DefaultRequestHeaders.Add("Accept", "application/json");
                using HttpResponseMessage response = await client.GetAsync(Params);
                if (!response.IsSuccessStatusCode)
                {
                    ConsoleLogger.Output.Error("Disable Token failed. Http Status Code " + response.StatusCode.ToString(), "CynoTo");
                }
            }
            catch (Exception ex)
            {
                ConsoleLogger.Output.Error("Disable Token failed: " + ex.Message, "CynoTo");
            }
        }
    }
}
