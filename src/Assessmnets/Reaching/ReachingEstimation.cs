/*
 * Scores one reaching movement from its sampled 2D hand positions, start and target points,
 * movement time and arm ratio samples. The main constructor computes performance, optimality,
 * velocity, deviation, smoothness and support, each capped at 10, and sets MQI to their plain
 * mean. The empty constructor leaves every field at zero. Performance, optimality and velocity
 * share a path length that sums distances between every tenth sample. Smoothness builds a speed
 * profile and takes a zero-padded FFT of it. It then normalizes the magnitude spectrum by its
 * zero-frequency bin and adds up the step lengths along the low-frequency part.
 */
using System.Collections.Generic;
using System.Linq;
using MathNet.Numerics;
using MathNet.Numerics.IntegralTransforms;
using MathNet.Numerics.Statistics;
using UnityEngine;

namespace Assessmnets.Reaching
{
    public class ReachingEstimation
    {
        //Optimality
        public float performance;
        public float optimality;
        public float velocity;
        public float deviation;
        public float smoothness;
        public float support;
        public float movementTime;

        public float MQI;

        /// <summary>
        /// Maps a parameter to its field. An unlisted value logs an error and returns −1.
        /// </summary>
        public float GetValue(Parameters parameter)
        {
            switch (parameter)
            {
                case Parameters.Performance:
                    return performance;
                case Parameters.Optimality:
                    return optimality;
                case Parameters.Velocity:
                    return velocity;
                case Parameters.Deviation:
                    return deviation;
                case Parameters.Smoothnes:
                    return smoothness;
                case Parameters.Support:
                    return support;
                case Parameters.MovementTime:
                    return movementTime;
                case Parameters.MQI:
                    return MQI;
                default:
                    Debug.LogError($"Parameter {parameter} is not defined");
                    return -1;
            }
        }

        public ReachingEstimation()
        {

        }

        /// <summary>
        /// Every score reads the same position list, so it must hold the whole movement. With fewer
        /// than 11 samples the path length is 0.
        /// </summary>
        public ReachingEstimation(List<Vector2> handPositions, Vector2 startingPosition, Vector2 targetPosition, float targetRadious, float movementTime, List<float> armRatio, float maxStayTime)
        {
            //Performance
            this.performance = GetPerformance(handPositions, startingPosition, targetPosition, targetRadious, movementTime);
            this.optimality = GetOptimality(handPositions, startingPosition, targetPosition);
            this.velocity = GetVelocity(handPositions, movementTime, maxStayTime);
            this.deviation = GetDeviation(handPositions, startingPosition, targetPosition);
            this.smoothness = GetSmoothnes(handPositions, movementTime);
            this.support = GetSupport(armRatio);
            this.movementTime = movementTime;
            
            // movementTime is stored but left out of the mean. Example: scores 10, 8, 6, 4, 2 and
            // 0 give MQI = 30 / 6 = 5.
            MQI = (performance + optimality + velocity + deviation + smoothness + support) / 6;
        }

        public float GetPerformance(List<Vector2> handPositions, Vector2 startPosition, Vector2 targetPosition, float targetRadious, float movementTime)
        {
            // Path over radius feeds log2(x + 1), which is then divided by the time twice and
            // multiplied by 5. Example: path 3, radius 1 and time 2 give log2(4) = 2, then 2 / 2 =
            // 1, then 5 × 1 / 2 = 2.5. Only the upper end is capped.
            float performance = Mathf.Log((GetActualPath(handPositions) / targetRadious) + 1, 2);
            performance /= movementTime;
            performance = (5 * performance) / movementTime;

            if (performance > 10) { performance = 10; }
            return performance;
        }

