/*
 * Fetches the list of free datasets for an application with one GET to data/getalldataset/{id}. On
 * success the body is deserialized straight into GetAllDataSetResponseModel and returned. A
 * non-success status, a timeout or any other exception instead returns a fresh model with IsValid
 * false and an Error string built from the status code or from HttpValidator.
 */
using DrugInteractionApp.WebAPIModel;
using Newtonsoft.Json;
using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace DrugInteractionApp.WebAPIManager
{
    class DatasetManager : BaseWebAPIManager
    {
        public async static Task<GetAllDataSetResponseModel> GetAllFreeDatasets(int applicationId)
        {
            GetAllDataSetResponseModel datasetResponse = new GetAllDataSetResponseModel();

            using HttpClient client = new HttpClient();
            // Set before the request so the relative Params path resolves under serverRootURL; the
            // using declaration disposes the client when the method exits.
            client.BaseAddress = serverRootURL;
            client.DefaultRequestHeaders.Add("Accept", "application/json");

            String Params = String.Format("data/getalldataset/{0}", applicationId);

            try
            {
                using HttpResponseMessage response = await client.GetAsync(Params);
                if (response.IsSuccessStatusCode)
                {
                    String responseJson = await response.Content.ReadAsStringAsync();

                    datasetResponse = JsonConvert.DeserializeObject<GetAllDataSetResponseModel>(responseJson);
                    return datasetResponse;
                }
                else
                {
                    datasetResponse.IsValid = false;
                    // The status enum is formatted by name, so a 404 gives "Error code: NotFound".
                    datasetResponse.Error = String.Format("Error code: {0}", response.StatusCode);

                }
            }
            catch (TaskCanceledException)
            {
                // HttpClient's timeout surfaces as a TaskCanceledException, so this case is
                // labelled as a time out.
                datasetResponse.IsValid = false;
                HttpValidator validator = new HttpValidator();
                datasetResponse.Error = String.Format("Time Out: {0}", validator.GetError(""));
            }
            catch (Exception)
            {
                datasetResponse.IsValid = false;
                HttpValidator validator = new HttpValidator();
                datasetResponse.Error = String.Format("Error Ocuured: {0}", validator.GetError(""));
            }

            return datasetResponse;
        }
    }
}
