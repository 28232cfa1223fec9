/*
 * Captures 16-bit mono audio at 44.1 kHz into a 64 KiB ring buffer and, on a timer, turns each new
 * 1024-sample block into a power spectrum drawn as a line. timer_Tick shares read_offset, former
 * and power with OnPaint. It reads every complete block past read_offset, pairs it with the
 * previous block, windows and transforms it, and keeps only the last block's 512 power values for
 * painting.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Microsoft.DirectX.DirectSound;

namespace myDirectSoundCapture1
{
    public class MainForm : Form
    {
        private CFFT fft = new CFFT(44100, 1024);
        private CaptureBuffer capture_buffer;
        /// <summary>
        /// Zeros until the first block arrives, so the first frame begins with silence.
        /// </summary>
        private short[] former = new short[1024];
        private int read_offset;
        private double[] power = new double[512];
        private ComboBox window_select = new ComboBox();
        private Timer timer = new Timer();

        public MainForm()
        {
            Text = "sound_analysis_origin1";
            ClientSize = new Size(512, 256);
            DoubleBuffered = true;
            window_select.DropDownStyle = ComboBoxStyle.DropDownList;
            window_select.Items.AddRange(new object[] { "Rectangular", "Hanning", "Hamming" });
            window_select.SelectedIndex = 1;
            Controls.Add(window_select);

            WaveFormat format = new WaveFormat();
            format.FormatTag = WaveFormatTag.Pcm;
            format.Channels = 1;
            format.SamplesPerSecond = 44100;
            format.BitsPerSample = 16;
            format.BlockAlign = 2;
            format.AverageBytesPerSecond = 88200;
            CaptureBufferDescription description = new CaptureBufferDescription();
            description.Format = format;
            description.BufferBytes = 65536;
            capture_buffer = new CaptureBuffer(description, new Capture());
            capture_buffer.Start(true);

            timer.Interval = 23;
            timer.Tick += new EventHandler(timer_Tick);
            timer.Start();
        }

        private void timer_Tick(object sender, EventArgs e)
        {
            capture_buffer.GetCurrentPosition(out int capture_position, out int read_position);
            // Counts the unread bytes modulo the ring: read_position 1000 and read_offset 63488
            // give 3048, so one 2048-byte block is read. If ticks run late, the loop drains every
            // full block.
            while ((read_position - read_offset + 65536) % 65536 >= 2048)
            {
                short[] current = (short[])capture_buffer.Read(read_offset, typeof(short), LockFlag.None, 1024);
                power = fft.get_half_Power(fft.get_windowed_FFTed_capture_data(window_select.SelectedIndex, fft.get_newCaptureData_for_short_time_FFT(former, current)));
                former = current;
                // 65536 is a multiple of 2048, so a block never straddles the end of the ring.
                read_offset = (read_offset + 2048) % 65536;
            }
            Invalidate();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            PointF[] points = new PointF[power.Length];
            for (int i = 0; i < power.Length; ++i)
            {
                // Flips y so that power 0 sits on the bottom row, and clamps negative power to 0.
                points[i] = new PointF(i, ClientSize.Height - 1 - (float)Math.Max(power[i], 0));
            }
            e.Graphics.DrawLines(Pens.Blue, points);
        }
    }
}
