/*
 * Scores how well a measured set of spectral peaks matches each candidate note spectrum and picks
 * the candidate with the lowest score. One part is a predicted-to-measured error, summed over the
 * ideal partials up to the one nearest the highest measured peak. The other is a
 * measured-to-predicted error, summed over every measured peak. Each part is averaged, and the
 * second is scaled by the constructor's factor. Both directions find nearest frequencies with a
 * binary search that expects ascending lists. ERROR_LIST is cleared and reused on every call, so
 * its contents belong to the latest call.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using System.Linq;

public class TwoWayMismatchAnalyzer
{
    /// <summary>
    /// Keyed and sorted by error, so the first entry is the best match; two spectra with exactly
    /// the same error cannot both be stored.
    /// </summary>
    readonly SortedDictionary<double, NoteSpectrum> ERROR_LIST;
    readonly float P_TO_M_WEIGTH;
    readonly float P_WEIGHT = 0.5f;
    readonly float Q_WEIGHT = 1.4f;
    /// <summary>
    /// P_WEIGHT, Q_WEIGHT and R_WEIGHT are the exponent, scale and offset in the per-peak error
    /// term.
    /// </summary>
    readonly float R_WEIGHT = 0.5f;

    public TwoWayMismatchAnalyzer(float pToMWeight)
    {
        P_TO_M_WEIGTH = pToMWeight;
        ERROR_LIST = new SortedDictionary<double, NoteSpectrum>();
    }

    public NoteSpectrum findBestMatchingSpectrum(PeakDetector.PeakList peaks, HashSet<NoteSpectrum> spectra)
    {
        ERROR_LIST.Clear();
        foreach (NoteSpectrum noteSpectrum in spectra)
        {
            try
            {
                // Add throws on a duplicate error, and the catch then skips that spectrum, so on a
                // tie the one enumerated first is kept. Any other exception from scoring also just
                // skips that spectrum.
                ERROR_LIST.Add(getErrorForSpectrum(noteSpectrum, peaks), noteSpectrum);
            }
            catch
            {
                continue;
            }
        }

        // First takes the smallest error; if no spectrum was scored, First throws.
        return (ERROR_LIST.First()).Value;
    }

    /// <summary>
    /// Scores the same way as findBestMatchingSpectrum but returns the whole sorted table. That
    /// table is the shared ERROR_LIST, so the next call on this analyzer clears it.
    /// </summary>
    public SortedDictionary<double, NoteSpectrum> ReturnErrorForSpectras(PeakDetector.PeakList peaks, HashSet<NoteSpectrum> spectra)
    {
        ERROR_LIST.Clear();
        foreach (NoteSpectrum noteSpectrum in spectra)
        {
            try
            {
                ERROR_LIST.Add(getErrorForSpectrum(noteSpectrum, peaks), noteSpectrum);
            }
            catch
            {
                continue;
            }
        }

        return ERROR_LIST;
    }

    private double getErrorForSpectrum(NoteSpectrum noteSpectrum, PeakDetector.PeakList peaks)
    {
        // get ideal spectrum with frequencies
        List<double> fIdealSpectrum = noteSpectrum.getSpectrum();

        // how many peaks should be expected: those up to the one nearest the highest measured peak
        int nPredictedPeaks = findNearestPeak(peaks.getHighestFrequency(), fIdealSpectrum, fIdealSpectrum.Count) + 1;

        // how many peaks were found
        int nPeaks = peaks.getNumberOfPeaks();

        // E.g. with 3 predicted peaks, 4 measured peaks and weight 1, errors 0.6 and 2.0 give
        // 0.6/3 + 1*(2.0/4) = 0.7.
        double predictedToMeasuredError = getPredictedToMeasuredError(fIdealSpectrum, peaks, nPredictedPeaks);
        double measuredToPredictedError = getMeasuredToPredictedError(fIdealSpectrum, peaks);

        // With zero peaks this divides by zero.
        return predictedToMeasuredError / nPredictedPeaks + P_TO_M_WEIGTH * (measuredToPredictedError / nPeaks);
    }

    private double getMeasuredToPredictedError(List<double> idealSpectrum, PeakDetector.PeakList peaks)
    {
        double error = 0;

        // iterate through all measured frequencies
        for (int m = 0; m < peaks.getNumberOfPeaks(); m++)
        {
            // current measured frequency
            double currentMeasuredFreq = peaks.getFrequency(m);

            // currently closest predicted peak
            int nearestPredictedPeak = findNearestPeak(currentMeasuredFreq, idealSpectrum, idealSpectrum.Count);
            double predictedFreq = idealSpectrum[nearestPredictedPeak];

            // calculate partial errors
            // absolute frequency error
            double freqDifference = Math.Abs(currentMeasuredFreq - predictedFreq);
            // relative amplitude difference
            double currentAmplitude = peaks.getAmplitude(m);
            // Term is d*f^-0.5 + (a/amax)*(1.4*d*f^-0.5 - 0.5), with d the frequency gap. E.g. f =
            // 400, d = 4 and a = amax give 0.2 + (0.28 - 0.5) = -0.02, so strong, well-matched
            // peaks lower the total.
            float amplitudeDiff = (float)(freqDifference * Math.Pow(currentMeasuredFreq, -P_WEIGHT) + currentAmplitude / peaks.getHighestAmplitude() * (Q_WEIGHT * freqDifference * Math.Pow(currentMeasuredFreq, -P_WEIGHT) - R_WEIGHT));

            // add to total error
            error += amplitudeDiff;
        }

        return error;

    }

    /// <summary>
    /// Same per-peak term, but it walks the first nPredictedPeaks ideal frequencies and uses the
    /// amplitude of the nearest measured peak; the sum is kept as a float.
    /// </summary>
    private float getPredictedToMeasuredError(List<double> idealSpectrum, PeakDetector.PeakList peaks, int nPredictedPeaks)
    {
        float error = 0;

        // iterate through all predicted peaks
        for (int k = 0; k < nPredictedPeaks; k++)
        {
            // current ideal frequency
            double currentIdealFrequency = idealSpectrum[k];

            // find the closest measured frequency to this ideal frequency
            int nearestMeasuredFreq = findNearestPeak(currentIdealFrequency, peaks);
            double measuredFreq = peaks.getFrequency(nearestMeasuredFreq);

            // calculate partial errors

            // absolute frequency error
            double freqDifference = Math.Abs(currentIdealFrequency - measuredFreq);
            // relative amplitude difference
            double currentAmplitude = peaks.getAmplitude(nearestMeasuredFreq);
            float amplitudeDiff = (float)(freqDifference * Math.Pow(currentIdealFrequency, -P_WEIGHT) + currentAmplitude / peaks.getHighestAmplitude() * (Q_WEIGHT * freqDifference * Math.Pow(currentIdealFrequency, -P_WEIGHT) - R_WEIGHT));

            // add to total error
            error += amplitudeDiff;
        }

        return error;
    }

    /// <summary>
    /// Binary search among the first numberOfPeaks entries for the index closest to harmonicFreq.
    /// At each step it stops when the middle entry is closer than both neighbours; otherwise it
    /// moves toward the closer neighbour. E.g. for [100, 200, 300, 400] and 290, middle 1 has the
    /// closer upper neighbour, so low becomes 2; then 300 at index 2 beats both neighbours and is
    /// returned.
    /// </summary>
    private int findNearestPeak(double harmonicFreq, List<double> peakList, int numberOfPeaks)
    {
        // if there is only one peak, return index 0
        if (peakList.Count == 1)
        {
            // A one-element list needs no search.
            return 0;
        }

        int low = 0;
        int high = numberOfPeaks - 1;
        int middle = low + ((high - low) / 2);

        while (low <= high)
        {
            middle = low + ((high - low) / 2);

            double diff1 = Math.Abs(peakList[middle] - harmonicFreq);

            // check for special cases first
            if (middle == 0)
            {
                // At index 0 only the right neighbour is compared; this reads index 1, so at least
                // two entries must exist here.
                double diff2 = Math.Abs(peakList[middle + 1] - harmonicFreq);
                if (diff1 > diff2)
                {
                    return middle + 1;
                }
                else
                {
                    return middle;
                }
            }
            else if (middle == numberOfPeaks - 1)
            {
                // At the last index only the left neighbour is compared.
                double diff3 = Math.Abs(peakList[middle - 1] - harmonicFreq);
                if (diff1 > diff3)
                {
                    return middle - 1;
                }
                else
                {
                    return middle;
                }
            }

            // else look on the lower, upper and middle pointer to see if its the minimum distance
            double lowerNeighbour = Math.Abs(peakList[middle - 1] - harmonicFreq);
            double upperNeighbour = Math.Abs(peakList[middle + 1] - harmonicFreq);
            // The comparisons are strict, so a tie with a neighbour does not stop the search here.
            if (diff1 < lowerNeighbour && diff1 < upperNeighbour)
            {
                return middle;
            }

            // When the two neighbours are equally close, the search moves upward.
            if (lowerNeighbour < upperNeighbour)
            {
                high = middle - 1;
            }
            else
            {
                low = middle + 1;
            }
        }

        // Reached only once low passes high; middle then holds the last index tried.
        return middle;
    }

    /// <summary>
    /// Searches only the first getNumberOfPeaks entries of the peak list's frequencies.
    /// </summary>
    private int findNearestPeak(double harmonicFreq, PeakDetector.PeakList peaks)
    {
        return findNearestPeak(harmonicFreq, peaks.getFrequencies(), peaks.getNumberOfPeaks());
    }
}