        public float GetOptimality(List<Vector2> handPositions, Vector2 startingPosition, Vector2 targetPosition)
        {
            float optimalPath = (targetPosition - startingPosition).magnitude;
            float actualPath = GetActualPath(handPositions);

            // Example: a straight-line-to-path ratio of 0.55 gives (0.55 − 0.25) × 10 / 0.6 = 5.
            // Ratios of 0.85 or more give 10, and 0.25 or less give 0. When start and target
            // differ, a zero path makes the ratio infinite, and the cap turns that into 10.
            float optimality = ((optimalPath / actualPath) - 0.25f) * 10 / 0.6f;
            if (optimality < 0) { optimality = 0; }
            if (optimality > 10) { optimality = 10; }
            return optimality;
        }

        static float GetActualPath(List<Vector2> handPositions)
        {
            // Sums only the ten-sample increments, so any detour between every tenth sample isn't
            // measured.
            return GetMagnitudesList(GetMovementIncrements(handPositions)).Sum();
        }

        static List<Vector2> GetMovementIncrements(List<Vector2> handPosition)
        {
            List<Vector2> newList = new List<Vector2>();
            // Only indices that are multiples of 10 produce an increment, each spanning back ten
            // samples. Example: 25 samples give 10 − 0 and 20 − 10, samples 21 to 24 are left out,
            // and fewer than 11 samples give an empty list.
            for (int i = 1; i < handPosition.Count; i++)
            {
                if (i % 10 == 0)
                {
                    newList.Add(handPosition[i] - handPosition[i - 10]);
                }
            }

            return newList;
        }
        
        static List<float> GetMagnitudesList(List<Vector2> list)
        {
            var retList = new List<float>();
            foreach (var vector in list)
            {
                retList.Add(vector.magnitude);
            }

            return retList;
        }

        public float GetVelocity(List<Vector2> handPositions, float movementTime, float targetWaitTime)
        {
            float actualPath = GetActualPath(handPositions);

            // Half the wait time is taken off the movement time. Example: path 2, time 3 and wait
            // 2 give 3 × 2 / (3 − 1) = 3.
            float velocity = 3 * (actualPath / (movementTime - (targetWaitTime / 2)));
            if (velocity > 10) { velocity = 10; }
            return velocity;
        }

        public float GetDeviation(List<Vector2> handPositions, Vector2 startPoint, Vector2 endPoint)
        {
            float sumPow2 = 0;

            // Vector2 values convert to Vector3 with z = 0. The cross product's length divided by
            // the line length is then each sample's perpendicular distance from the line through
            // start and end.
            Vector3 movement = endPoint - startPoint; //optimal path vector
            for (int i = 0; i < handPositions.Count; i++)
            {
                //distance of a point from the optimal path
                float commonDistance = Vector3.Cross(movement, handPositions[i] - startPoint).magnitude / movement.magnitude;
                sumPow2 += commonDistance * commonDistance;
            }

            // Takes the root of the mean squared distance over all samples.
            float MAPE = Mathf.Sqrt(sumPow2 / handPositions.Count);

            // Example: a value of 2 gives 1000 / 201 ≈ 4.98. Anything at 0.99 or below reaches 10
            // or more and is capped.
            float deviation = (10 / (1 + (100 * MAPE))) * 100;

            if (deviation > 10) { deviation = 10; }

            return deviation;
        }

        float DistanceBetweenPointAndOptimalPath(Vector2 startPoint, Vector2 endPoint, Vector2 currentPoint)
        {
            return -1;
        }

        public float GetSmoothnes(List<Vector2> handPosition, float movementTime)
        {
            // The period is time over sample count. Example: 2 s over 100 samples gives 0.02.
            float dataSamplingPeriod = movementTime / handPosition.Count;
            List<float> velocity = GetVelocityList(handPosition, dataSamplingPeriod);

            //Velocity precalculation values
            int NFFT = CalculateNFFT(velocity);

            int KC = CalculateKC(NFFT, dataSamplingPeriod);

            // Sets the step along the normalized frequency axis. Example: KC = 410 gives 1 / 409.
            double settlingTime = 1f / (KC - 1);

            List<float> deltaV = CalculateDeltaV(velocity, NFFT);

            double ni = 0;

            Debug.Log($"KC was {KC}");

            // Adds √(step² + ΔV²) for the first KC spectral differences, which is the curve length
            // up to the cutoff. deltaV holds NFFT − 1 entries, far more than KC.
            for (int i = 0; i < KC; i++)
            {
                ni += System.Math.Sqrt((settlingTime * settlingTime) + (deltaV[i] * deltaV[i]));
            }

            Debug.Log($"ni was {ni}");

            // A longer, bumpier spectrum gives a larger sum and a lower result. A NaN result, such
            // as from a hand that never moves, becomes 0, and anything above 1 is capped before
            // scaling to 0–10.
            float result = 2 / (float)ni;

            Debug.Log($"Result {result}");
            if (float.IsNaN(result) || result < 0)
            {
                result = 0;
            }
            else if (result > 1)
            {
                result = 1;
            }

            return result * 10;
        }

