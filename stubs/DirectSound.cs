// Stand-in for Managed DirectX's DirectSound capture, as no sound card is here: CaptureBuffer.Read
// gives the next samples of the raw 16-bit mono file named by CAPTURE_FILE, round and round, or silence.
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
        private int position;

        public CaptureBuffer(CaptureBufferDescription description, Capture parent)
        {
            string file = Environment.GetEnvironmentVariable("CAPTURE_FILE");
            sound = string.IsNullOrEmpty(file) ? new byte[2] : File.ReadAllBytes(file);
        }

        public void Start(bool looping)
        {
        }

        public Array Read(int buffer_starting_location, Type returned_data_type, LockFlag flag, params int[] ranks)
        {
            short[] result = new short[ranks[0]];
            for (int i = 0; i < result.Length; ++i)
            {
                result[i] = BitConverter.ToInt16(sound, position);
                position = (position + 2) % (sound.Length & ~1);
            }
            return result;
        }
    }
}
