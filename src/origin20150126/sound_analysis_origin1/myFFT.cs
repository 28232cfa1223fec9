/*
 * Provides an in-place radix-2 complex FFT over interleaved re/im doubles, plus helpers that apply
 * a window to 16-bit samples or divide it back out. cdft builds its cosine table lazily, reorders
 * the data by bit reversal, then runs butterfly passes of doubling length.
 */
using System;

namespace myFFT
{
    public class myFFT_Class
    {
        unsafe public static void cdft(int n, int isgn, double* a, int* ip, double* w)
        {
            // n counts doubles, so m is the number of complex points and must be a power of two.
            // ip[0] records the m that w was built for, and w needs m/2 entries.
            int m = n / 2;
            if (ip[0] != m)
            {
                for (int k = 0; k < m / 2; ++k)
                {
                    w[k] = Math.Cos(2 * Math.PI * k / m);
                }
                ip[0] = m;
            }

            // j tracks i bit-reversed: for m = 8, i = 1, 2, 3 give j = 4, 2, 6. Swapping only when
            // i < j moves each pair exactly once.
            for (int i = 1, j = 0; i < m; ++i)
            {
                int bit = m >> 1;
                for (; (j & bit) != 0; bit >>= 1)
                {
                    j ^= bit;
                }
                j ^= bit;
                if (i < j)
                {
                    double re = a[2 * i];
                    double im = a[2 * i + 1];
                    a[2 * i] = a[2 * j];
                    a[2 * i + 1] = a[2 * j + 1];
                    a[2 * j] = re;
                    a[2 * j + 1] = im;
                }
            }

            for (int len = 2; len <= m; len <<= 1)
            {
                for (int i = 0; i < m; i += len)
                {
                    for (int k = 0; k < len / 2; ++k)
                    {
                        int t = k * (m / len);
                        double c = w[t];
                        // cos(2π(t − m/4)/m) equals sin(2πt/m), so the cosine table also supplies
                        // the sine. isgn −1 multiplies by e^(−i2πt/m), a forward transform; +1
                        // gives an unscaled inverse.
                        double s = isgn * w[Math.Abs(t - m / 4)];
                        int p = 2 * (i + k);
                        int q = p + len;
                        double re = a[q] * c - a[q + 1] * s;
                        double im = a[q] * s + a[q + 1] * c;
                        a[q] = a[p] - re;
                        a[q + 1] = a[p + 1] - im;
                        a[p] += re;
                        a[p + 1] += im;
                    }
                }
            }
        }

        private static double window(int select, int n, int i)
        {
            if (select == 1)
            {
                return 0.5 - 0.5 * Math.Cos(2 * Math.PI * i / n);
            }
            if (select == 2)
            {
                return 0.54 - 0.46 * Math.Cos(2 * Math.PI * i / n);
            }
            return 1.0;
        }

        unsafe public static void WindowFunc(int select, int n, short* src, double* dst)
        {
            for (int i = 0; i < n; ++i)
            {
                dst[i] = src[i] * window(select, n, i);
            }
        }

        unsafe public static void inv_WindowFunc(int select, int n, double* src, short* dst)
        {
            for (int i = 0; i < n; ++i)
            {
                double w = window(select, n, i);
                // Hanning is zero at i = 0, where the sample cannot be recovered, so 0 is written
                // there instead of dividing by zero.
                dst[i] = w == 0 ? (short)0 : (short)Math.Round(src[i] / w);
            }
        }
    }
}
