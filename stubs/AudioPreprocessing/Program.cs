// Stand-in for the resampler (AudioPreprocessing\AudioPreprocessing.exe) that PelneRia runs, which
// is not part of this product's code. AudioPreprocessing.exe "<src.wav>" "<destFolder>" <rate>
// <bits> <channels> <mode> writes "<destFolder>\<src file name>" as PCM at that rate, bit depth
// (16 or 24) and channel count (1 or 2), by NAudio's providers; mode is accepted and not used.
using System;
using System.IO;
using NAudio.Wave;
using NAudio.Wave.SampleProviders;

namespace AudioPreprocessing
{
    class Program
    {
        static int Main(string[] args)
        {
            if (args.Length != 6)
            {
                Console.WriteLine("Usage: AudioPreprocessing.exe \"<src.wav>\" \"<destFolder>\" <rate> <bits> <channels> <mode>");
                return 1;
            }
            int rate = int.Parse(args[2]);
            int bits = int.Parse(args[3]);
            int channels = int.Parse(args[4]);

            using (WaveFileReader reader = new WaveFileReader(args[0]))
            {
                ISampleProvider samples = reader.ToSampleProvider();
                if (samples.WaveFormat.Channels == 2 && channels == 1)
                {
                    samples = new StereoToMonoSampleProvider(samples);
                }
                else if (samples.WaveFormat.Channels == 1 && channels == 2)
                {
                    samples = new MonoToStereoSampleProvider(samples);
                }
                else if (samples.WaveFormat.Channels != channels)
                {
                    Console.WriteLine("Channels can only change between 1 and 2.");
                    return 1;
                }
                samples = new WdlResamplingSampleProvider(samples, rate);
                IWaveProvider output = bits == 24 ? new SampleToWaveProvider24(samples) : (IWaveProvider)new SampleToWaveProvider16(samples);
                WaveFileWriter.CreateWaveFile(Path.Combine(args[1], Path.GetFileName(args[0])), output);
            }
            return 0;
        }
    }
}
