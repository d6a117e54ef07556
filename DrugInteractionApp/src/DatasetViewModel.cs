/*
 * Describes a dataset or data subset by id and name for display. It can also fetch the free
 * datasets for this application from the server manager.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using DrugInteractionApp.WebAPIManager;
using DrugInteractionApp.WebAPIModel;

namespace DrugInteractionApp
{
	public class DatasetViewModel
	{
		public int DatasetId { get; set; }
		public string DatasetName { get; set; }
		public List<DatasetViewModel> DataSubsets { get; set; }

        public DatasetViewModel(int datasetId, string datasetName)
		{
            DatasetId = datasetId;
            DatasetName = datasetName;
		}

        /// <summary>
        /// An invalid response yields a new empty list rather than null. A valid one returns the
        /// response's own collection.
        /// </summary>
        public static async Task<List<DatasetViewModel>> GetAll()
        {
			GetAllDataSetResponseModel response = await DatasetManager.GetAllFreeDatasets (AppProfileViewModel.ApplicationId);
            if (response.IsValid)
            {
                return response.CollectionOfDataSet;
            }
            return (new List<DatasetViewModel>());
        }


        /// <summary>
        /// Returns the name, so list controls that call ToString show it.
        /// </summary>
        public override string ToString()
        {
            return this.DatasetName;
        }
	}

}
