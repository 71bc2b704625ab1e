// Stand-in for NAudio's WaveFormatConversionStream, which converts through the Windows ACM codecs
// and so can't run here. WdlResamplingSampleProvider changes the sample rate and
// SampleToWaveProvider16 the bit depth; the channel count of the source is kept.
using System;
using NAudio.Wave.SampleProviders;

namespace NAudio.Wave
{
    public class WaveFormatConversionStream : WaveStream
    {
        private readonly WaveStream source;
        private readonly IWaveProvider converted;
        private long position;

        public WaveFormatConversionStream(WaveFormat targetFormat, WaveStream sourceStream)
        {
            source = sourceStream;
            converted = new SampleToWaveProvider16(new WdlResamplingSampleProvider(sourceStream.ToSampleProvider(), targetFormat.SampleRate));
        }

        public override WaveFormat WaveFormat => converted.WaveFormat;

        public override long Length => source.Length * WaveFormat.AverageBytesPerSecond / source.WaveFormat.AverageBytesPerSecond;

        public override long Position
        {
            get => position;
            set => throw new NotSupportedException();
        }

        public override int Read(byte[] buffer, int offset, int count)
        {
            int read = converted.Read(buffer, offset, count);
            position += read;
            return read;
        }
    }
}
