namespace Common
{
	/// <summary>
	/// Bench values set by the program. Until a sample is set it is distilled water at 20 deg.C,
	/// so Formulas.DensityCorrection is zero.
	/// </summary>
	public static class GlobalData
	{
		public static double SampleTemp=20.0;
		public static double SampleDensity=Formulas.DistilledWaterDensityFromTemp(SampleTemp);
		public static double Buoyancy;
	}
}
