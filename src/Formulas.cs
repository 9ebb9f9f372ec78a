/*
 * Static physics helpers: water density from temperature and pressure, air density from ambient
 * readings, volume and percentage error from pulse counts, a heat coefficient built from two
 * derivative sums over three parallel coefficient tables, and temperature from platinum
 * resistance. The water density curve is shifted so it passes through the sample density and
 * temperature held in GlobalData. Those values must therefore be set before WaterDensityFromTemp
 * or WaterDensityFromTempPress is called. The error helper logs each result through log4net.
 */
using System;

using log4net;

namespace Common
{

	public static class Formulas
	{
		private static readonly ILog log=LogManager.GetLogger(typeof(Formulas));

		//Functions for external access

		public static double RealDensity()
		{
			return GlobalData.SampleDensity;
		}
		
		public static double AtTemperature()
		{
			return GlobalData.SampleTemp;
		}
		
		public static double Buoyancy()
		{
			return GlobalData.Buoyancy;
		}

		//Transfer functions for watermeter height ver 020

		private static readonly int[] wrI=new int[]{0, 0, 0, 0, 0, 0, 0, 0, 1, 1, 1, 1, 1, 1, 2, 2, 2, 2, 2, 3, 3, 3, 4, 4, 4, 5, 8, 8, 21, 23, 29, 30, 31, 32};
		/// <summary>
		/// wrI, wrJ and wrn are read together by the same index, so all three must keep the same
		/// length and order; iptsTC is read as polynomial coefficients, lowest power first.
		/// </summary>
		private static readonly int[] wrJ=new int[]{-2, -1, 0, 1, 2, 3, 4, 5, -9, -7, -1, 0, 1, 3, -3, 0, 1, 3, 17, -4, 0, 6, -5, -2, 10, -8, -11, -6, -29, -31, -38, -39, -40, -41};
		private static readonly double[] wrn=new double[]{ 0.14632971213167, -0.84548187169114, -0.3756360367204e1, 0.33855169168385e1, -0.95791963387872, 0.15772038513228, -0.016616417199501, 0.00081214629983568, 0.00028319080123804, -0.00060706301565874, -0.018990068218419, -0.032529748770505, -0.021841717175414, -0.5283835796993e-4, -0.47184321073267e-3, -0.30001780793026e-3, 0.47661393906987e-4, -0.44141845330846e-5, -0.72694996297594e-15, -0.31679644845054e-4, -0.28270797985312e-5, -0.85205128120103e-9, -0.22425281908000e-5, -0.65171222895601e-6, -0.14341729937924e-12, -0.40516996860117e-6, -0.12734301741641e-8, -0.17424871230634e-9, -0.68762131295531e-18, 0.14478307828521e-19, 0.26335781662795e-22, -0.11947622640071e-22, 0.18228094581404e-23, -0.93537087292458e-25};
		private static readonly double[] iptsTC=new double[]{ 4.39932854e2, 4.72418020e2, 3.7684494e1, 7.472018e0, 2.920828e0, 0.005184e0, -0.963864e0, -0.188732e0, 0.191203e0, 0.0490250e0};


		// fits within 0.33ppm(mass uncertainty) from 6 to 40 deg.C
		public static double DistilledWaterDensityFromTemp(double t)
		{
			// At or below 40 a fifth-degree polynomial in Horner form is used, so t=0 returns
			// 999.839564; above 40 a rational fit is used instead.
			if(t<=40.0)
			{
				return (((((6.5985371e-09*t-1.1275659e-06)*t+0.00010058299)*t-0.0091101468)*t+0.067998613)*t+999.839564);
			}
			else
			{
				return ((((((-2.8103006e-10*t+1.0584601e-07)*t-4.6241757e-05)*t-0.0079905127)*t+16.952577)*t+999.83952)/(1.0+0.016887236*t));
			}
		}

		/// <summary>
		/// Fit to IPTS68 temperature range 6 to 80 deg.C
		/// </summary>
		public static double DistilledWaterDensityFromTempIPTS68(double t)
		{
			return ((((6.536332e-09*t-1.120083e-06)*t+0.0001001685)*t-0.00909529)*t+0.06793952)*t+999.842594;
		}
		
