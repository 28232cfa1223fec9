/*
 * xUnit tests check CFFT's spectrum of a pure tone, its transform against a direct DFT, the
 * window-transform-inverse round trip and frame assembly. They then run MainForm against the stub
 * capture fed with a ramp file.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using myDirectSoundCapture1;
using Xunit;

public class CFFT_tests
{
    private static short[] sine(int n, int bin)
    {
        short[] s = new short[n];
        for (int i = 0; i < n; ++i)
        {
            // A whole number of cycles (bin) fits in n samples, so the tone lands exactly on that
            // frequency bin.
            s[i] = (short)(10000 * Math.Sin(2 * Math.PI * bin * i / n));
        }
        return s;
    }

    [Fact]
    public void spectrum_peaks_at_the_tone_bin()
    {
        CFFT fft = new CFFT(44100, 64);
        double[] power = fft.get_half_Power(fft.get_windowed_FFTed_capture_data(1, sine(64, 5)));
        Assert.Equal(5, Array.IndexOf(power, power.Max()));
    }

    [Fact]
    public void my_CDFT_is_the_DFT()
    {
        double[] x = new double[16];
        for (int i = 0; i < 16; ++i)
        {
            x[i] = (i * 7 % 5) - 2.0 + i / 3.0;
        }
        // The result interleaves real and imaginary parts, 32 doubles for 16 points, and the minus
        // sign below makes this the forward transform.
        double[] X = new CFFT(44100, 16).my_CDFT(x);
        for (int k = 0; k < 16; ++k)
        {
            double re = 0, im = 0;
            for (int j = 0; j < 16; ++j)
            {
                re += x[j] * Math.Cos(2 * Math.PI * j * k / 16);
                im -= x[j] * Math.Sin(2 * Math.PI * j * k / 16);
            }
            Assert.Equal(re, X[2 * k], 9);
            Assert.Equal(im, X[2 * k + 1], 9);
        }
    }

    [Fact]
    public void spectrum_goes_back_to_the_samples()
    {
        CFFT fft = new CFFT(44100, 64);
        short[] s = sine(64, 3);
        // Puts a nonzero sample where the Hanning window is zero, so only the Hanning round trip
        // loses it and gives 0 at index 0. Rectangular (0) and Hamming (2) return every sample
        // unchanged.
        s[0] = 1234;
        Assert.Equal(s, fft.get_windowed_IFFTed_windowed_FFTed_capture_data(2, s));
        Assert.Equal(s, fft.get_windowed_IFFTed_result(0, s.Length, fft.get_windowed_FFTed_capture_data(0, s)));
        short[] hanning = fft.get_windowed_IFFTed_windowed_FFTed_capture_data(1, s);
        Assert.Equal(0, hanning[0]);
        Assert.Equal(s.Skip(1), hanning.Skip(1));
    }

    [Fact]
    public void short_time_frame_half_overlaps_two_blocks()
    {
        CFFT fft = new CFFT(44100, 8);
        short[] former = { 0, 1, 2, 3, 4, 5, 6, 7 };
        short[] current = { 8, 9, 10, 11, 12, 13, 14, 15 };
        Assert.Equal(new short[] { 4, 5, 6, 7, 8, 9, 10, 11 }, fft.get_newCaptureData_for_short_time_FFT(former, current));
        // A current block shorter than the frame yields an all-zero frame of full length.
        Assert.Equal(new short[8], fft.get_newCaptureData_for_short_time_FFT(former, new short[4]));
    }

    [Fact]
    public void main_window_captures_a_block_in_order()
    {
        string file = Path.GetTempFileName();
        // Each little-endian sample equals its index, so a block read in order is 1024 consecutive
        // values.
        File.WriteAllBytes(file, Enumerable.Range(0, 30000).SelectMany(i => BitConverter.GetBytes((short)i)).ToArray());
        Environment.SetEnvironmentVariable("CAPTURE_FILE", file);
        MainForm form = new MainForm();
        // 100 ms at 88200 bytes per second is about 8820 bytes, several 2048-byte blocks for the
        // tick to read.
        Thread.Sleep(100);
        typeof(MainForm).GetMethod("timer_Tick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, new object[] { null, null });
        short[] former = (short[])typeof(MainForm).GetField("former", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
        // Blocks start at multiples of 2048 bytes, so the expected run begins at former[0] rounded
        // down to a multiple of 1024.
        Assert.Equal(Enumerable.Range(former[0] / 1024 * 1024, 1024).Select(i => (short)i), former);
    }
}
