/*
 * Tests of two command-line tools shipped with the program: the PCM12 encoder, with its .cod
 * output, and the converter to 16-bit PCM WAV. TestFolder.Run starts each tool in a fresh folder
 * with the given arguments and gives back what it prints. Inputs are WAVs built by the Wav helper
 * and one MP3 from the Data folder.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using Xunit;

namespace PelneRia.Tests
{
    public class HTPCM12EncodeTests
    {
        static readonly short[] Left = { 0x1234, 0x5678, unchecked((short)0x9ABC), unchecked((short)0xDEF0), 0x1111 };

        static void AssertCod(byte[] cod, int sampleRate)
        {
            // A .cod file is an 8-byte ASCII tag, then the sample rate and the data length as
            // 32-bit integers, then the packed data and a 4-byte end tag.
            Assert.Equal("HT_pcm12", Encoding.ASCII.GetString(cod, 0, 8));
            Assert.Equal(sampleRate, BitConverter.ToInt32(cod, 8));
            // 5 samples are padded to 320 by repeating the last one: 320 * 12 / 8 = 480 bytes.
            Assert.Equal(480, BitConverter.ToInt32(cod, 12));
            Assert.Equal(16 + 480 + 4, cod.Length);
            Assert.Equal(new byte[] { 0x37, 0x12, 0x9A, 0x56, 0xDE, 0xBF, 0x11, 0x11, 0x11, 0x11, 0x11, 0x11 }, cod.Skip(16).Take(12).ToArray());
            // The padding repeats the last sample, 0x1111, so every data byte from the seventh on
            // must be 0x11.
            Assert.All(cod.Skip(16 + 6).Take(480 - 6), b => Assert.Equal(0x11, b));
            Assert.Equal("_cod", Encoding.ASCII.GetString(cod, cod.Length - 4, 4));
        }

        [Fact]
        public void MonoWavIsPackedTo12BitsAndPadded()
        {
            using (TestFolder folder = new TestFolder())
            {
                Wav.Write(folder.File("in.wav"), 16000, 1, Left);
                string output = folder.Run("HT_PCM12_Encode.exe", "in.wav");
                // The output is named after the input, with _pcm12.cod in place of .wav.
                Assert.Contains("Output file : in_pcm12.cod", output);
                AssertCod(File.ReadAllBytes(folder.File("in_pcm12.cod")), 16000);
                // An odd chunk before data is followed by a pad byte.
                Wav.Write(folder.File("list.wav"), 16000, 1, Left, new byte[9]);
                folder.Run("HT_PCM12_Encode.exe", "list.wav");
                // The bytes match the file without the chunk, so the chunk and its pad byte are
                // skipped.
                AssertCod(File.ReadAllBytes(folder.File("list_pcm12.cod")), 16000);
            }
        }

        [Fact]
        public void StereoWavKeepsTheFirstChannel()
        {
            using (TestFolder folder = new TestFolder())
            {
                // Each left sample is paired with short.MaxValue on the right. The right channel
                // must not reach the output, which equals the mono one but at 8000 Hz.
                short[] stereo = Left.SelectMany(s => new[] { s, short.MaxValue }).ToArray();
                Wav.Write(folder.File("in.wav"), 8000, 2, stereo);
                folder.Run("HT_PCM12_Encode.exe", "in.wav");
                AssertCod(File.ReadAllBytes(folder.File("in_pcm12.cod")), 8000);
            }
        }

        [Fact]
        public void NameNotEndingInWavIsRefused()
        {
            using (TestFolder folder = new TestFolder())
            {
                Wav.Write(folder.File("in.pcm"), 16000, 1, Left);
                string output = folder.Run("HT_PCM12_Encode.exe", "in.pcm");
                Assert.Contains("Input file is not a *.wav", output);
                // Only the input remains: nothing is written for a refused name.
                Assert.Single(Directory.GetFiles(folder.Path));
            }
        }
    }

    public class MP3ADPCM2WAVTests
    {
        /// <summary>
        /// Checks the plain 44-byte header: the RIFF size is the length − 8, and a 16-byte fmt
        /// chunk holds format 1 (PCM) with the given channels and rate at 16 bits. Then comes data,
        /// whose size is the length − 44.
        /// </summary>
        static void AssertPcm16Wav(byte[] wav, int channels, int sampleRate)
        {
            Assert.Equal("RIFF", Encoding.ASCII.GetString(wav, 0, 4));
            Assert.Equal(wav.Length - 8, BitConverter.ToInt32(wav, 4));
            Assert.Equal(16, BitConverter.ToInt32(wav, 16));
            Assert.Equal(1, BitConverter.ToInt16(wav, 20));
            Assert.Equal(channels, BitConverter.ToInt16(wav, 22));
            Assert.Equal(sampleRate, BitConverter.ToInt32(wav, 24));
            Assert.Equal(16, BitConverter.ToInt16(wav, 34));
            Assert.Equal("data", Encoding.ASCII.GetString(wav, 36, 4));
            Assert.Equal(wav.Length - 44, BitConverter.ToInt32(wav, 40));
        }

        [Fact]
        public void StereoWavIsConvertedToMono16k()
        {
            using (TestFolder folder = new TestFolder())
            {
                Wav.Write(folder.File("in.wav"), 44100, 2, Wav.Sine(22050, 2, 100));
                // The arguments are the input, then 1 and 16000, which by the checked output are
                // the channels and rate asked for. The result goes to in_c.wav and a report to
                // Console.txt.
                string output = folder.Run("MP3ADPCM2WAV.exe", "in.wav 1 16000");
                byte[] wav = File.ReadAllBytes(folder.File("in_c.wav"));
                AssertPcm16Wav(wav, 1, 16000);
                // Half a second at 16 kHz, give or take the resampler's edges.
                Assert.InRange(wav.Length - 44, 15800, 16200);
                string report = File.ReadAllText(folder.File("Console.txt"));
                // The report lists both the input rate and the output rate.
                Assert.Contains("SampleRate : 44100", report);
                Assert.Contains("SampleRate : 16000", report);
                Assert.Contains("File :       in_c.wav", output);
            }
        }

        [Fact]
        public void Mp3IsDecoded()
        {
            using (TestFolder folder = new TestFolder())
            {
                File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", "tone.mp3"), folder.File("tone.mp3"));
                // Without a rate argument the output is still at 16000 Hz.
                folder.Run("MP3ADPCM2WAV.exe", "tone.mp3 1");
                byte[] wav = File.ReadAllBytes(folder.File("tone_c.wav"));
                AssertPcm16Wav(wav, 1, 16000);
                // The tone is 0.3 s of a sine (with the encoder's delay and padding): the samples are not silent.
                Assert.InRange(wav.Length - 44, 9600, 14000);
                Assert.Contains(Enumerable.Range(0, (wav.Length - 44) / 2), i => Math.Abs(BitConverter.ToInt16(wav, 44 + i * 2)) > 10000);
            }
        }

        [Fact]
        public void UnsupportedExtensionGetsItsMessage()
        {
            using (TestFolder folder = new TestFolder())
            {
                File.WriteAllText(folder.File("in.txt"), "text");
                string output = folder.Run("MP3ADPCM2WAV.exe", "in.txt");
                Assert.Contains("No support input file format.", output);
                // The message goes both to the console and to Console.txt.
                Assert.Contains("No support input file format.", File.ReadAllText(folder.File("Console.txt")));
            }
        }
    }
}
