/*
 * Analyses a window of raw optical telegrams. The raw EMF is scaled to volts, and its four-phase
 * modulation is located from the first samples. The signal is then demodulated with four sign
 * patterns into the offsetV, kOhmsR, kOhmsC and dutFlow outputs, while magnetic field and
 * reference flow are averaged in groups of four when downsampling. The ratio of dutFlow to refFlow
 * is screened for outliers against a spread taken from its middle half. Calculate returns a small
 * vector of summary values.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

using OptoTelegramRaw=Common.Teldafen.OptoTelegramRaw;

namespace Common
{
	public class StatisticalMetrics
	{
		private const int VectorSize=7;
		private const int MinLength=100;
		private const float AdcBit=0.057e-6f;
		/// <summary>
		/// Points within this many samples on either side of an outlier are also reported as
		/// extended outliers.
		/// </summary>
		private const int NeighbourhoodSize=30;

		public static float[] Calculate(OptoTelegramRaw[] optoData, int optoDataCount, int startIx, int endIx, bool downsample,
			out float[] offsetV, out float[] kOhmsR, out float[] kOhmsC, out float[] dutFlow, out float[] refFlow, out float[] flowRatio,
			out float[] magField, out float[] emfV,	out PointF[] outliers, out PointF[] extendedOutliers)
		{
			// All outputs are set to null first, so each early return leaves them defined.
			magField=emfV=flowRatio=refFlow=dutFlow=kOhmsC=kOhmsR=offsetV=null;
			outliers=extendedOutliers=null;

			if(optoData==null || optoData.Length<optoDataCount || startIx<0 || endIx>=optoDataCount)
				return null;

			// The window must hold at least MinLength+5 samples; e.g. startIx 0 needs endIx ≥ 104.
			// This satisfies both Demodulate's MinLength check and GetShift's slice of MinLength
			// samples.
			if(endIx <= startIx+MinLength+3)
				return null;

			// Only samples startIx to endIx are analysed; result indices count from startIx.
			optoData=optoData.Skip(startIx).Take(endIx-startIx+1).ToArray();
			optoDataCount=optoData.Length;

			float[] modulatedData=GetModulatedEmf(optoData,optoDataCount,AdcBit);
			// Fresh kernel arrays are built here because Demodulate normalises its kernel in
			// place.
			FindShiftAndDemodulate(modulatedData,downsample,
				new float[]{1.0f,1.0f,1.0f,1.0f},out offsetV,
				new float[]{1.0f,1.0f,-1.0f,-1.0f},out kOhmsR,
				new float[]{1.0f,-1.0f,-1.0f,1.0f},out kOhmsC,
				new float[]{1.0f,-1.0f,1.0f,-1.0f},out dutFlow);

			magField=GetMagField(optoData,optoDataCount,downsample,new float[]{1.0f,1.0f,1.0f,1.0f});
			refFlow=GetRefFlow(optoData,optoDataCount,downsample,new float[]{1.0f,1.0f,1.0f,1.0f});

			// Downsampled demodulation gives (n-3)/4 points while refFlow gives n/4, so the
			// shorter length is used; a zero reference flow gives a ratio of 1.
			flowRatio=new float[Math.Min(dutFlow.Length,refFlow.Length)];
			for(int i=0;i<flowRatio.Length;i++)
			{
				flowRatio[i]=refFlow[i]!=0? dutFlow[i]/refFlow[i]: 1.0f;
			}
			float[] retvals=new float[VectorSize];
			int numOutliers=GetOutliers(flowRatio,out outliers,out extendedOutliers);
			double sumR=0;
			foreach(float ohm in kOhmsR)
				sumR+=ohm;
			// Slot 6 holds the mean of kOhmsR.
			retvals[6]=Convert.ToSingle(sumR/kOhmsR.Length);

			return retvals;
		}
		
		/// <param name="factor">Factor for conversion to Volts (default 0.057e-6)</param>
		/// <returns>Modulated EMF in Volts</returns>
		private static float[] GetModulatedEmf(OptoTelegramRaw[] optoData, int optoDataCount, float factor)
		{
			if(optoData==null || optoDataCount<0)
				return null;

			float[] retVal=new float[optoDataCount];
			for(int i=0;i<optoDataCount;i++)
			{
				retVal[i]=optoData[i].EmfRaw*factor;
			}	
			
			return retVal;
		}

		private static float[] GetMagField(OptoTelegramRaw[] optoData, int optoDataCount, bool downsample, float[] kernel)
		{
			if(optoData==null || optoDataCount<0 || (downsample && (kernel==null || kernel.Length<4)))
				return null;

			// Downsampling keeps n/4 points. Each point is the kernel-weighted sum of samples 4i
			// to 4i+3, after the kernel is scaled in place to sum to 1, so the all-ones kernel
			// gives a plain mean of four.
			int len=downsample? optoDataCount/4: optoDataCount;
			float[] retVal=new float[len];
			if(downsample)
			{
				float sum=0.0f,sum1=0.0f;
				for(int i=0;i<kernel.Length;i++)
					sum+=kernel[i];
				for(int i=0;i<kernel.Length;i++)
					kernel[i]/=sum;
				for(int i=0;4*i+kernel.Length-1<optoDataCount;i++)
				{
					for(int j=0;j<kernel.Length;j++) sum1+=Convert.ToSingle(optoData[4*i+j].MagneticFieldRaw)*kernel[j];
					retVal[i]=sum1;sum1=0;
				}
			
			}
			else
			{
				for(int i=0;i<optoDataCount;i++)
					retVal[i]=optoData[i].MagneticFieldRaw;
			}
			
			return retVal;
		}

		private static float[] GetRefFlow(OptoTelegramRaw[] optoData, int optoDataCount, bool downsample, float[] kernel)
		{
			if(optoData==null || optoDataCount<0 || (downsample && (kernel==null || kernel.Length<4)))
				return null;

			// Uses the same grouping and in-place kernel scaling as GetMagField, applied to
			// RefFlow.
			int len=downsample? optoDataCount/4: optoDataCount;
			float[] retVal=new float[len];
			if(downsample)
			{
				float sum=0.0f,sum1=0.0f;
				for(int i=0;i<kernel.Length;i++)
					sum+=kernel[i];
				for(int i=0;i<kernel.Length;i++)
					kernel[i]/=sum;
				for(int i=0;4*i+kernel.Length-1<optoDataCount;i++)
				{
					for(int j=0;j<kernel.Length;j++) sum1+=optoData[4*i+j].RefFlow*kernel[j];
					retVal[i]=sum1;sum1=0;
				}
			}
			else
			{
				for(int i=0;i<optoDataCount;i++)
					retVal[i]=optoData[i].RefFlow;
			}
			
			return retVal;
		}
			
			/// <summary>
			/// Looks for shift in first MinLengths, then demodulates with given kernel and shift.
			/// </summary>
			/// <param name="downsample">Average last 4 points</param>
		public static void FindShiftAndDemodulate(float[] modulatedData, bool downsample,
			float[] kernel1, out float[] data1,
			float[] kernel2, out float[] data2,
			float[] kernel3, out float[] data3,
			float[] kernel4, out float[] data4)
		{

			// определяет величину сдвига
			int SHIFT=GetShift(modulatedData.SubArray(0,MinLength));
			// The phase found from the first MinLength samples is applied to the whole record; a
			// null kernel leaves its output null.
			data1=kernel1!=null? Demodulate(modulatedData,kernel1,SHIFT,downsample): null;
			data2=kernel2!=null? Demodulate(modulatedData,kernel2,SHIFT,downsample): null;
			data3=kernel3!=null? Demodulate(modulatedData,kernel3,SHIFT,downsample): null;
			data4=kernel4!=null? Demodulate(modulatedData,kernel4,SHIFT,downsample): null;
		}

		private static float[] Demodulate(float[] data, float[] kernel, int shift, bool downsample)
		{
			// The kernel must have exactly four entries. It is divided in place by the sum of its
			// absolute values, so ±1 kernels become ±0.25 and a repeat call leaves them unchanged.
			if(data==null || data.Length<MinLength || kernel==null || kernel.Length!=4)
			{
				return null;
			}

			float sum=0.0f;
			for(int i=0;i<4;i++)
				sum+=Math.Abs(kernel[i]);
			for(int i=0;i<4;i++)
				kernel[i]/=sum;

			// Three samples are held back so j+k never passes the end. Downsampled mode starts at
			// the phase and steps by four, writing index (j-shift)/4; e.g. 105 samples give 102
			// points, or 25 when downsampled.
			int totalCount=downsample? (data.Length-3)/4: data.Length-3;
			float[] retVal=new float[totalCount];

			if(downsample)
			{
				for(int j=shift;j<4*totalCount;j+=4)
				{
					float sum1=0.0f;
					for(int k=0;k<4;k++)
						sum1+=data[j+k]*kernel[(j+k+4-shift)%4];
					retVal[j/4]=sum1;
				}
			}
			else
			{
				for(int j=0;j<totalCount;j++)
				{
					float sum1=0.0f;
					for(int k=0;k<4;k++)
						sum1+=data[j+k]*kernel[(j+k+4-shift)%4];
					retVal[j]=sum1;
				}
			}
			return retVal;
		}
		
		private static int GetShift(float[] modulatedData)
		{
			// Tries all four phases with the {1,1,-1,-1} pattern on non-downsampled data and keeps
			// the phase with the largest summed output; on a tie the earlier phase stays.
			float[] kernelW2Rmax=new float[]{1.0f,1.0f,-1.0f,-1.0f};
			int ret=-1;
			float vmax=float.MinValue;
			for(int shift=0;shift<=3;shift++)
			{
				float[] polMeas=Demodulate(modulatedData,kernelW2Rmax,shift,false);
				float x=0.0f;
				foreach(float y in polMeas) x+=y;
				if(x>vmax)
				{
					vmax=x;
					ret=shift;
				}
			}
			return ret;
		}

		private static float[] FirFilter(float[] data, float[] kernel,float factor)
		{
			// Slides the kernel over data without padding, giving data.Length-K+1 outputs, each
			// scaled by factor. A kernel one longer than data gives an empty array, and a longer
			// one gives null.
			if(data==null || kernel==null)	return null;

			int K=kernel.Length;
			int endIx=data.Length-K+1;
			if(endIx<0)		return null;

			float[] retval=new float[endIx];
			for(int j=0;j<endIx;j++)
			{
				float y=0.0f;
				for(int i=0;i<K;i++)
					y+=data[j+i]*kernel[i];
				retval[j]=y*factor;
			}
						
			return retval;
		}

		//. Outliers statistics

		private static int GetOutliers(float[] flowRatio, out PointF[] outliers, out PointF[] extendedOutliers)
		{
			// Deviations from the mean are sorted so the middle half, indices n/4 to 3n/4-1, gives
			// a spread alpha unaffected by the extremes; e.g. 100 ratios use indices 25 to 74.
			float meanFlowRatio=flowRatio.Average();
			float[] Prelim_Err=new float[flowRatio.Length];
			for(int i=0;i<Prelim_Err.Length;i++)					// Calculate FR values
				Prelim_Err[i]=flowRatio[i]-meanFlowRatio;
			Array.Sort(Prelim_Err);

			float Prelim_Err1=Prelim_Err[Prelim_Err.Length/4];		// calculate Efficiency vector statistics
			float Prelim_Err3=Prelim_Err[3*Prelim_Err.Length/4];
			int ErrCount=3*Prelim_Err.Length/4-Prelim_Err.Length/4;
			float ErrorSum=0;
			float ErrorSumSq=0;
			for(int i=Prelim_Err.Length/4; i<3*Prelim_Err.Length/4; i++)	// sums
			{
				ErrorSum+=Prelim_Err[i];
				ErrorSumSq+=Prelim_Err[i]*Prelim_Err[i];
			}
			float alpha=(float)Math.Sqrt(ErrorSumSq/ErrCount - (ErrorSum/ErrCount)*(ErrorSum/ErrCount));
			// The outlier limit Pstnd is 7·TrustTol, where TrustTol is alpha times a fixed factor.
			float TrustTol=alpha*5.1812825f;
			float Pstnd=7*TrustTol;

			// Recomputed because the sort scrambled the order; the indices reported below must
			// match positions in flowRatio.
			for(int i=0; i<Prelim_Err.Length; i++)					// Calculate FR values
				Prelim_Err[i]=flowRatio[i]-meanFlowRatio;
			List<PointF> pstd=new List<PointF>();

			bool[] nearOutlier=new bool[Prelim_Err.Length];
			int numOutlier=0;
			for(int j=0; j<Prelim_Err.Length; j++)
			{
				if(Prelim_Err[j]<-Pstnd || Prelim_Err[j]>Pstnd)			// beyond 7 sigma
				{
					// Each point stores its index and its original ratio, since Prelim_Err[j]+mean
					// equals flowRatio[j].
					pstd.Add(new PointF(Convert.ToSingle(j),Prelim_Err[j]+meanFlowRatio));
					numOutlier++;
					// Marks the outlier and up to NeighbourhoodSize points on each side, clipped
					// to the array, for the extended list.
					for(int initialPoint=Math.Max(0, j-NeighbourhoodSize); initialPoint<=Math.Min(j+NeighbourhoodSize,Prelim_Err.Length-1); initialPoint++)
					{
						nearOutlier[initialPoint]=true;
					}
				}
			}
			List<PointF> pstdExtended=new List<PointF>();
			// Extended points come out in index order, and each appears once however many outlier
			// neighbourhoods overlap it.
			for(int j=0; j<Prelim_Err.Length; j++)
			{
				if(nearOutlier[j])
				{
					pstdExtended.Add(new PointF(Convert.ToSingle(j),Prelim_Err[j]+meanFlowRatio));
				}
			}

			outliers=pstd.ToArray();
			extendedOutliers=pstdExtended.ToArray();
			return numOutlier;
		}
	}
}
