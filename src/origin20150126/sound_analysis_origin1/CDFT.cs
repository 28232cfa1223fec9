/*
 * Starts the Windows Forms application with MainForm and provides CFFT, which turns frames of
 * 16-bit samples into an interleaved complex spectrum and back. The forward path windows a frame
 * with do_window, then my_CDFT zero-fills the imaginary parts and calls myFFT_Class.cdft.
 * get_half_Power turns that spectrum into decibel values, and get_windowed_IFFTed_result returns
 * it to short samples through my_ICDFT and inv_WindowFunc. Both transform directions reuse the
 * same work area and table, sized from the frame length fixed at construction. my_ICDFT overwrites
 * the spectrum it is given, so get_half_Power must run before an inverse on the same array.
 */
using System;
using System.Windows.Forms;

namespace myDirectSoundCapture1
{
    static class Program
    {
        /// <summary>
        /// アプリケーションのメイン エントリ ポイントです。
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            // Run blocks until the main form closes.
            Application.Run(new MainForm());
        }
    }

    public class CFFT
    {
        /// <summary>
        /// Count N of real samples per frame; complex buffers hold 2N doubles.
        /// </summary>
        private int number_of_sampling;
        private int samples_per_second;
        /// <summary>
        /// Equals samples_per_second / N, for example 44100 / 1024 ≈ 43.07; it only scales power in
        /// get_half_Power.
        /// </summary>
        private double inv_Sampling_time;

        private int[] work_area_bit_reversal2;
        private int[] work_area_bit_reversal;
        private double[] sin_cos_table;

        private double[] w1;
        private double[] w2;

        unsafe public short[] get_windowed_IFFTed_windowed_FFTed_capture_data(int selected_windowFunc, short[] d)
        {
            double[] IFFTed_truncated;
            double[] truncated;

            double[] my_inverse_FFTed_truncated = new double[d.Length];


            short[] ready_to_play_sound = new short[d.Length];

            truncated = get_windowed_FFTed_capture_data(selected_windowFunc, d);

            IFFTed_truncated = my_ICDFT(truncated);

            // Copies the first d.Length values; Array.Copy throws ArgumentException if d.Length
            // exceeds N.
            System.Array.Copy(IFFTed_truncated, my_inverse_FFTed_truncated, my_inverse_FFTed_truncated.Length);


            fixed (double* p_source = &my_inverse_FFTed_truncated[0])
            {
                fixed (short* p_destination = &ready_to_play_sound[0])
                {
                    myFFT.myFFT_Class.inv_WindowFunc(selected_windowFunc, ready_to_play_sound.Length, p_source, p_destination);
                }
            }

            return ready_to_play_sound;
        }

        unsafe public short[] get_windowed_IFFTed_result(int selected_WindowFunc, int capture_data_length, double[] spectrum)//spectrumはget_windowed_FFTed_capture_dataのreturn
        {
            short[] result = new short[number_of_sampling];
            double[] IFFTed;

     
            // The transform runs on spectrum itself, so the caller's array no longer holds the
            // spectrum afterwards.
            IFFTed = my_ICDFT(spectrum);
           
            fixed (double* p_source = &IFFTed[0])
            {
                fixed (short* p_destination = &result[0])
                {
                    myFFT.myFFT_Class.inv_WindowFunc(selected_WindowFunc, result.Length, p_source, p_destination);
                }
            }
          
            return result;
        }

        public double[] get_half_Power(double[] spectrum)
        {
            double[] result = new double[number_of_sampling / 2];

            for (int i = 0; i < number_of_sampling / 2; ++i)
            {
                // Bin i reads re at 2i and im at 2i+1; re=3, im=4 gives 10·log10(25·scale), and a
                // zero bin gives negative infinity.
                result[i] = 10 * Math.Log10(inv_Sampling_time * (spectrum[2 * i] * spectrum[2 * i] + spectrum[2 * i + 1] * spectrum[2 * i + 1]));
            }

            return result;
        }

        public CFFT(int samples_per_sec, int sampling_number)
        {

            number_of_sampling = sampling_number;
            samples_per_second = samples_per_sec;

            // Work area gets 2 + √N ints and the table gets N/2 doubles; both are reused by every
            // forward and inverse call.
            work_area_bit_reversal2 = new int[2 + (int)Math.Sqrt(number_of_sampling)];
            sin_cos_table = new double[number_of_sampling / 2];
            inv_Sampling_time = (double)samples_per_second / sampling_number;

        }

        unsafe public double[] my_CDFT(double[] samples)
        {
            double[] result = new double[number_of_sampling * 2];

            // Real samples go to even slots and odd slots stay zero: [a,b,c,d] becomes
            // [a,0,b,0,c,0,d,0].
            for (int i = 0; i < number_of_sampling; ++i)
            {
                result[2 * i] = samples[i];
            }

            fixed (double* p_data = &result[0])
            {
                fixed (int* p_work_area = &work_area_bit_reversal2[0])
                {
                    // Element zero is reset before each transform, matching the note in my_ICDFT.
                    p_work_area[0] = 0;
                    fixed (double* p_table = &sin_cos_table[0])
                    {
                        // Length is given as 2N doubles; -1 selects the forward direction.
                        myFFT.myFFT_Class.cdft(number_of_sampling * 2, -1, p_data, p_work_area, p_table);
                    }
                }
            }
            return result;
        }

        unsafe public double[] my_ICDFT(double[] spectrum)
        {//引数は偶数番目が実数部で奇数番目が虚数部
            double[] result;

            fixed (double* p_data = &spectrum[0])
            {
                fixed (int* p_work_area = &work_area_bit_reversal2[0])
                {
                    p_work_area[0] = 0;//初期化はこれだけで十分
                    fixed (double* p_table = &sin_cos_table[0])
                    {
                        myFFT.myFFT_Class.cdft(number_of_sampling * 2, 1, p_data, p_work_area, p_table);//1で逆変換
                    }
                }
            }

            result = new double[number_of_sampling];
            for (int i = 0; i < number_of_sampling; ++i)
            {
                // Keeps only the real parts, divided by N to scale the inverse; imaginary parts
                // are dropped.
                result[i] = spectrum[2 * i] / number_of_sampling;
            }

            return result;
        }

        unsafe public double[] do_window(int select, short[] source)
        {
            double[] result = new double[number_of_sampling];
            // Source needs at least one element, since &source[0] throws IndexOutOfRangeException
            // on an empty array.
            fixed (short* p_source = &source[0])
            {
                fixed (double* p_destination = &result[0])
                {
                    myFFT.myFFT_Class.WindowFunc(select, number_of_sampling, p_source, p_destination);
                }
            }
            return result;
        }

        private void make_w1_w2(int win_frame_size)
        {
            w1 = new double[win_frame_size];
            w2 = new double[win_frame_size];

            for (int i = 0; i < win_frame_size; ++i)
            {
                w1[i] = (1.0 + Math.Cos(i * Math.PI / (win_frame_size - 1.0))) / 2.0;
                w2[i] = (1.0 + Math.Cos(((-1.0) * (win_frame_size - 1.0) + i) * Math.PI / (win_frame_size - 1.0))) / 2.0;
            }
        }

        public short[] get_newCaptureData_for_short_time_FFT(
            short[] former, short[] current)
        {
            short[] result = new short[former.Length];

            // Unequal lengths give an all-zero buffer instead of a joined frame.
            if (former.Length != current.Length)
            {
                return result;
            }

            // For length 8, result[0..3] = former[4..7] and result[4..7] = current[0..3]; for odd
            // lengths the last element stays zero.
            System.Array.Copy(former, result.Length / 2, result, 0, result.Length / 2);
            System.Array.Copy(current, 0, result, result.Length / 2, result.Length / 2);

            return result;
        }

        public double[] get_windowed_FFTed_capture_data(
            int sel, short[] s)
        {
            // The windowed frame has N doubles, and the result is the 2N-double interleaved
            // spectrum.
            double[] truncated = this.do_window(sel, s);

            return my_CDFT(truncated);

        }
    }
}
