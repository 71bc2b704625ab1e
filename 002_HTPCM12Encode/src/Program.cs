/*
 * Converts a 16-bit PCM WAV file into a packed 12-bit file with its own 16-byte header. Main picks
 * the input and output names from the first argument or from fixed defaults, reads the whole file,
 * and has Chk_Format_new walk its RIFF chunks into a wfilehead. If that header passes the 16-bit
 * and channel checks, Main keeps one sample per frame, pads the count to a multiple of 320, and
 * packs every four samples into six bytes. It then writes the header, the packed bytes and a
 * four-byte trailer. Messages collect in Global.Console_text and are printed only at the end, with
 * a key wait when any step failed.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Remoting.Messaging;
using System.IO;

namespace HT_PCM12_Encode
{
    /// <summary>
    /// Carries the RIFF fields that Chk_Format_new reads; chk is true only when both the fmt and
    /// data chunks were found and the format code is 1, and only in that case are the fmt fields
    /// and Data_ofs filled in.
    /// </summary>
    struct wfilehead
    {
        public uint    ChunkID ;
        public uint ChunkSize ;  
        public uint Format ;
        public uint sChunkID_1 ;
        public uint sChunkSize_1 ;
        public UInt16 Audio_fmt ;       
        public UInt16  NumChannels;
        public UInt32  SampleRate;
        public UInt32 ByteRate;
        public UInt16 Blk_Align;
        public UInt16   BitsPreSample;
        public UInt32 DataID;
        public uint DataSize;
        /// <summary>
        /// Index in the file buffer of the first sample byte, just past the data chunk's 8-byte id
        /// and length.
        /// </summary>
        public uint Data_ofs;
        public bool chk;
    };
    class Program
    {
        public static class Global
        {
            /// <summary>
            /// Buffers every message so that Main can print them all at once at the end.
            /// </summary>
            public static List<string> Console_text = new List<string>();
        }
      /// <summary>
      /// Reads little-endian fields straight from the whole file buffer and returns them with chk
      /// set on success; on each failure it adds one message and returns chk false.
      /// </summary>
      private static wfilehead Chk_Format_new(byte[] infile)
      {
          UInt32 count = 0;
          UInt32 fmtoffset = 0;
          UInt32 dataoffset = 0;
          UInt32 tmp;
          UInt32 tmp_len;
          wfilehead filehead = new wfilehead();
          filehead.chk = false;
          // Each 32-bit field is built little-endian: the byte at count is the lowest and the byte
          // at count+3 the highest.
          filehead.ChunkID = (uint) infile[count] | (uint)infile[count + 1] << 8 | (uint)infile[count + 2] << 16 | (uint)infile[count+3] << 24; //RIFF
          count += 4;
          filehead.ChunkSize = (uint) infile[count] | (uint)infile[count +1] << 8 | (uint)infile[count+2] << 16 | (uint)infile[count+3] << 24; //total byte size 
          count += 4;
          filehead.Format = (uint)infile[count] | (uint)infile[count+1] << 8 | (uint)infile[count + 2] << 16 | (uint)infile[count + 3] << 24; //WAVE
          count += 4;

          //start chk sub chunkid
          if (filehead.ChunkID == 0x46464952 && filehead.Format == 0x45564157)
          {
              // Walks the chunks until both fmt and data have been seen. Each step skips the
              // 8-byte chunk header plus the declared chunk length, and RIFF's pad byte after an
              // odd length.
              while (fmtoffset ==0 || dataoffset == 0)
              {
                  // tmp is the current chunk's id and tmp_len is its declared body length, from
                  // the 8-byte chunk header.
                  tmp = (uint)infile[count] | (uint)infile[count + 1] << 8 | (uint)infile[count + 2] << 16 | (uint)infile[count + 3] << 24; 
                  tmp_len = (uint)infile[count + 4] | (uint)infile[count + 5] << 8 | (uint)infile[count + 6] << 16 | (uint)infile[count + 7] << 24;
                  // The fmtoffset == 0 test keeps only the first fmt chunk; a later duplicate is
                  // skipped like any other chunk.
                  if (tmp == 0x20746d66 && fmtoffset == 0)
                  {
                      fmtoffset = count; //get fmt chunkID
                      filehead.sChunkID_1 = tmp;
                      filehead.sChunkSize_1 = tmp_len;
            
                  }
                  else if (tmp == 0x61746164 && dataoffset == 0)
                  {
                      dataoffset = count; // get data chunkID
                      filehead.DataID = tmp;
                      filehead.DataSize = tmp_len;
                  }

                  // Example: a 17-byte chunk starting at 12 moves count to 12 + 17 + 1 + 8 = 38,
                  // the pad byte included.
                  count = count + tmp_len + (tmp_len & 1) + 8;
                  // Ends the walk at the end that ChunkSize declares, so a file without fmt or
                  // data leaves the loop and gets reported below.
                  if (count >= filehead.ChunkSize + 7) //7 because end is 00 in wav file
                      break;


              }

              if(fmtoffset ==0)
                  Program.Global.Console_text.Add(" Can't find fmt chunk" );
              else if (dataoffset == 0)
                  Program.Global.Console_text.Add(" Can't find data chunk");
              else
              { 
            
                  // Offsets are relative to the fmt chunk start: its 8-byte header comes first, so
                  // the format code is at +8, channels at +10, rate at +12, byte rate at +16,
                  // block align at +20 and bits at +22.
                  filehead.Audio_fmt = (UInt16)(infile[fmtoffset+9] << 8 | infile[fmtoffset+8]);
                  if (filehead.Audio_fmt != 0x01)
                      Program.Global.Console_text.Add(" It is not a pcm wave file format");
                  else
                  {
                      filehead.NumChannels = (UInt16)(infile[fmtoffset + 11] << 8 | infile[fmtoffset+10]);
                      filehead.SampleRate = ((uint)infile[fmtoffset + 15] << 24 | (uint)infile[fmtoffset+14] << 16 | (uint)infile[fmtoffset+13] << 8 | infile[fmtoffset+12]);
                      filehead.ByteRate = ((uint)infile[fmtoffset + 19] << 24 | (uint)infile[fmtoffset+18] << 16 | (uint)infile[fmtoffset+17] << 8 | infile[fmtoffset+16]);
                      filehead.Blk_Align = (UInt16)(infile[fmtoffset + 21] << 8 | infile[fmtoffset+20]);
                      filehead.BitsPreSample = (UInt16)(infile[fmtoffset + 23] << 8 | infile[fmtoffset+22]);
                      filehead.Data_ofs = dataoffset + 8;
                      filehead.chk = true;
                  }
              
              }
          }
          else
              Program.Global.Console_text.Add(" It is not a RIFF WAVE file format");
          return filehead;

      }
        static void Main(string[] args)
        {
            // Defaults used when no argument is given.
            string input_file_name = "3.wav";
            string output_file_name = "3_pcm12.cod";
            int ok_flag = 1;
            if (args.Length == 0)
            {
               if (!File.Exists(input_file_name))
                {
                    Global.Console_text.Add("\r\n  Input file '"+ input_file_name +"' is not exist");
                    ok_flag = 0;
                }
                else
                    Global.Console_text.Add("\r\n  Input file : " + input_file_name); 

            }
            else
            {
                if (!File.Exists(args[0]))
                {
                    Global.Console_text.Add("\r\n  Input file '"+ args[0] +"' is not exist.");
                    ok_flag = 0 ;

                }
                else
                {
                    input_file_name = args[0];
                    Global.Console_text.Add("\r\n  Input file : " + input_file_name);
                    // The output name drops the last four characters, so "song.WAV" becomes
                    // "song_pcm12.cod".
                    if (args[0].EndsWith(".wav", StringComparison.CurrentCultureIgnoreCase) == true)
                         output_file_name = input_file_name.Substring(0, input_file_name.Length - 4) + "_pcm12.cod";
                    else
                    {
                        Global.Console_text.Add("  => Input file is not a *.wav");
                        ok_flag = 0 ;

                    }
                }

            }
            if (ok_flag == 1){

                byte[] indata = File.ReadAllBytes(input_file_name);
                wfilehead filehead = Chk_Format_new(indata);  
                if(filehead.chk == true)
                {
                    // Both checks run, so a file failing both gets both messages.
                    if(filehead.BitsPreSample != 16)
                    {
                         Global.Console_text.Add("  => Input file is not pcm 16 bits");
                         ok_flag = 0;
                    }
                    if (filehead.NumChannels > 2)
                    {
                        Global.Console_text.Add("  => Input file's channel number is more than 2, which is not support.");
                        ok_flag = 0;
                    }
                    if (ok_flag == 1)
                    { 
                        int data_sample_size;
                        int ndate;


                        // Bytes per frame: 2 for mono, 4 for stereo.
                        byte Wlen_per_smaple = (byte)(2 * filehead.NumChannels);

                        data_sample_size = (int) ( filehead.DataSize / Wlen_per_smaple);

                        Int16[] temp_data = new Int16[data_sample_size];

                        int temp_count = 0;
                        // Steps one frame at a time and reads only its first two bytes, so for
                        // stereo only the first channel is kept; with 4000 data bytes in stereo
                        // this gives 1000 samples.
                        for (long i = 0; i < filehead.DataSize; i += Wlen_per_smaple)
                            temp_data[temp_count++] = (Int16)((indata[filehead.Data_ofs + i + 1] << 8) | (indata[filehead.Data_ofs + i]));
                        // Pads to a multiple of 320: 1000 samples leave 40, so 280 are added for
                        // 1280. When the count is already a multiple of 320, including zero,
                        // nothing is added.
                        ndate = data_sample_size % 320;
                        if (ndate !=0)
                        {
                            ndate = 320 - ndate;
                          Array.Resize<Int16>(ref temp_data,data_sample_size+ndate);
                          for(int n=0 ; n<ndate ; n ++)
                            {
                              // Padding repeats the last real sample.
                              temp_data[data_sample_size+n] =  temp_data[data_sample_size-1];
                            }
                          data_sample_size = temp_data.Length;
                        }

                        // 12 bits per sample; because the count is a multiple of 320 it is also a
                        // multiple of 4, so this size is exact and the packing loop never reads
                        // past the array, e.g. 1280 samples give 1920 bytes.
                        byte[] enc_out = new byte[data_sample_size * 12 / 8];
                        int pt = 0;

                        // Each group of four samples s0..s3 becomes six bytes: the top byte of
                        // each sample (order s0, s2, s1, s3) in bytes 1 to 4, and bits 4 to 7 of
                        // each low byte paired as nibbles, s0 with s1 in byte 0 and s2 with s3 in
                        // byte 5. The low four bits are dropped.
                        for (int i = 0; i < temp_data.Length; i += 4)
                        {
                            enc_out[pt++] = (byte)(((temp_data[i] & 0xf0) | ((temp_data[i + 1] & 0xf0) >> 4)));
                            enc_out[pt++] = (byte)(temp_data[i] >> 8);
                            enc_out[pt++] = (byte)(temp_data[i + 2] >> 8);
                            enc_out[pt++] = (byte)(temp_data[i + 1] >> 8);
                            enc_out[pt++] = (byte)(temp_data[i + 3] >> 8);
                            enc_out[pt++] = (byte)(((temp_data[i + 2] & 0xf0) | ((temp_data[i + 3] & 0xf0) >> 4)));

                        }
                        // Grows the buffer by four bytes for the trailer written just below, after
                        // the packed data.
                        Array.Resize<Byte>(ref enc_out, enc_out.Length + 4); // add cod out->"HT_pcm_cod"
                        enc_out[pt++] = 0x5f;
                        enc_out[pt++] = 0x63;
                        enc_out[pt++] = 0x6f;
                        enc_out[pt++] = 0x64;

                        // Header layout: eight fixed marker bytes, the sample rate little-endian
                        // in bytes 8 to 11, then the packed length little-endian in bytes 12 to
                        // 15.
                        byte[] header = new byte[16];

                        header[0] = 0x48;
                        header[1] = 0x54;
                        header[2] = 0x5F;
                        header[3] = 0x70;
                        header[4] = 0x63;
                        header[5] = 0x6d;
                        header[6] = 0x31;
                        header[7] = 0x32;
                        header[8] = (byte)(filehead.SampleRate & 0xFF);
                        header[9] = (byte)((filehead.SampleRate >> 8) & 0xFF);
                        header[10] = (byte)((filehead.SampleRate >> 16) & 0xFF);
                        header[11] = (byte)((filehead.SampleRate >> 24) & 0xFF);
                        // pt - 4 removes the trailer, so the stored length covers only the packed
                        // samples, e.g. 1920.
                        header[12] = (byte)((pt -4  ) & 0xFF);
                        header[13] = (byte)(((pt -4  ) >> 8) & 0xFF);
                        header[14] = (byte)(((pt -4  ) >> 16) & 0xFF);
                        header[15] = (byte)(((pt - 4  ) >> 24) & 0xFF);

                        // FileMode.Create replaces any existing output file.
                        FileStream filestream_media = new FileStream(output_file_name, FileMode.Create);
                        BinaryWriter binaryWriter = new BinaryWriter(filestream_media);
                        for (int i = 0; i < 16; i++)
                            binaryWriter.Write(header[i]);
                        // Writes pt bytes, which is the packed data plus the trailer.
                        for (int i = 0; i < pt; i++)
                            binaryWriter.Write(enc_out[i]);
                        binaryWriter.Close();
                        filestream_media.Close();

                        Global.Console_text.Add("  Output file : " + output_file_name);



                    }
                }
                else
                {
                    Global.Console_text.Add("  => Input file format is not support.");
                    Global.Console_text.Add("  => Please input a pcm format wave file.");
                    ok_flag =0 ;
                }
            }
            // On any failure the messages are printed and the program waits for a key before it
            // returns.
            if (ok_flag==0)
            {
                Global.Console_text.Add("\r\n\r\n........Press any key to continue.");
                foreach (string n in Global.Console_text)
                {
                    Console.WriteLine(n);
                }

                Console.ReadKey();
                return ;
            }

            // On success the messages are printed with no key wait.
            foreach (string n in Global.Console_text)
            {
                Console.WriteLine(n);
            }

        }
    }
}