        List<float> GetVelocityList(List<Vector2> handPosition, float dT)
        {
            // Velocity is the length of each step between samples per dT.
            List<float> velocities = new List<float>();
            // n positions give n − 1 speeds, each a step length divided by dT.
            for (int i = 1; i < handPosition.Count; i++)
            {
                velocities.Add((handPosition[i] - handPosition[i - 1]).magnitude);
            }
            for (int i = 0; i < velocities.Count; i++)
            {
                velocities[i] = velocities[i] / dT;
            }
            return velocities;
        }

        List<float> MagnitudeDiff(List<float> list)
        {
            List<float> dif = new List<float>();

            for (int i = 1; i < list.Count; i++)
            {
                dif.Add(list[i] - list[i - 1]);
            }

            return dif;
        }

        int CalculateNFFT(List<float> velocityList)
        {
            // 2 to the power ceil(log2(n) + 4). Example: n = 100 gives ceil(10.64) = 11, so 2048.
            return (int)Mathf.Pow(2, Mathf.Ceil(Mathf.Log(velocityList.Count, 2) + 4));
        }

        /// <summary>
        /// Only the count of frequencies is used, so KC = round((NFFT / 2) × 0.4) and does not
        /// depend on dT. Example: NFFT 2048 gives 1025 frequencies and KC = 410.
        /// </summary>
        int CalculateKC(int NFFT, float dT)
        {
            //linspace 0 to 1 of x where x = (NFFT / 2) + 1
            float linespaceMid = MatlabRound(1f / dT);
            int linespaceNum = (int)(NFFT / 2f) + 1;

            List<float> linespaceF = GetF(linespaceMid, GetLinspace(0, 1, linespaceNum));

            Debug.Log($"Number of f elements {linespaceF.Count}");

            //20% which is the boundary of movement
            return MatlabRound((linespaceF.Count - 1) / 50f * 20);
        }

        List<float> GetLinspace(float x1, float x2, int num)
        {
            float d = (x2 - x1) / (num - 1);

            List<float> linespace = new List<float>();
            Debug.Log(linespace.Count);

            for (int i = 0; i < num; i++)
            {
                linespace.Add(x1 + (i * d));
            }
            return linespace;
        }

        List<float> GetF(float Fs, List<float> linespace)
        {
            float fint = Fs / 2;

            List<float> f = new List<float>();

            foreach (float item in linespace)
            {
                f.Add(item * fint);
            }

            return f;
        }

        List<float> CalculateDeltaV(List<float> velocity, int NFFT)
        {
            // Copies the speeds into NFFT slots and zero-fills the rest. NFFT is at least 16 times
            // the speed count, so nothing is cut.
            double[] ft = CreateY(velocity, NFFT);

            // Padded to the next power of two; NFFT already is one, so the length stays.
            double[] ftWithZeroPadding = GetArrayWithZeroPadding(ft);

            MathNet.Numerics.Complex32[] complex = GetComplexArray(ftWithZeroPadding);

            // Transforms in place. The library's scaling has no effect, because GetAbsoluteY
            // divides every magnitude by the zero-frequency one.
            Fourier.Forward(complex);

            // Returns the NFFT − 1 differences between neighbouring normalized magnitudes.
            return MagnitudeDiff(GetAbsoluteY(complex));
        }

