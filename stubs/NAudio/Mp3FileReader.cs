// Stand-in for NAudio's Mp3FileReader, which decodes MP3 through the Windows ACM codec and so
// can't run here. NLayer decodes the whole file, and the samples are served as 16-bit PCM.
using System;
using System.IO;
using NLayer;

namespace NAudio.Wave
{
    public class Mp3FileReader : RawSourceWaveStream
    {
        public Mp3FileReader(string mp3FileName)
            : base(Decode(mp3FileName, out WaveFormat format), format)
        {
        }

        private static Stream Decode(string mp3FileName, out WaveFormat format)
        {
            MemoryStream pcm = new MemoryStream();
            using (MpegFile mpeg = new MpegFile(mp3FileName))
            {
                format = new WaveFormat(mpeg.SampleRate, 16, mpeg.Channels);
                float[] samples = new float[4096];
                int count;
                while ((count = mpeg.ReadSamples(samples, 0, samples.Length)) > 0)
                {
                    for (int i = 0; i < count; i++)
                    {
                        short sample = (short)Math.Max(short.MinValue, Math.Min(short.MaxValue, Math.Round(samples[i] * 32767.0)));
                        pcm.WriteByte((byte)sample);
                        pcm.WriteByte((byte)(sample >> 8));
                    }
                }
            }
            pcm.Position = 0;
            return pcm;
        }
    }
}
