/*
 * Carries the registration fields. Unlike the login request, it has no constructor, so DeviceId
 * stays null until set.
 */
using System;

namespace DrugInteractionApp
{
	public class RegisterRequestModel
	{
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