        MathNet.Numerics.Complex32[] GetComplexArray(double[] array)
        {
            MathNet.Numerics.Complex32[] complexArray = new MathNet.Numerics.Complex32[array.Length];

            for (int i = 0; i < array.Length; i++)
            {
                complexArray[i] = new(
                    (float)array[i],
                    0
                    );
            }

            return complexArray;
        }

        double[] GetArrayWithZeroPadding(double[] array)
        {
            // A length that is already a power of two keeps its size. Example: 2048 stays 2048,
            // while 3000 becomes 4096.
            int twoPowerValue = (int)System.Math.Ceiling(Mathf.Log(array.Length, 2));

            double[] paddedArray = new double[(int)Mathf.Pow(2, twoPowerValue)];

            for (int i = 0; i < array.Length; i++)
            {
                paddedArray[i] = array[i];
            }
            return paddedArray;
        }

        double[] CreateY(List<float> velocity, int NFFT)
        {
            double[] FFTArray = new double[NFFT];

            for (int i = 0; i < NFFT; i++)
            {
                if (i < velocity.Count)
                {
                    FFTArray[i] = velocity[i];
                }
                else
                {
                    FFTArray[i] = 0;
                }
            }

            return FFTArray;
        }

        List<float> GetAbsoluteY(MathNet.Numerics.Complex32[] list)
        {
            // Bin 0's magnitude is proportional to the sum of the speeds, so the normalized
            // spectrum starts at 1. An all-zero input divides 0 by 0 and gives NaN.
            float firstValue = AbsComplex(list[0]);
            List<float> Y = new List<float>();

            foreach (MathNet.Numerics.Complex32 number in list)
            {
                Y.Add(AbsComplex(number) / firstValue);
            }

            return Y;
        }

        float AbsComplex(MathNet.Numerics.Complex32 number)
        {
            return Mathf.Sqrt((number.Real * number.Real) + (number.Imaginary * number.Imaginary));
        }

        List<double> DoubleDiff(List<double> list)
        {
            List<double> dif = new List<double>();

            for (int i = 1; i < list.Count; i++)
            {
                dif.Add(list[i] - list[i - 1]);
            }

            return dif;
        }

        public float GetSupport(List<float> armRatio)
        {
            // FilterData only divides each ratio by 100, turning percent into a fraction.
            List<float> filteredArmRatio = FilterData(armRatio);
            List<float> averageValues = new List<float>();

            for (int i = 0; i < filteredArmRatio.Count; i++)
            {
                // The ratios arrive in percent. Only ratios below −10 % count. Support = 1 + their
                // mean as a fraction, clamped to [0, 1] and multiplied by 10. Example: −30 and −50
                // give 0.6, so 6. With no ratio below −10 % the score is 10.
                if (filteredArmRatio[i] < -0.1f)
                {
                    averageValues.Add(filteredArmRatio[i]);
                }
            }
            float support;

            if (averageValues.Count > 0)
            {
                support = 1 + GetAverage(averageValues);
            }
            else
            {
                support = 1;
            }
            if (support > 1) { support = 1; }
            // A mean ratio of −100 % or lower drives support to 0 or below, which is clamped to 0.
            if (support <= 0) { support = 0; }

            return support * 10;
        }

        List<float> FilterData(List<float> armRatio)
        {
            List<float> retVal = new List<float>();
            foreach (var item in armRatio)
            {
                retVal.Add(item / 100);
            }

            Debug.Log($"TODO: Filter arm ratio data.");

            return retVal;
        }

        float GetAverage(List<float> list)
        {
            float sum = 0;
            foreach (float item in list)
            {
                sum += item;
            }
            // An empty list would give 0 / 0, but GetSupport only calls this with at least one
            // value.
            return sum / list.Count;
        }

        public float GetMovementTime() {
            return -1;
        }

        int MatlabRound(float value)
        {
            // Halves round away from zero, so 2.5 gives 3 and −2.5 gives −3, where Math.Round's
            // default would give 2 and −2.
            return (int)System.Math.Round(value, System.MidpointRounding.AwayFromZero);
        }
    }
}
