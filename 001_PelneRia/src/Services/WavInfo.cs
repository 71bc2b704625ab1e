namespace PelneRia.Services
{
    public struct WavInfo
    {

        public string WaveName;
        /**//* RIFF Chunk */
        public string groupid; /* 'RIFF' */
        public string rifftype; /* 'WAVE' */
        public long filesize;

        /**//* Format Chunk */
        public string chunkid; /* 'fmt ' */
        public long chunksize; /* 16 */
        public short wformattag;
        public ushort wchannels; /* 声道 1：单声道，2：立体声 */
        public ulong dwsamplespersec; /* 采样率 */
        public ulong dwavgbytespersec; /* 每秒字节数 */
        /// <summary>
        /// Per the WAV format, this equals wchannels × wbitspersample / 8, and dwavgbytespersec
        /// equals rate × wblockalign. For 16-bit mono at 16000 Hz, that gives 2 and 32000.
        /// </summary>
        public ushort wblockalign;
        public ushort wbitspersample; /* 量化位数 */

        /**//* Data Chunk */
        public string datachunkid;
        public long datasize;
        public long dataStartPosition;

        public double duration; /* 时长 */
    };
}
