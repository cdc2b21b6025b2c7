/*
 * Request body pairing a preference type string with a list of notification preferences.
 */
using System.Collections.Generic;

namespace DALSALIN.Mobile.Services.DTO.Request
{
	public class UpdatePreferenceRequest
	{
		public string preferenceType { get; set; }

		public List<Models.UserPreference.NotificationPreference> preferences { get; set; }
	}
}
