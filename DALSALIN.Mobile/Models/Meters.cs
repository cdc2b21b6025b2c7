/*
 * Usage and meter number for one fuel type, listed in StatementDetail.meters.
 */
namespace DALSALIN.Mobile.Models {
	public class Meters {
		public double usage { get; set; }                
		public string meterNumber { get; set; }
		public string fuelType { get; set; }
	}
}
