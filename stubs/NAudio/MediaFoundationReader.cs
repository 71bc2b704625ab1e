// Stand-in for NAudio's MediaFoundationReader, which reads audio through Windows Media Foundation
// and so can't run here. A RIFF file, whatever its extension, is read by WaveFileReader; any other
// file is decoded as MP3 by Mp3FileReader.
using System.IO;
using System.Text;

namespace NAudio.Wave
{
    public class MediaFoundationReader : WaveStream
    {
        private readonly WaveStream source;

        public MediaFoundationReader(string file)
        {
            byte[] id = new byte[4];
            using (FileStream stream = File.OpenRead(file))
            {
                stream.Read(id, 0, id.Length);
            }
            source = Encoding.ASCII.GetString(id) == "RIFF" ? new WaveFileReader(file) : (WaveStream)new Mp3FileReader(file);
        }

        public override WaveFormat WaveFormat => source.WaveFormat;

        public override long Length => source.Length;

        public override long Position
        {
            get => source.Position;
            set => source.Position = value;
        }

        public override int Read(byte[] buffer, int offset, int count) => source.Read(buffer, offset, count);

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                source.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
