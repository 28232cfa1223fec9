// Stand-in for Managed DirectX's DirectSound capture, as no sound card is here: from Start, it captures
// CAPTURE_FILE (raw 16-bit mono, looping) or silence in real time into its ring.
using System;
using System.IO;

namespace Microsoft.DirectX.DirectSound
{
    public enum WaveFormatTag { Pcm = 1 }

    public enum LockFlag { None = 0 }

    public struct WaveFormat
    {
        public WaveFormatTag FormatTag;
        public short Channels;
        public int SamplesPerSecond;
        public short BitsPerSample;
        public short BlockAlign;
        public int AverageBytesPerSecond;
    }

    public class CaptureBufferDescription
    {
        public WaveFormat Format;
        public int BufferBytes;
    }

    public class Capture
    {
    }

    public class CaptureBuffer
    {
        private byte[] sound;
        private CaptureBufferDescription description;
        private DateTime start;

        public CaptureBuffer(CaptureBufferDescription description, Capture parent)
        {
            string file = Environment.GetEnvironmentVariable("CAPTURE_FILE");
            sound = string.IsNullOrEmpty(file) ? new byte[2] : File.ReadAllBytes(file);
            this.description = description;
        }

        /// <summary>
        /// The looping flag is ignored here and the clock keeps running, whereas in DirectSound
        /// Start(false) stops capturing at the buffer end.
        /// </summary>
        public void Start(bool looping)
        {
            start = DateTime.UtcNow;
        }

        private long captured_bytes()
        {
            return (long)((DateTime.UtcNow - start).TotalSeconds * description.Format.AverageBytesPerSecond) & ~1L;
        }

        public void GetCurrentPosition(out int capture_position, out int read_position)
        {
            // Both positions are the same here, while DirectSound reports a read position that
            // lags the capture position.
            capture_position = read_position = (int)(captured_bytes() % description.BufferBytes);
        }

        public Array Read(int buffer_starting_location, Type returned_data_type, LockFlag flag, params int[] ranks)
        {
            long end = captured_bytes();
            int buffer_bytes = description.BufferBytes;
            short[] result = new short[ranks[0]];
            for (int i = 0; i < result.Length; ++i)
            {
                long at = end - buffer_bytes + (buffer_starting_location + 2 * i + buffer_bytes - end % buffer_bytes) % buffer_bytes;
                result[i] = BitConverter.ToInt16(sound, (int)(at % (sound.Length & ~1)));
            }
            return result;
        }
    }
}
