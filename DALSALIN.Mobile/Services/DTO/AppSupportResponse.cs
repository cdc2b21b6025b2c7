/*
 * Shapes an app-support payload: the minimum supported version for each platform, plus redirect
 * app, message and URL text.
 */
namespace DALSALIN.Mobile.Services.DTO
{
	public class MinSupportedVersion
	{
		public string android { get; set; }
		public string iOS { get; set; }
	}

	public class AppSupportResponse
	{
		public MinSupportedVersion minSupportedVersion { get; set; }
		public string redirectApp { get; set; }
		public string redirectMessage { get; set; }
		public string redirectUrl { get; set; }
	}
}
