/*
 * Reads the header of a RIFF WAVE file into a WavInfo: its format fields, the data chunk's size
 * and start offset, a duration in seconds, and the file name after the last backslash. GetWavInfo0
 * expects the classic 44-byte layout with the fmt chunk at offset 12, and falls back to a byte
 * scan for the data chunk. GetWavInfo instead walks the chunk list from offset 12 until it has
 * found both fmt and data. GetVoiceDuration uses GetWavInfo only. Each call opens and disposes its
 * own stream, and a file that fails the checks still comes back with WaveName set.
 */
using System;
using System.IO;
using System.Text;

namespace PelneRia.Services
{
    public class Chunk
    {
        public string ID;
        public uint Size;
        public byte[] Data;
    }

    public class GetVoiceInfo
    {
        /// <summary>
        /// Reads fixed offsets from the first 44 bytes, so it only recognises files whose fmt chunk
        /// directly follows the RIFF header; a file with any other chunk first fails the id check
        /// and returns with just WaveName set.
        /// </summary>
        public WavInfo GetWavInfo0(string fileName)
        {
            WavInfo tempWavInfo = new WavInfo();

            // FileShare.ReadWrite lets the file be read while another handle has it open for
            // writing. A missing file throws from this constructor, outside any try block, so the
            // exception reaches the caller.
            using (System.IO.FileStream objfilestream = new System.IO.FileStream(fileName, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.ReadWrite))
            {
                //WAVE file include at least 44 byte file header
                if (objfilestream.Length >= 44)
                {
                    const int HEADERCHUNKSIZE = 44;

                    byte[] btheaderchunk = new byte[HEADERCHUNKSIZE];

                    objfilestream.Read(btheaderchunk, 0, HEADERCHUNKSIZE);

                    string groupid = System.Text.Encoding.Default.GetString(btheaderchunk, 0, 4);
                    string rifftype = System.Text.Encoding.Default.GetString(btheaderchunk, 8, 4);
                    string chunkid = System.Text.Encoding.Default.GetString(btheaderchunk, 12, 4);

                    if (groupid == "RIFF" &&
                        rifftype == "WAVE" &&
                        chunkid == "fmt ")
                    {
                        tempWavInfo.groupid = groupid;
                        // The RIFF size field counts the bytes after its own eight-byte header, so
                        // it equals the file length minus 8.
                        tempWavInfo.filesize = System.BitConverter.ToInt32(btheaderchunk, 4);
                        tempWavInfo.rifftype = rifftype;
                        tempWavInfo.chunkid = chunkid;
                        tempWavInfo.chunksize = System.BitConverter.ToInt32(btheaderchunk, 16);
                        tempWavInfo.wformattag = System.BitConverter.ToInt16(btheaderchunk, 20);
                        tempWavInfo.wchannels = System.BitConverter.ToUInt16(btheaderchunk, 22);
                        tempWavInfo.dwsamplespersec = System.BitConverter.ToUInt32(btheaderchunk, 24);
                        tempWavInfo.dwavgbytespersec = System.BitConverter.ToUInt32(btheaderchunk, 28);
                        tempWavInfo.wblockalign = System.BitConverter.ToUInt16(btheaderchunk, 32);
                        tempWavInfo.wbitspersample = System.BitConverter.ToUInt16(btheaderchunk, 34);
                        tempWavInfo.datasize = 0;
                        // Offset 36 holds the next chunk's id only when the fmt chunk is exactly
                        // 16 bytes long; a longer fmt chunk, or another chunk in between, sends
                        // control to the scan below.
                        tempWavInfo.datachunkid = System.Text.Encoding.Default.GetString(btheaderchunk, 36, 4);
                        //get data chunk.
                        if (tempWavInfo.datachunkid.Equals("data"))
                        {
                            tempWavInfo.datasize = (uint)System.BitConverter.ToInt32(btheaderchunk, 40);
                            // The data body starts right after its 8-byte id and size, at 36 + 8 =
                            // 44.
                            tempWavInfo.dataStartPosition = 44;
                        }
                        else//find data chunk mannully.
                        {
                            try
                            {
                                // Cleared so that a scan which never finds a 'd' still fails the
                                // 'data' test after the loop.
                                tempWavInfo.datachunkid = "";
                                // Byte 36 already failed as the start of a four-byte 'data' id, so
                                // the scan begins at 37 and tests every later byte, including
                                // bytes inside other chunks' bodies, not only chunk boundaries.
                                objfilestream.Seek(37, SeekOrigin.Begin);
                                int nvalue = -1;
                                long nTempPosition = 0;
                                while ((nvalue = objfilestream.ReadByte()) >= 0)
                                {

                                    if ((byte)(nvalue) == 'd')//find chunkid 1st byte
                                    {
                                        objfilestream.Seek(-1, SeekOrigin.Current);//back to position of chunkid 1st byte.
                                        int nreadsize = objfilestream.Read(btheaderchunk, 0, 8);
                                        tempWavInfo.datachunkid = System.Text.Encoding.Default.GetString(btheaderchunk, 0, 4);
                                        if (tempWavInfo.datachunkid.Equals("data"))
                                        {
                                            tempWavInfo.datasize = (uint)System.BitConverter.ToInt32(btheaderchunk, 4);
                                            // The position is now 8 bytes past the 'd', which is
                                            // where the sample data begins.
                                            tempWavInfo.dataStartPosition = objfilestream.Position;
                                            break;
                                        }
                                        else
                                        {
                                            // Undoes the read except one byte, so the next ReadByte
                                            // is the byte after this 'd', also when the file ends
                                            // within the 8 bytes. An overlap such as "ddata" is
                                            // still found.
                                            objfilestream.Seek(1 - nreadsize, SeekOrigin.Current);//back to one byte after chunkid byte 1st, scan chunk byte by byte.
                                        }
                                    }
                                }
                                // If the loop ran to the end of the file, datasize keeps the 0 set
                                // above, so the duration below comes out as 0 when the format
                                // fields are nonzero.
                                if (!tempWavInfo.datachunkid.Equals("data"))
                                {
                                    Console.WriteLine(fileName + " error: can't find data chunk id!!!");
                                }
                                if ((tempWavInfo.datasize == 0) && (nTempPosition > 0))
                                {
                                    tempWavInfo.datasize = nTempPosition;
                                    Console.WriteLine(fileName + " error: data size no match!!!");
                                }
                            }
                            catch (Exception e)
                            {
                                // Read or seek failures during the scan are only printed; the
                                // fields read so far are kept, and the duration is still computed.
                                Console.WriteLine(e.Message);
                            }
                        }

                        // Counts the data chunk's bytes. Example: 176,400 data bytes at 44,100 Hz,
                        // 16-bit stereo give 176,400 × 8 / 1,411,200 = 1.0 s.
                        tempWavInfo.duration = (double)tempWavInfo.datasize * 8 / (double)(tempWavInfo.dwsamplespersec * tempWavInfo.wbitspersample * tempWavInfo.wchannels);
                    }
                }
            }

            // LastIndexOf returns -1 when there is no backslash, so the whole name is kept. For
            // C:\wav\a.wav the index is 6 and WaveName becomes a.wav. Forward slashes are not
            // treated as separators.
            int sTempIndex = fileName.LastIndexOf("\\");
            int sTempLen = fileName.Length;
            tempWavInfo.WaveName = fileName.Substring(sTempIndex + 1, sTempLen - sTempIndex - 1);

            return tempWavInfo;
        }

