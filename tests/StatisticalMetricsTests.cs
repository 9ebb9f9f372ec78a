/*
 * Checks StatisticalMetrics.Calculate on generated four-phase telegrams. It covers the mean R
 * reported in result[6], the outliers found in the reference flow, and the null returned for spans
 * too short or outside the data.
 */
using System.Drawing;
using Common.Teldafen;
using Xunit;

namespace Common.Tests
{
	public class StatisticalMetricsTests
	{
		private const int Count=400;
		private const int SpikeSample=200;

		// Four-phase EMF: offset 100, R 3000 on {1,1,-1,-1}, flow 1000 on {1,-1,1,-1}; the
		// reference flow varies by a few per mille and drops to half at SpikeSample.
		private static OptoTelegramRaw[] FourPhaseData()
		{
			int[] r=new int[]{1,1,-1,-1};
			int[] f=new int[]{1,-1,1,-1};
			OptoTelegramRaw[] data=new OptoTelegramRaw[Count];
			for(int i=0;i<Count;i++)
			{
				data[i]=new OptoTelegramRaw();
				// The four phases give 4100, 2100, -1900 and -3900.
				data[i].EmfRaw=100+3000*r[i%4]+1000*f[i%4];
				data[i].MagneticFieldRaw=16;
				// (i*7)%5-2 runs over -2 to 2, so RefFlow stays between 0.998 and 1.002 except for
				// the single 0.5.
				data[i].RefFlow=i==SpikeSample? 0.5f: 1.0f+0.001f*((i*7)%5-2);
			}
			return data;
		}

		private static float[] Calculate(OptoTelegramRaw[] data,int startIx,int endIx,bool downsample,out PointF[] outliers,out PointF[] extendedOutliers)
		{
			float[] offsetV,kOhmsR,kOhmsC,dutFlow,refFlow,flowRatio,magField,emfV;
			// Count is passed as the number of telegrams; the per-point arrays are dropped.
			return StatisticalMetrics.Calculate(data,Count,startIx,endIx,downsample,out offsetV,out kOhmsR,out kOhmsC,out dutFlow,
				out refFlow,out flowRatio,out magField,out emfV,out outliers,out extendedOutliers);
		}

		[Theory]
		[InlineData(false,SpikeSample)]
		[InlineData(true,SpikeSample/4)]
		public void Calculate_GivesMeanRAndFindsFlowSpike(bool downsample,int spikeIndex)
		{
			PointF[] outliers,extendedOutliers;
			float[] result=Calculate(FourPhaseData(),0,Count-1,downsample,out outliers,out extendedOutliers);
			// The expected R is the 3000 count amplitude times 0.057e-6.
			Assert.Equal(3000*0.057e-6,result[6],9);
			Assert.Single(outliers);
			// With downsampling, indexes shrink by four, so the spike at 200 shows at 50.
			Assert.Equal(spikeIndex,outliers[0].X);
			// The extended outliers hold 30 points on each side of the spike plus the spike
			// itself, 61 starting 30 before it.
			Assert.Equal(61,extendedOutliers.Length);
			Assert.Equal(spikeIndex-30,extendedOutliers[0].X);
		}

		[Fact]
		public void Calculate_AnalysesOnlyTheRequestedSpan()
		{
			PointF[] outliers,extendedOutliers;
			// Starting after the spike leaves no outlier and the same R.
			float[] result=Calculate(FourPhaseData(),SpikeSample+1,Count-1,false,out outliers,out extendedOutliers);
			Assert.Equal(3000*0.057e-6,result[6],9);
			Assert.Empty(outliers);
		}

		[Fact]
		public void Calculate_RefusesShortOrOutOfRangeSpan()
		{
			PointF[] outliers,extendedOutliers;
			// 0 to 103 holds only 104 samples, an end equal to Count or a start of -1 falls
			// outside the data, and each gives null.
			Assert.Null(Calculate(FourPhaseData(),0,103,false,out outliers,out extendedOutliers));
			Assert.Null(Calculate(FourPhaseData(),0,Count,false,out outliers,out extendedOutliers));
			Assert.Null(Calculate(FourPhaseData(),-1,Count-1,false,out outliers,out extendedOutliers));
		}
	}
}
