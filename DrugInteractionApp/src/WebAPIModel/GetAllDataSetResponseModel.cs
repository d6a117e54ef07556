/*
 * Returns a list of DatasetViewModel entries alongside IsValid and Error.
 */
using System.Collections.Generic;

namespace DrugInteractionApp.WebAPIModel
{
    public class GetAllDataSetResponseModel:BaseResponseModel
    {
        public List<DatasetViewModel> CollectionOfDataSet { get; set; }
    }
}
