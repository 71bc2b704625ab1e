// Stand-in for the ADPCM encoder (Tools\HT_ADPCM_Encode.exe) that PelneRia runs, which is not part
// of this product's code. HT_ADPCM_Encode.exe "<in.wav>" writes "<in>.cod", laid out like
// HT_PCM12_Encode's: 8 identifier bytes, the sample rate, the payload length, the payload and the
// "_cod" trailer. The payload is the WAV's first channel as 4-bit IMA ADPCM (low nibble first,
// padded to whole 16-bit words with the last sample).
using System;
using System.IO;
using System.Text;
using NAudio.Wave;

namespace HT_ADPCM_Encode
{
    class Program
    {
        static readonly int[] IndexTable = { -1, -1, -1, -1, 2, 4, 6, 8 };

        static readonly int[] StepTable =
        {
            7, 8, 9, 10, 11, 12, 13, 14, 16, 17, 19, 21, 23, 25, 28, 31, 34, 37, 41, 45,
            50, 55, 60, 66, 73, 80, 88, 97, 107, 118, 130, 143, 157, 173, 190, 209, 230, 253, 279, 307,
            337, 371, 408, 449, 494, 544, 598, 658, 724, 796, 876, 963, 1060, 1166, 1282, 1411, 1552, 1707, 1878, 2066,
            2272, 2499, 2749, 3024, 3327, 3660, 4026, 4428, 4871, 5358, 5894, 6484, 7132, 7845, 8630, 9493, 10442, 11487, 12635, 13899,
            15289, 16818, 18500, 20350, 22385, 24623, 27086, 29794, 32767
        };

        static int Main(string[] args)
        {
            if (args.Length != 1 || !File.Exists(args[0]))
            {
                Console.WriteLine("Usage: HT_ADPCM_Encode.exe \"<in.wav>\"");
                return 1;
            }

            int sampleRate;
            float[] samples;
            using (WaveFileReader reader = new WaveFileReader(args[0]))
            {
                sampleRate = reader.WaveFormat.SampleRate;
                int channels = reader.WaveFormat.Channels;
                ISampleProvider provider = reader.ToSampleProvider();
                float[] all = new float[reader.SampleCount * channels];
                int read = provider.Read(all, 0, all.Length);
                samples = new float[(read / channels + 3) / 4 * 4];
                for (int i = 0; i < samples.Length; i++)
                {
                    samples[i] = all[Math.Min(i, read / channels - 1) * channels];
                }
            }

            byte[] payload = new byte[samples.Length / 2];
            int predicted = 0;
            int index = 0;
            for (int i = 0; i < samples.Length; i++)
            {
                int sample = (int)Math.Max(short.MinValue, Math.Min(short.MaxValue, Math.Round(samples[i] * 32768.0)));
                int step = StepTable[index];
                int difference = sample - predicted;
                int code = 0;
                if (difference < 0)
                {
                    code = 8;
                    difference = -difference;
                }
                // Quantises the difference in three bits of step, step/2 and step/4, as the
                // decoder adds them back.
                int delta = step >> 3;
                for (int bit = 4; bit > 0; bit >>= 1, step >>= 1)
                {
                    if (difference >= step)
                    {
                        code |= bit;
                        difference -= step;
                        delta += step;
                    }
                }
                predicted = Math.Max(short.MinValue, Math.Min(short.MaxValue, predicted + ((code & 8) != 0 ? -delta : delta)));
                index = Math.Max(0, Math.Min(StepTable.Length - 1, index + IndexTable[code & 7]));
                payload[i / 2] |= (byte)(i % 2 == 0 ? code : code << 4);
            }

            using (BinaryWriter writer = new BinaryWriter(File.Create(Path.ChangeExtension(args[0], ".cod"))))
            {
                writer.Write(Encoding.ASCII.GetBytes("HT_adpcm"));
                writer.Write(sampleRate);
                writer.Write(payload.Length);
                writer.Write(payload);
                writer.Write(Encoding.ASCII.GetBytes("_cod"));
            }
            return 0;
        }
    }
}