		public static double DensityCorrection(double realDensity,double atTemperature)
		{
			return realDensity-DistilledWaterDensityFromTemp(atTemperature);
		}

		/// <summary>
		/// Calculates real density from temperature and suposing pressure 1 bar = 105 Pa
		/// </summary>
		public static double WaterDensityFromTemp(double t)
		{
			// Adds a constant offset: the sample's real density minus the curve's value at the
			// sample temperature. At that temperature the result equals the sample density
			// exactly, and at every other temperature the curve is moved by the same amount.
			return DistilledWaterDensityFromTemp(t)+DensityCorrection(RealDensity(),AtTemperature());
		}


		const double Pw0=5.08821e-10;
		const double Pw=1.2639418;
		const double Pw22=0.2660269;
		const double Pw33=0.3734838;
		const double Pw43=2.0205242;

		public static double WaterDensityFromTempPress(double temp, double pressure)
		{
			double t100=temp/100.0;
			// y is a rational function of t/100 scaled by Pw0. Density grows by the factor 1+y·p,
			// with p in pascals, so zero pressure returns the temperature-only value.
			double y=Pw0*(((Pw33*t100+Pw22)*t100+Pw)*t100+1.0)/(1.0+Pw43*t100);
			return WaterDensityFromTemp(temp)*(1.0+y*Units.ConvertTo(Unit.Pa,pressure));
		}

		public static float AirDensityFromAmbientVales(float tempC, float pressureBar, float humiPct)
		{
			// Converts bar to Pa and Celsius to kelvin. xv scales Math.Exp(e) by relative humidity
			// over pressure and lowers density through 1-0.378*xv. Example: 20 °C, 1 bar and 0 %
			// humidity give xv=0 and rho=0.00348353*100000/293.15 ≈ 1.188.
			double pressurePa=100000.0*pressureBar;
			double tempK=273.15+tempC;
			double e=0.000012811805*tempK*tempK-0.01950987*tempK+34.04926034-6353.631/tempK;
			double xv=humiPct/100.0*Math.Exp(e)/pressurePa;
			double rho=0.00348353*pressurePa*(1.0-0.378*xv)/tempK;
			return (float)rho;
		}

		public static double VolumeFromPulses(int pulses, double pulsesPerLiter)
		{
			// Any pulsesPerLiter at or below double.Epsilon, negatives included, yields 0 instead
			// of a division. Example: 500 pulses at 100 per litre give 5.
			if(pulsesPerLiter<=double.Epsilon)	return 0d;
			return Convert.ToDouble(pulses)/pulsesPerLiter;
		}

		public static double ErrorFromVolumes(double measuredVolume, double trueVolume)
		{
			// A true volume within float.Epsilon of zero yields a fixed code rather than a
			// percentage. Otherwise the error is relative to the true volume, e.g. measured 10.2
			// against true 10 gives 2.
			if(Math.Abs(trueVolume)<=float.Epsilon)
			{	// no true volume measured
				if(Math.Abs(measuredVolume)<=float.Epsilon)
				{	// no flow measured, not an error
					log.WarnFormat("ErrorFromVolumes({0},{1}) returns {2}",measuredVolume,trueVolume,-100.0);
					return -100.0;
				}
				else
				{	// it's an error
					log.WarnFormat("ErrorFromVolumes({0},{1}) returns {2}",measuredVolume,trueVolume,99.0);
					return 99.0;
				}
			}
			else
			{	// there is a true volume measurement
				double e=100.0*(measuredVolume-trueVolume)/trueVolume;
				log.InfoFormat("ErrorFromVolumes({0},{1}) returns {2}",measuredVolume,trueVolume,e);
				return e;
			}
		}

		public static double CorrectionFromError(double measuredValue, double error)
		{
			// Inverts error = 100*(measured-true)/true to get the true value, then returns what
			// must be added to the measured value. Example: measured 102 with error 2 gives true
			// 100 and correction -2.
			double trueValue=measuredValue/(1.0+error/100.0);
			return trueValue-measuredValue;
		}

