// Stand-in for the SBC encoder (Tools\encode.exe) that PelneRia runs: no served package has one,
// and a real one would outgrow its caller. It keeps the encoder's call and output size:
//   encode.exe 0 "<in.pcm>" "<out.bin>" <bandwidth> <bitrate>
// reads 16-bit mono PCM and writes one frame of bitrate/50/8 bytes for every 320 samples (a last
// partial frame counts). Each byte of a frame is the mean of its share of the frame's samples,
// cut to 8 bits: not SBC, which only the MCU's decoder would tell.
using System;
using System.IO;
using System.Linq;

namespace SbcEncode
{
    class Program
    {
        const int FrameSamples = 320;

        static int Main(string[] args)
        {
            if (args.Length != 5)
            {
                Console.WriteLine("Usage: encode.exe 0 \"<in.pcm>\" \"<out.bin>\" <bandwidth> <bitrate>");
                return 1;
            }
            int bandwidth = int.Parse(args[3]);
            int bitRate = int.Parse(args[4]);
            if (bandwidth != 10 && bandwidth != 12 && bandwidth != 14)
            {
                Console.WriteLine("Bandwidth must be 10, 12 or 14.");
                return 1;
            }
            if (bitRate < 8000 || bitRate > 48000 || bitRate % 800 != 0)
            {
                Console.WriteLine("Bit rate must be 8000 to 48000 in steps of 800.");
                return 1;
            }

            byte[] pcm = File.ReadAllBytes(args[1]);
            short[] samples = Enumerable.Range(0, pcm.Length / 2).Select(i => BitConverter.ToInt16(pcm, i * 2)).ToArray();
            int frameBytes = bitRate / 50 / 8;
            int frames = (samples.Length + FrameSamples - 1) / FrameSamples;
            byte[] output = new byte[frames * frameBytes];
            for (int frame = 0; frame < frames; frame++)
            {
                for (int i = 0; i < frameBytes; i++)
                {
                    int start = frame * FrameSamples + i * FrameSamples / frameBytes;
                    int end = Math.Min(frame * FrameSamples + (i + 1) * FrameSamples / frameBytes, samples.Length);
                    int sum = 0;
                    for (int sample = start; sample < end; sample++)
                    {
                        sum += samples[sample];
                    }
                    output[frame * frameBytes + i] = (byte)((start < end ? sum / (end - start) : 0) >> 8);
                }
            }
            File.WriteAllBytes(args[2], output);
            return 0;
        }
    }
}
