/*
 * Reply with a request id, an integer code, a list of dedicated number strings and an estimated
 * time, plus IsValid and Error.
 */
using System.Collections.Generic;

namespace DrugInteractionApp.WebAPIModel
{
    public class PhoneNumVerResponseModel: BaseResponseModel
    {
        public int RequestId { get; set; }

        public int Code { get; set; }

        public List<string> DedicatedNumbers { get; set; }

        public int EstimatedTime { get; set; }
    }

}
