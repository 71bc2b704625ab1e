using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using Xunit;

// PelneRia keeps its project in static GlobalData, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace PelneRia.Tests
{
    /// <summary>
    /// A temporary folder for one test, the WAV files the tests make and the tools run in it.
    /// </summary>
    public sealed class TestFolder : IDisposable
    {
        public string Path { get; } = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "PelneRiaTests", Guid.NewGuid().ToString("N"));

        public TestFolder()
        {
            Directory.CreateDirectory(Path);
        }

        public string File(string name) => System.IO.Path.Combine(Path, name);

        /// <summary>
        /// Runs a built program of this output folder under mono in the temporary folder, with stdin
        /// closed, and returns what it printed.
        /// </summary>
        public string Run(string program, string arguments)
        {
            string exe = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, program);
            ProcessStartInfo start = new ProcessStartInfo("mono", $"\"{exe}\" {arguments}")
            {
                WorkingDirectory = Path,
                UseShellExecute = false,
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
            };
            using (Process process = Process.Start(start))
            {
                process.StandardInput.Close();
                string output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                return output;
            }
        }

        public void Dispose()
        {
            Directory.Delete(Path, true);
        }
    }

    public static class ProgramFolder
    {
        /// <summary>
        /// Runs code in an AppDomain based on this output folder the way PelneRia.exe's own is:
        /// its base directory ends in a separator, as the code's BaseDirectory + "Sources\\..."
        /// expects (the test runner's domain has none). The code captures nothing, and its result
        /// crosses back.
        /// </summary>
        public static T Run<T>(Func<T> code)
        {
            AppDomain domain = AppDomain.CreateDomain("PelneRia", null, new AppDomainSetup() { ApplicationBase = AppDomain.CurrentDomain.BaseDirectory.TrimEnd('/') + "/" });
            try
            {
                domain.SetData("code", code);
                domain.DoCallBack(RunInDomain<T>);
                return (T)domain.GetData("result");
            }
            finally
            {
                AppDomain.Unload(domain);
            }
        }

        static void RunInDomain<T>()
        {
            AppDomain.CurrentDomain.SetData("result", ((Func<T>)AppDomain.CurrentDomain.GetData("code"))());
        }
    }

    public static class Wav
    {
        /// <summary>
        /// Writes a 16-bit PCM WAV; samples are interleaved by channel. A non-null extraChunk is
        /// written as a "LIST" chunk between fmt and data, with RIFF's pad byte when it is odd.
        /// </summary>
        public static void Write(string path, int sampleRate, int channels, short[] samples, byte[] extraChunk = null)
        {
            using (BinaryWriter w = new BinaryWriter(System.IO.File.Create(path)))
            {
                int extra = extraChunk == null ? 0 : 8 + extraChunk.Length + extraChunk.Length % 2;
                w.Write(Encoding.ASCII.GetBytes("RIFF"));
                w.Write(36 + extra + samples.Length * 2);
                w.Write(Encoding.ASCII.GetBytes("WAVEfmt "));
                w.Write(16);
                w.Write((short)1);
                w.Write((short)channels);
                w.Write(sampleRate);
                w.Write(sampleRate * channels * 2);
                w.Write((short)(channels * 2));
                w.Write((short)16);
                if (extraChunk != null)
                {
                    w.Write(Encoding.ASCII.GetBytes("LIST"));
                    w.Write(extraChunk.Length);
                    w.Write(extraChunk);
                    if (extraChunk.Length % 2 == 1)
                    {
                        w.Write((byte)0);
                    }
                }
                w.Write(Encoding.ASCII.GetBytes("data"));
                w.Write(samples.Length * 2);
                foreach (short sample in samples)
                {
                    w.Write(sample);
                }
            }
        }

        public static short[] Sine(int frames, int channels, int period)
        {
            short[] samples = new short[frames * channels];
            for (int i = 0; i < frames; i++)
            {
                for (int c = 0; c < channels; c++)
                {
                    samples[i * channels + c] = (short)(Math.Sin(2 * Math.PI * i / period) * (c == 0 ? 20000 : 5000));
                }
            }
            return samples;
        }
    }
}
