/*
 * Carries only the IsValid and Error inherited from BaseResponseModel.
 */
namespace DrugInteractionApp.WebAPIModel
{
    public class DataResponseModel:BaseResponseModel
    {
    }
}
