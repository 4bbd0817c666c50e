/*
 * Smooths a sampled signal with a second-order Butterworth low-pass filter that runs forward and
 * then backward, so the two phase shifts cancel. The input is padded with two copies of its first
 * and last samples. It is filtered forward into a temporary array, then filtered in reverse into a
 * second array. Those results are written back over the caller's own array, which is also the
 * return value.
 */
namespace Assessmnets.Reaching
{
	
	public static class ButterworthFilter
	{
		//Butterworth Filter
		//A zero-phase digital filtering. This implements a 2nd order Butterworth low-pass filter with zero-phase digital filtering by processing the data in both forward and reverse directions.
		public static double[] Butterworth(double[] indata, double deltaTimeinsec, double CutOff)
		{
			// An empty array is not caught here and throws at indata[0] below.
			if (indata == null) return null;
			// A zero cutoff returns the input array untouched.
			if (CutOff == 0) return indata;

			double Samplingrate = 1 / deltaTimeinsec;
			// Holds the last index, n − 1, not the count.
			long EdgesCount = indata.Length - 1;

			double[] newIndata = new double[EdgesCount + 4];
			// Aliases the input, so the caller's array is overwritten in place.
			double[] output = indata;

			double ITCO, a2, b1, b2, Gain, alpha, Cos;
			double[] tmpdata, tmpdata2;

			for (long i = 0; i < EdgesCount; i++) newIndata[2 + i] = indata[i];

			newIndata[1] = newIndata[0] = indata[0];
			newIndata[EdgesCount + 3] = newIndata[EdgesCount + 2] = indata[EdgesCount];

			// Initialization
			ITCO = System.Math.Tan(CutOff * System.Math.PI / Samplingrate);
			// 1.414213562 is √2, the damping term of a second-order Butterworth section.
			a2 = 1.414213562 * ITCO;
			b1 = ITCO * ITCO;
			b2 = 1 + a2 + b1;
			Gain = b1 / b2;
			alpha = 2 * Gain;
			b1 = alpha / b1;
			b2 = -2 * Gain + b1;
			Cos = 1 - 2 * Gain - b1;
			//

			tmpdata = new double[EdgesCount + 4]; // tmp = data_in ;
			tmpdata[1] = tmpdata[0] = indata[0];
			for (long i = 2; i < EdgesCount + 2; i++)
				tmpdata[i] = Gain * newIndata[i] + alpha * newIndata[i - 1] + Gain * newIndata[i - 2] + b2 * tmpdata[i - 1] + Cos * tmpdata[i - 2];

			tmpdata[EdgesCount + 3] = tmpdata[EdgesCount + 2] = tmpdata[EdgesCount + 1];
			tmpdata2 = new double[EdgesCount + 2]; // data_out = Flip(tmp) ;

			tmpdata2[EdgesCount] = tmpdata[EdgesCount + 2];
			tmpdata2[EdgesCount + 1] = tmpdata[EdgesCount + 3];

			// Counting i up from −(EdgesCount − 1) to 0 walks index −i backward from EdgesCount −
			// 1 down to 0.
			for (long i = -EdgesCount + 1; i <= 0; i++)
				tmpdata2[-i] = Gain * tmpdata[-i + 2] + alpha * tmpdata[-i + 3] + Gain * tmpdata[-i + 4] + b2 * tmpdata2[-i + 1] + Cos * tmpdata2[-i + 2];

			// Only indices 0 to n − 2 are written back, so the last input sample keeps its
			// original value.
			for (long i = 0; i < EdgesCount; i++) output[i] = tmpdata2[i];

			return output;
		}
	}
}
