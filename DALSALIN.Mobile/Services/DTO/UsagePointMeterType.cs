namespace DALSALIN.Mobile.Services.DTO
{
	/// <summary>
	/// The meter type codes a usage point carries in LegacyUsagePoint.MeterType. The mapper of
	/// micro device locations gives 0, 1 and 2 for the G, E and Both service types, so Both counts
	/// as ElectricWithNetMetering, and 3 (no known service type) as Water.
	/// </summary>
	public static class UsagePointMeterType
	{
		public const int Gas = 0;

		public const int Electric = 1;

		public const int ElectricWithNetMetering = 2;

		public const int Water = 3;
	}
}
