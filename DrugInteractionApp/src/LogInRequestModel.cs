/*
 * Carries the fields sent to sign a user in.
 */
using System;

namespace DrugInteractionApp
{
	public class LogInRequestModel
	{
		#region Constructors

		/// <summary>
		/// Fills DeviceId from AppProfile.DeviceId, so each new request carries the device id
		/// without the caller setting it.
		/// </summary>
		public LogInRequestModel()
		{
			this.DeviceId = DrugInteractionApp.DAL.AppProfile.DeviceId;
		}
		#endregion

		#region properties

		public string Email { get; set; }

		public string LastName { get; set; }

		public string DeviceId { get; set; }

		public string FirstName { get; set; }

		public string Profession { get; set; }

		public int ApplicationId { get; set; }

		public string PhoneNumber { get; set; }

		#endregion

	}
}
