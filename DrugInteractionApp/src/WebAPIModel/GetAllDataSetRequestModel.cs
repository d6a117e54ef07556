/*
 * Holds one AppId beside the inherited IsValid and Error.
 */
using DrugInteractionApp.WebAPIModel.JsonDataModel;

namespace DrugInteractionApp.WebAPIModel
{
    public class GetAllDataSetRequestModel : BaseResponseModel
    {
        public int AppId { get; set; }
    }   
}
