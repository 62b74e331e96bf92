// Stand-in for DSPLib, outside code that no registry serves: the transform is handed on to FftSharp.
// The spectrum has one value per input sample (zero padding included).
using System;
using System.Linq;
using System.Numerics;

namespace DSPLib
{
    public class FFT
    {
        private uint length;

        public void Initialize(uint inputDataLength, uint zeroPaddingLength)
        {
            length = inputDataLength + zeroPaddingLength;
        }

        public Complex[] Execute(double[] timeSeries)
        {
            double[] padded = new double[length];
            Array.Copy(timeSeries, padded, Math.Min(timeSeries.Length, padded.Length));
            return FftSharp.FFT.Forward(padded);
        }
    }

    public static class DSP
    {
        public static class ConvertComplex
        {
            public static double[] ToMagnitude(Complex[] rawFFT)
            {
                return rawFFT.Select(c => c.Magnitude).ToArray();
            }
        }
    }
}
