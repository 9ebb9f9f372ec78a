namespace Common
{
	/// <summary>
	/// Converts from the bench's units, bar and deg.C, into the unit named.
	/// </summary>
	public static class Units
	{
		public static double ConvertTo(Unit unit,double value)
		{
			return unit==Unit.Pa ? value*100000.0 : value+273.15;
		}
	}
}