		/// <summary>
		/// Heat coefficient Water
		/// </summary>
		public static double HeatCoefficientWater(double pressure, double T_in, double T_out, bool flowMeasuredAtInlet) // GJ/om3*K
		{
			// Equal temperatures return 0 before the division by T_in-T_out below could be by
			// zero.
			if(T_in==T_out)	return 0;

			// Temperatures are converted to kelvin and reduced to tau, and pressure to pi. h_in
			// and h_out come from GammaTau at each end, and v comes from GammaPi at the end where
			// flow is measured. The difference h_in-h_out is divided by v times the unconverted
			// temperature difference.
			double tIn=Units.ConvertTo(Unit.K,T_in);
			double tOut=Units.ConvertTo(Unit.K,T_out);
			double tauIn=1386.0/tIn;
			double tauOut=1386.0/tOut;
			double pi=Units.ConvertTo(Unit.Pa,pressure)/1.653e+07;
			double h_in=tauIn*GammaTau(pi,tauIn)*461.526*tIn;
			double h_out=tauOut*GammaTau(pi,tauOut)*461.526*tOut;
			double v=flowMeasuredAtInlet? GammaPi(pi,tauIn)*461.526*tIn/1.653e+07: GammaPi(pi,tauOut)*461.526*tOut/1.653e+07;
			return (h_in-h_out)/(v*(T_in-T_out));
		}

		private static double GammaPi(double pi, double tau)
		{
			// Derivative with respect to pi of the sum n·(7.1-pi)^I·(tau-1.222)^J over the tables;
			// the leading minus comes from differentiating 7.1-pi, and terms with I=0 drop out
			// through the factor wrI[i].
			double sum=0.0;
			for(int i=0; i<wrn.Length; i++)
			{
				sum-=wrn[i]*wrI[i]*Math.Pow(7.1-pi,wrI[i]-1)*Math.Pow(tau-1.222, wrJ[i]);
			}
			return sum;
		}

		private static double GammaTau(double pi, double tau)
		{
			// Derivative of the same sum with respect to tau; terms with J=0 drop out through the
			// factor wrJ[i].
			double sum=0.0;
			for(int i=0; i<wrn.Length; i++)
			{
				sum+=wrn[i]*Math.Pow(7.1-pi,wrI[i])*wrJ[i]*Math.Pow(tau-1.222, wrJ[i]-1);
			}
			return sum;
		}

		public static double PlatinumResistanceTM_ITS90_R2T(double R, double R001C, double a7, double b7, double c7)
		{
			// W is the resistance ratio. The deviation a7·d+b7·d²+c7·d³, with d=W-1, is subtracted
			// before W is mapped linearly to t50 (W=2.64 gives 0) and fed to the polynomial.
			double Wncorr=R/R001C;
			double diff=Wncorr-1.0;
			double Wr=diff*(a7+diff*(b7+diff*c7));
			Wncorr-=Wr;
			double t50=(Wncorr-2.64)/1.64;
			double t=0.0;
			// Horner evaluation from the highest coefficient down, giving t as the sum of
			// iptsTC[i]·t50^i.
			for(int i=iptsTC.Length-1; i>=0; --i)
			{
				t=t*t50+iptsTC[i];
			}
			return t;
		}

		/// <summary>
		/// Platinum resistor characteristic in DIN EN 60747-5-7:2017<para/>
		/// R(t) = R0 * (1 + A.t + B.t2)
		/// </summary>
		public static double PlatinumResistanceTM_ITS27_R2T(double R, double R0, double A, double B)
		{
			// Solves R0·B·t²+R0·A·t+(R0-R)=0 and takes the root with +sqrt. A discriminant at or
			// below zero returns 0. R=R0 with positive A also gives 0, because the square root
			// equals R0·A and cancels.
			if((R0*R0*A*A-4.0*R0*B*(R0-R))<=0.0)	return 0.0;
			return (-R0*A+Math.Sqrt(R0*R0*A*A-4.0*R0*B*(R0-R)))/(2.0*R0*B);
		}

	}
}
