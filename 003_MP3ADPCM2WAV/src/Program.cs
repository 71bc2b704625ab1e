/*
 * Converts an audio file to a 16-bit WAV with NAudio and reports the input and output formats both
 * on the console and in Console.txt. With no arguments it decodes a fixed MP3 and writes it as
 * WAV, keeping only the right channel when the source is stereo. With a path argument it derives
 * the output name from the extension and decodes through Media Foundation. It sends 24- and 32-bit
 * input through a 16-bit temporary file, then converts rate and channel count, optionally set by a
 * second and third argument. The written file is then read back and its format chunk is cut to 16
 * bytes. Report lines are gathered in strOut and printed only at the end.
 */
using System;
using NAudio.Wave;
using NAudio.Wave.SampleProviders;
using System.IO;

namespace MP3ADPCM2WAV
{
    class Program
    {
        static void Main(string[] args)
        {
            System.IO.StreamWriter sw;
            // Every report and error line is buffered here and emitted after the OutF label, so
            // the early jump for unsupported channel counts still prints what was gathered.
            System.Collections.Generic.List<string> strOut = new System.Collections.Generic.List<string>();
            string input_FilePath = "example.mp3";
            string wav_FilePath = "example_c.wav";
            // Any failure sets error to 1, which makes the program wait for a key before exiting;
            // tempFile records that temp.wav was created and that its separate reader must be
            // disposed.
            int error = 0;
            int tempFile = 0;

            // The no-argument path uses the fixed file names above and performs no resampling or
            // bit-depth change.
            if(args.Length==0)
            {
                using (Mp3FileReader reader = new Mp3FileReader(input_FilePath))
                {
                    strOut.Add(" Input :");
                    strOut.Add("        File :       " + input_FilePath);
                    strOut.Add(string.Format("        Channels :   {0}", reader.WaveFormat.Channels));
                    strOut.Add(string.Format("        SampleRate : {0}", reader.WaveFormat.SampleRate));
                    strOut.Add(string.Format("        DataWidth :  {0} bits", reader.WaveFormat.BitsPerSample));

                    strOut.Add(" Output :");
                    strOut.Add("        File :       " + wav_FilePath);
                    strOut.Add(string.Format("        Channels :   {0}", 1));
                    strOut.Add(string.Format("        SampleRate : {0}", reader.WaveFormat.SampleRate));
                    strOut.Add(string.Format("        DataWidth :  {0} bits", reader.WaveFormat.BitsPerSample));

                    if (reader.WaveFormat.Channels == 2)
                    {
                        // With LeftVolume 0 and RightVolume 1, each mono sample is just the right
                        // sample, e.g. left 1000 and right 200 give 200.
                        StereoToMonoProvider16 stereoToMonoProvider16 = new StereoToMonoProvider16(reader);
                        stereoToMonoProvider16.LeftVolume = 0f;
                        stereoToMonoProvider16.RightVolume = 1f;
                        WaveFileWriter.CreateWaveFile(wav_FilePath, stereoToMonoProvider16);
                    }
                    else
                    {
                        // For any channel count other than two, the decoded stream is written out
                        // unchanged.
                        WaveFileWriter.CreateWaveFile(wav_FilePath, reader);
                    }
                }
            }
            else
            {
                // The file's existence is checked before its extension, so a missing file reports
                // only that error.
                if (File.Exists(args[0]) == false)
                {
                    strOut.Add(" Input file not exist.");
                    strOut.Add(" Press any key to continue.");
                    error = 1;
                }
                else
                {
                    string temp_mp3 = ".mp3";
                    string temp_wav = ".wav";
                    string temp_pcm = ".pcm";
                    string temp_m_wav = "_c.wav";
                    input_FilePath = args[0];
                    // The output name drops the four-character extension and appends "_c.wav",
                    // e.g. "Song.MP3" becomes "Song_c.wav". The match ignores case under the
                    // current culture.
                    if (args[0].EndsWith(".mp3", StringComparison.CurrentCultureIgnoreCase))
                    {
                        wav_FilePath = input_FilePath.Substring(0, input_FilePath.Length - temp_mp3.Length) + temp_m_wav;
                    }
                    else if (args[0].EndsWith(".wav", StringComparison.CurrentCultureIgnoreCase))
                    {
                        wav_FilePath = input_FilePath.Substring(0, input_FilePath.Length - temp_wav.Length) + temp_m_wav;
                    }
                    else if (args[0].EndsWith(".pcm", StringComparison.CurrentCultureIgnoreCase))
                    {
                        wav_FilePath = input_FilePath.Substring(0, input_FilePath.Length - temp_pcm.Length) + temp_m_wav;
                    }
                    else
                    {
                        // An unrecognised extension leaves error at 1, so conversion and the
                        // header rewrite below are both skipped.
                        strOut.Add(" No support input file format.");
                        strOut.Add(" Press any key to continue.");
                        error = 1;
                    }

                    if (error == 0)
                    {
                        using (MediaFoundationReader reader = new MediaFoundationReader(input_FilePath))
                        {
                            strOut.Add(" Input :");
                            strOut.Add("        File :       " + input_FilePath);
                            strOut.Add(string.Format("        Channels :   {0}", reader.WaveFormat.Channels));
                            strOut.Add(string.Format("        SampleRate : {0}", reader.WaveFormat.SampleRate));
                            strOut.Add(string.Format("        DataWidth :  {0} bits", reader.WaveFormat.BitsPerSample));
                            // Leaving the using block through goto still disposes the reader, and
                            // it skips both the conversion and the header rewrite.
                            if (reader.WaveFormat.Channels > 2)
                            {
                                strOut.Add(string.Format(" No support {0} Channels", reader.WaveFormat.Channels));
                                strOut.Add(" Press any key to continue.");
                                error = 1;
                                goto OutF;
                            }
                            WaveStream sourceStream;
                            int fs, nC;
                            // Samples of 24 or 32 bits become float samples and are written to
                            // temp.wav in the working directory as 16-bit. The resampler's target
                            // rate equals the source rate, so only the sample width changes.
                            if (reader.WaveFormat.BitsPerSample == 24)
                            {
                                var s = new Pcm24BitToSampleProvider(reader);
                                var resampled = new NAudio.Wave.SampleProviders.WdlResamplingSampleProvider(s, reader.WaveFormat.SampleRate);
                                WaveFileWriter.CreateWaveFile16("temp.wav", resampled);
                                tempFile = 1;
                            }
                            else if (reader.WaveFormat.BitsPerSample == 32)
                            {
                                var s = new Pcm32BitToSampleProvider(reader);
                                var resampled = new NAudio.Wave.SampleProviders.WdlResamplingSampleProvider(s, reader.WaveFormat.SampleRate);
                                WaveFileWriter.CreateWaveFile16("temp.wav", resampled);
                                tempFile = 1;
                            }
                            // From here sourceStream is always read as the input, either the
                            // 16-bit temp file or the original reader.
                            if (tempFile == 1)
                            {
                                sourceStream = new MediaFoundationReader("temp.wav");
                            }
                            else
                            {
                                sourceStream = reader;
                            }
                            fs = sourceStream.WaveFormat.SampleRate;
                            nC = sourceStream.WaveFormat.Channels;
                            // The second argument overrides the channel count and the third the
                            // sample rate. Convert.ToInt32 throws on text that is not a number,
                            // and channels are only capped from above at 2.
                            if (args.Length > 1)
                                nC = Convert.ToInt32(args[1]);
                            if (nC > 2)
                                nC = 2;
                            if (args.Length > 2)
                                fs = Convert.ToInt32(args[2]);
                            // Rates are clamped to 6000..44100, e.g. 48000 becomes 44100 and 4000
                            // becomes 6000. A 48 kHz source with no rate argument therefore still
                            // triggers the conversion below.
                            if (fs < 6000)
                                fs = 6000;
                            else if (fs > 44100)
                                fs = 44100;
                            strOut.Add(" Output :");
                            strOut.Add("        File :       " + wav_FilePath);
                            strOut.Add(string.Format("        Channels :   {0}", nC));
                            strOut.Add(string.Format("        SampleRate : {0}", fs));
                            strOut.Add(string.Format("        DataWidth :  {0} bits", 16));
                            // Conversion runs if the width, rate or channel count differs from the
                            // target; otherwise the source is copied straight to the output.
                            if (sourceStream.WaveFormat.BitsPerSample != 16 || fs != sourceStream.WaveFormat.SampleRate || sourceStream.WaveFormat.Channels != nC)
                            {
                                // The conversion stream keeps the source's layout of stereo or
                                // mono while changing rate and width. A channel change is then
                                // made by a provider on top of it.
                                if (sourceStream.WaveFormat.Channels >= 2)
                                {
                                    WaveFormat waveFormat = new WaveFormat(fs, 16, 2);
                                    using (WaveFormatConversionStream conversionStream = new WaveFormatConversionStream(waveFormat, sourceStream))
                                    {
                                        if (nC == 1)
                                        {
                                            // As in the no-argument path, stereo becomes mono by
                                            // keeping only the right channel.
                                            StereoToMonoProvider16 stereoToMonoProvider16 = new StereoToMonoProvider16(conversionStream);
                                            stereoToMonoProvider16.LeftVolume = 0f;
                                            stereoToMonoProvider16.RightVolume = 1f;
                                            WaveFileWriter.CreateWaveFile(wav_FilePath, stereoToMonoProvider16);
                                        }
                                        else
                                        {
                                            WaveFileWriter.CreateWaveFile(wav_FilePath, conversionStream);
                                        }
                                    }
                                }
                                else
                                {
                                    WaveFormat waveFormat = new WaveFormat(fs, 16, 1);
                                    using (WaveFormatConversionStream conversionStream = new WaveFormatConversionStream(waveFormat, sourceStream))
                                    {
                                        if (nC == 2)
                                        {
                                            // Each mono sample is copied at full volume to both
                                            // output channels.
                                            MonoToStereoProvider16 monoToStereoProvider16 = new MonoToStereoProvider16(conversionStream);
                                            monoToStereoProvider16.LeftVolume = 1f;
                                            monoToStereoProvider16.RightVolume = 1f;
                                            WaveFileWriter.CreateWaveFile(wav_FilePath, monoToStereoProvider16);
                                        }
                                        else
                                        {
                                            WaveFileWriter.CreateWaveFile(wav_FilePath, conversionStream);
                                        }
                                    }
                                }
                            }
                            else
                            {
                                WaveFileWriter.CreateWaveFile(wav_FilePath, sourceStream);
                            }
                            // The reader on temp.wav is not the using block's, so it is closed here.
                            if (tempFile == 1)
                                sourceStream.Dispose();
                        }

                        //Shrink fmt chunk to 16 bytes
                        if (File.Exists(wav_FilePath) == true)
                        {
                            // The whole output file is loaded into memory, so it can be rewritten
                            // in place afterwards.
                            byte[] data = File.ReadAllBytes(wav_FilePath);
                            // The RIFF signature bytes at offsets 0-3 and the form and
                            // format-chunk identifiers at 8-15 must match; otherwise the error_1
                            // message is reported.
                            if ((data[0] == 0x52 && data[1] == 0x49 && data[2] == 0x46 && data[3] == 0x46) &&
                                 (data[8] == 0x57 && data[9] == 0x41 && data[10] == 0x56 && data[11] == 0x45 && data[12] == 0x66 && data[13] == 0x6d && data[14] == 0x74 && data[15] == 0x20))
                            {
                                // Both sizes are read little-endian: the RIFF size from offset 4
                                // and the format chunk length from offset 16.
                                UInt32 chunkSize = ((UInt32)data[4 + 3] << 24) | ((UInt32)data[4 + 2] << 16) | ((UInt32)data[4 + 1] << 8) | data[4 + 0];
                                UInt32 subchunk1Size = ((UInt32)data[16 + 3] << 24) | ((UInt32)data[16 + 2] << 16) | ((UInt32)data[16 + 1] << 8) | data[16 + 0];
                                // The data chunk must start right after the format chunk body, at
                                // offset 20 plus its length. Any other chunk in between gives the
                                // error_2 message.
                                if ((data[20 + subchunk1Size] == 0x64 && data[21 + subchunk1Size] == 0x61 && data[22 + subchunk1Size] == 0x74 && data[23 + subchunk1Size] == 0x61) == true)
                                {
                                    // A format chunk that is already 16 bytes long leaves the file
                                    // untouched.
                                    if (subchunk1Size != 16)
                                    {
                                        // The data length sits four bytes after the data chunk id,
                                        // at offset 24 plus the format chunk length.
                                        UInt32 subchunk2Size = ((UInt32)data[(20 + subchunk1Size) + 7] << 24) | ((UInt32)data[(20 + subchunk1Size) + 6] << 16) | ((UInt32)data[(20 + subchunk1Size) + 5] << 8) | data[(20 + subchunk1Size) + 4];
                                        // For example, an 18-byte format chunk gives
                                        // removeChunkSize 2.
                                        UInt32 removeChunkSize = subchunk1Size - 16;
                                        subchunk1Size = 16;
                                        // The RIFF size becomes 36 plus the data length, e.g. 1000
                                        // data bytes give 1036. Any bytes after the data chunk
                                        // fall outside this size and are not written back.
                                        chunkSize = 12 + subchunk1Size + 8 + subchunk2Size;
                                        // The new sizes are stored little-endian over the old ones
                                        // in the buffer that is about to be written.
                                        data[4] = (byte)chunkSize;
                                        data[5] = (byte)(chunkSize >> 8);
                                        data[6] = (byte)(chunkSize >> 16);
                                        data[7] = (byte)(chunkSize >> 24);
                                        data[16] = (byte)subchunk1Size;
                                        data[17] = (byte)(subchunk1Size >> 8);
                                        data[18] = (byte)(subchunk1Size >> 16);
                                        data[19] = (byte)(subchunk1Size >> 24);
                                        // FileMode.Create truncates the file; this is possible
                                        // only because its full contents are already held in data.
                                        FileStream fs = new FileStream(wav_FilePath, FileMode.Create);
                                        BinaryWriter w = new BinaryWriter(fs);
                                        // The loop writes chunkSize + 8 bytes, the full file
                                        // length. The first 36 bytes are copied directly; after
                                        // that each byte is taken removeChunkSize further on. With
                                        // an 18-byte chunk, output byte 36 is input byte 38, the
                                        // data chunk id.
                                        for (int i = 0; i < (chunkSize + 8); i++)
                                        {
                                            if (i < (subchunk1Size+20))
                                                w.Write(data[i]);
                                            else
                                                w.Write(data[i+ removeChunkSize]);
                                        }
                                        // The writer is closed before the stream, so its buffered
                                        // bytes reach the file.
                                        w.Close();
                                        fs.Close();
                                    }
                                } 
                                else
                                {
                                    // error_2 means the data chunk was not found directly after
                                    // the format chunk.
                                    error = 1;
                                    strOut.Add("\r\nError !!!");
                                    strOut.Add("      Read back output file(" + wav_FilePath + ") format error_2.");
                                }
                            }
                            else
                            {
                                error = 1;
                                strOut.Add("\r\nError !!!");
                                strOut.Add("      Read back output file(" + wav_FilePath + ") format error_1.");
                            }
                        }
                        else
                        {
                            // This is reached when the conversion wrote no file at the expected
                            // path.
                            error = 1;
                            strOut.Add("\r\nError !!!");
                            strOut.Add("      Read back output file(" + wav_FilePath + ") not exist.");
                        }
                    }
                }
            }
            // Every path ends here: Console.txt is overwritten with the report lines, each ending
            // in CR LF, and the same lines are then printed.
            OutF:

            sw = new System.IO.StreamWriter("Console.txt", false);
            foreach (string str in strOut)
            {
                sw.Write(str);
                sw.Write("\r\n");
            }
            sw.Close();
            foreach (string str in strOut)
            {
                Console.WriteLine(str);
            }
            // The program pauses for a key only after an error, so that its message stays visible.
            if (error == 1)
            {
                Console.ReadKey();
            }
        }
    }
}
