/*
 * Checks the physical formulas: water density from temperature with the GlobalData sample
 * correction and a pressure term, air density, meter error arithmetic and its zero-reference
 * results, the heat coefficient and platinum thermometer conversions. Where the third argument of
 * Assert.Equal is an integer it counts decimal places; where it is a double it is an absolute
 * tolerance.
 */
using Xunit;

namespace Common.Tests
{
	public class FormulasTests
	{
		[Fact]
		public void DistilledWaterDensity_BothFitsAndIPTS68()
		{
			Assert.Equal(998.206,Formulas.DistilledWaterDensityFromTemp(20.0),0.01);
			// Above 40 deg.C the rational fit takes over; the polynomial would give 973.9 at 80.
			Assert.Equal(971.8,Formulas.DistilledWaterDensityFromTemp(80.0),0.1);
			// Points a hair apart at 40 deg.C must agree within 0.005, so the two fits meet
			// without a step.
			Assert.Equal(Formulas.DistilledWaterDensityFromTemp(40.0),Formulas.DistilledWaterDensityFromTemp(40.000001),0.005);
			Assert.Equal(998.206,Formulas.DistilledWaterDensityFromTempIPTS68(20.0),0.01);
		}

		[Fact]
		public void WaterDensity_ShiftsBySampleAndRisesWithPressure()
		{
			// The default sample adds no correction, so the result matches distilled water to nine
			// places.
			Assert.Equal(Formulas.DistilledWaterDensityFromTemp(25.0),Formulas.WaterDensityFromTemp(25.0),9);
			// GlobalData is static and shared by all tests, so its values are saved here and put
			// back in finally.
			double density=GlobalData.SampleDensity,temp=GlobalData.SampleTemp;
			try
			{
				GlobalData.SampleDensity=998.5;
				GlobalData.SampleTemp=20.0;
				Assert.Equal(998.5,Formulas.WaterDensityFromTemp(20.0),9);
				// The correction is a constant shift, sample density minus distilled density at
				// the sample temperature (998.5-998.206, about 0.294), added at any temperature.
				Assert.Equal(Formulas.DistilledWaterDensityFromTemp(25.0)+998.5-Formulas.DistilledWaterDensityFromTemp(20.0),
					Formulas.WaterDensityFromTemp(25.0),9);
				// Zero pressure leaves density as is; in the next check 10 bar is 1e6 Pa, giving
				// 998.5*1.0004589, about 998.958.
				Assert.Equal(998.5,Formulas.WaterDensityFromTempPress(20.0,0.0),9);
				// Water's compressibility at 20 deg.C is about 4.59e-10 per Pa.
				Assert.Equal(998.5*(1.0+4.589e-10*1.0e6),Formulas.WaterDensityFromTempPress(20.0,10.0),3);
			}
			finally
			{
				GlobalData.SampleDensity=density;
				GlobalData.SampleTemp=temp;
			}
		}

		[Fact]
		public void AirDensityFromAmbientVales_FallsWithHumidity()
		{
			// With the third argument at 0 the result is about 1.188; raising it to 50 lowers it
			// to about 1.183.
			Assert.Equal(1.1883,Formulas.AirDensityFromAmbientVales(20f,1.0f,0f),0.001);
			Assert.Equal(1.1831,Formulas.AirDensityFromAmbientVales(20f,1.0f,50f),0.001);
		}

		[Fact]
		public void MeteringError_FromPulsesVolumesAndSentinels()
		{
			// 1000 pulses at 100 per unit give 10.
			Assert.Equal(10.0,Formulas.VolumeFromPulses(1000,100.0),9);
			// A zero factor returns 0 instead of dividing by zero.
			Assert.Equal(0.0,Formulas.VolumeFromPulses(1000,0.0));
			// (101-100)/100 taken as a percentage gives 1.
			Assert.Equal(1.0,Formulas.ErrorFromVolumes(101.0,100.0),9);
			// A zero reference gives fixed values instead of dividing: -100 when both volumes are
			// zero, 99 when only the reference is.
			Assert.Equal(-100.0,Formulas.ErrorFromVolumes(0.0,0.0));
			Assert.Equal(99.0,Formulas.ErrorFromVolumes(5.0,0.0));
			Assert.Equal(-1.0,Formulas.CorrectionFromError(101.0,1.0),9);
		}

		[Fact]
		public void HeatCoefficientWater_DependsOnMeterSide()
		{
			double atInlet=Formulas.HeatCoefficientWater(10.0,50.0,20.0,true);
			Assert.InRange(atInlet,4.12e6,4.14e6);
			// Water at the colder outlet is denser, so the same volume carries more heat.
			Assert.True(Formulas.HeatCoefficientWater(10.0,50.0,20.0,false)>atInlet);
			// Equal second and third temperatures give zero.
			Assert.Equal(0.0,Formulas.HeatCoefficientWater(10.0,20.0,20.0,true));
		}

		[Fact]
		public void PlatinumThermometers_ResistanceToTemperature()
		{
			// 138.5055 ohms on a 100 ohm element reads 100 deg.C, and 100 ohms reads 0.
			Assert.Equal(100.0,Formulas.PlatinumResistanceTM_ITS27_R2T(138.5055,100.0,3.9083e-3,-5.775e-7),3);
			Assert.Equal(0.0,Formulas.PlatinumResistanceTM_ITS27_R2T(100.0,100.0,3.9083e-3,-5.775e-7),9);
			// A resistance this far out of range returns 0 rather than a temperature.
			Assert.Equal(0.0,Formulas.PlatinumResistanceTM_ITS27_R2T(1000.0,100.0,3.9083e-3,-5.775e-7));

			// ITS-90 reference ratio at the gallium point, 29.7646 deg.C, is 1.11813889; the
			// deviation a7 (W-1) is taken off.
			Assert.Equal(29.7646,Formulas.PlatinumResistanceTM_ITS90_R2T(111.813889,100.0,0.0,0.0,0.0),3);
			Assert.Equal(29.7646,Formulas.PlatinumResistanceTM_ITS90_R2T(100.0*(1.11813889+1.0e-4*0.11813889),100.0,1.0e-4,0.0,0.0),3);
		}
	}
}