        /// <summary>
        /// Walks the chunks in file order, reading each 8-byte id-and-size header, so fmt and data
        /// are found wherever they sit and any other chunk is skipped by its size.
        /// </summary>
        public WavInfo GetWavInfo(string fileName)
        {
            WavInfo tempWavInfo = new WavInfo();

            using (System.IO.FileStream objfilestream = new System.IO.FileStream(fileName, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.ReadWrite))
            {
                //WAVE file include at least 44 byte file header
                if (objfilestream.Length >= 44)
                {
                    const int HEADERCHUNKSIZE = 44;

                    byte[] btheaderchunk = new byte[HEADERCHUNKSIZE];

                    // Only the 12-byte RIFF header is read here, which leaves the stream at offset
                    // 12, where the chunk walk starts.
                    objfilestream.Read(btheaderchunk, 0, 12);
                    string groupid = System.Text.Encoding.Default.GetString(btheaderchunk, 0, 4);
                    string rifftype = System.Text.Encoding.Default.GetString(btheaderchunk, 8, 4);

                    if (groupid == "RIFF" &&
                        rifftype == "WAVE")
                    {
                        tempWavInfo.groupid = groupid;
                        tempWavInfo.filesize = System.BitConverter.ToInt32(btheaderchunk, 4);
                        tempWavInfo.rifftype = rifftype;

                        // Each pass leaves the stream at the next chunk header: the fmt chunk by
                        // reading its whole body, other chunks by seeking past them.
                        while (objfilestream.Length - objfilestream.Position > 0)
                        {
                            int readsize = objfilestream.Read(btheaderchunk, 0, 8);
                            if (readsize < 8)
                            {
                                break;
                            }
                            string chunkid = System.Text.Encoding.Default.GetString(btheaderchunk, 0, 4);
                            int chunksize = System.BitConverter.ToInt32(btheaderchunk, 4);
                            bool bIsSkip = false;
                            if (chunkid == "fmt ")
                            {
                                tempWavInfo.chunkid = chunkid;
                                tempWavInfo.chunksize = chunksize;
                                // A size of 0 or less stops the walk at once. A fmt body shorter
                                // than 16 bytes cannot hold the six fields read below, so it also
                                // ends the walk.
                                if (chunksize > 0)
                                {
                                    byte[] bFmtChunk = new byte[chunksize];
                                    readsize = objfilestream.Read(bFmtChunk, 0, bFmtChunk.Length);
                                    // Any fmt bytes beyond the first 16 are read into bFmtChunk
                                    // but not decoded.
                                    if (readsize == chunksize && readsize >= 16)
                                    {
                                        tempWavInfo.wformattag = System.BitConverter.ToInt16(bFmtChunk, 0);
                                        tempWavInfo.wchannels = System.BitConverter.ToUInt16(bFmtChunk, 2);
                                        tempWavInfo.dwsamplespersec = System.BitConverter.ToUInt32(bFmtChunk, 4);
                                        tempWavInfo.dwavgbytespersec = System.BitConverter.ToUInt32(bFmtChunk, 8);
                                        tempWavInfo.wblockalign = System.BitConverter.ToUInt16(bFmtChunk, 12);
                                        tempWavInfo.wbitspersample = System.BitConverter.ToUInt16(bFmtChunk, 14);
                                    }
                                    else
                                    {
                                        Console.WriteLine(fileName + " error: fmt chunk data error,read data size not match to chunk Size!!!");
                                        break;
                                    }
                                }
                                else
                                {
                                    Console.WriteLine(fileName + " error: fmt chunk size error!!!");
                                    break;
                                }
                            }
                            else if (chunkid == "data")
                            {
                                tempWavInfo.datachunkid = chunkid;
                                tempWavInfo.datasize = chunksize;
                                tempWavInfo.dataStartPosition = objfilestream.Position;
                                // When data comes before fmt, its body is skipped so that the walk
                                // can still reach the fmt chunk; dataStartPosition keeps the
                                // offset recorded here.
                                bIsSkip = string.IsNullOrEmpty(tempWavInfo.chunkid);
                            }
                            else
                            {
                                bIsSkip = true;
                            }
                            // Stops as soon as both ids are set; when data is found second, this
                            // leaves the stream at the start of the sample data. chunkid is
                            // assigned only in the fmt branch, so a null or empty value means fmt
                            // has not been seen yet.
                            if ((string.IsNullOrEmpty(tempWavInfo.chunkid) == false) && (string.IsNullOrEmpty(tempWavInfo.datachunkid) == false))
                            {
                                break;
                            }
                            if (bIsSkip == true)
                            {
                                long streamLength = objfilestream.Length - objfilestream.Position;
                                // A negative size, or one reaching past the end of the file, ends
                                // the walk instead of seeking beyond the file. An odd size is
                                // followed by RIFF's pad byte, which is skipped too.
                                if (chunksize >= 0 && streamLength >= chunksize)
                                {
                                    objfilestream.Seek(chunksize + (chunksize & 1), SeekOrigin.Current);
                                }
                                else
                                {
                                    break;
                                }
                            }
                        }

                        // Example: 16,000 Hz, 16-bit mono gives 256,000 bits per second, so a
                        // 32,000-byte data chunk lasts 32,000 × 8 / 256,000 = 1.0 s. If no fmt
                        // chunk was read the divisor is 0, and the double division yields NaN or
                        // infinity instead of throwing.
                        ulong dataPerSecond = tempWavInfo.dwsamplespersec * tempWavInfo.wbitspersample * tempWavInfo.wchannels;
                        tempWavInfo.duration = ((double)tempWavInfo.datasize * 8) / (double)dataPerSecond;
                    }
                }
            }

            int sTempIndex = fileName.LastIndexOf("\\");
            int sTempLen = fileName.Length;
            tempWavInfo.WaveName = fileName.Substring(sTempIndex + 1, sTempLen - sTempIndex - 1);

            return tempWavInfo;
        }

        /// <summary>
        /// Casts GetWavInfo's duration to int, dropping the fraction: 2.9 s becomes 2.
        /// </summary>
        public int GetVoiceDuration(string fileName)
        {
            return (int)this.GetWavInfo(fileName).duration;
        }
    }
}
