using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

public class HearingTests : World
{
    readonly ITestOutputHelper output;
    public HearingTests(ITestOutputHelper output) { this.output = output; }

    private static float[] Samples(double frequency, int count)
    {
        float[] samples = new float[count];
        Tone(frequency).GetData(samples, 0);
        return samples;
    }

    [Theory]
    [InlineData(440.0, 48)]
    [InlineData(261.6, 39)]
    [InlineData(110.0, 24)]
    [InlineData(880.0, 60)]
    [InlineData(196.0, 34)]
    public void ATonesNoteHasTheLowestError(double frequency, int note)
    {
        FrequencyAnalyzer analyzer = new FrequencyAnalyzer(22050, 44100);
        analyzer.setBuffer(Samples(frequency, 22050));
        var errors = analyzer.GetErrorForSpectras();
        foreach (var e in errors.Take(5)) output.WriteLine(e.Key + " " + e.Value.getNotes().First());
        Assert.Equal(note, errors.First().Value.getNotes().Single());
    }
}
