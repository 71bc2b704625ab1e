/*
 * Unit tests of the program's logic that open no window: the licence text per UI culture, WAV
 * header parsing, the INI reader and writer, small global helpers, version comparison, sentence
 * copying and a voice row's encoding choices. Files go in a TestFolder made for each test and
 * disposed by its using block. Code that reads the program's resources runs inside
 * ProgramFolder.Run, which hands back its result.
 */
using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Linq;
using PelneRia.Models;
using PelneRia.Services;
using PelneRia.ViewModels;
using Xunit;

namespace PelneRia.Tests
{
    public class DisclaimerTests
    {
        [Fact]
        public void LicenceTextFollowsTheUiLanguage()
        {
            // The UI culture is set before each DisclaimerViewModel is built. Each text must then
            // hold a marker word of its language: English for en-US and a Chinese word for each of
            // zh-CN and zh-TW.
            string[] licences = ProgramFolder.Run(() => new[] { "en-US", "zh-CN", "zh-TW" }.Select(name =>
            {
                Thread.CurrentThread.CurrentUICulture = new CultureInfo(name);
                return new DisclaimerViewModel().StrLicense;
            }).ToArray());
            Assert.Contains("without warranty", licences[0]);
            Assert.Contains("担保", licences[1]);
            Assert.Contains("擔保", licences[2]);
        }
    }

    public class GetVoiceInfoTests
    {
        [Fact]
        public void ChunkBeforeDataIsPassedOver()
        {
            using (TestFolder folder = new TestFolder())
            {
                // One second at 8 kHz, 16-bit mono, with a 9-byte LIST chunk and its pad byte
                // between fmt and data.
                Wav.Write(folder.File("in.wav"), 8000, 1, new short[8000], new byte[9]);
                WavInfo info = new GetVoiceInfo().GetWavInfo(folder.File("in.wav"));
                Assert.Equal("data", info.datachunkid);
                // 8000 16-bit mono samples make 16000 data bytes, and 16000 / (8000 × 2) gives the
                // 1.0 second that GetVoiceDuration reports as 1.
                Assert.Equal(16000, info.datasize);
                // The parts are 12 bytes of RIFF header, 24 of fmt (an 8-byte header and 16 bytes)
                // and 18 of LIST (8, 9 and the pad byte). With the 8-byte data header, the samples
                // start at byte 62.
                Assert.Equal(12 + 24 + 18 + 8, info.dataStartPosition);
                Assert.Equal(8000UL, info.dwsamplespersec);
                Assert.Equal(1, info.wchannels);
                Assert.Equal(1.0, info.duration, 6);
                Assert.Equal(1, new GetVoiceInfo().GetVoiceDuration(folder.File("in.wav")));
            }
        }

        [Fact]
        public void ScanForDataEndsWithoutADataChunk()
        {
            using (TestFolder folder = new TestFolder())
            {
                // The data id, after a LIST chunk, spelled "DATA"; the one sample is a 'd' among the
                // last seven bytes.
                Wav.Write(folder.File("in.wav"), 8000, 1, new short[] { (short)'d' }, new byte[2]);
                byte[] bytes = File.ReadAllBytes(folder.File("in.wav"));
                // The data id sits at byte 46: 12 + 24 for RIFF and fmt, then the LIST chunk's
                // 8-byte header and its 2 bytes.
                Encoding.ASCII.GetBytes("DATA").CopyTo(bytes, 46);
                File.WriteAllBytes(folder.File("in.wav"), bytes);
                // Waiting at most 10 seconds makes a scan that never ends fail the test instead of
                // hanging it. Ending without a data chunk must give zero size and duration.
                Task<WavInfo> scan = Task.Run(() => new GetVoiceInfo().GetWavInfo0(folder.File("in.wav")));
                Assert.True(scan.Wait(10000));
                Assert.Equal(0, scan.Result.datasize);
                Assert.Equal(0, scan.Result.duration);
            }
        }
    }

    public class IniFilesTests
    {
        [Fact]
        public void MissingFileSectionOrKeyReadsEmpty()
        {
            using (TestFolder folder = new TestFolder())
            {
                Assert.Equal("", new IniFiles(folder.File("none.ini")).IniReadvalue("General", "IC_Number"));
                File.WriteAllText(folder.File("a.ini"), "[General]\r\nIC_Number = 2 \r\n");
                IniFiles ini = new IniFiles(folder.File("a.ini"));
                // Section and key match whatever their case, and the spaces round the value are
                // trimmed.
                Assert.Equal("2", ini.IniReadvalue("general", "ic_number"));
                Assert.Equal("", ini.IniReadvalue("General", "ProjectVersion"));
                Assert.Equal("", ini.IniReadvalue("1", "IC_Number"));
            }
        }

        [Fact]
        public void WriteAddsWhatIsMissingAndKeepsOtherLines()
        {
            using (TestFolder folder = new TestFolder())
            {
                IniFiles ini = new IniFiles(folder.File("a.ini"));
                ini.IniWritevalue("Voice", "Number", "1");
                File.AppendAllText(folder.File("a.ini"), "; comment\r\n\r\n[Sentence]\r\nNumber=3\r\n");
                ini.IniWritevalue("Voice", "Voice1_Name", "a.wav");
                ini.IniWritevalue("Voice", "Number", "2");
                ini.IniWritevalue("DATA", "Path", @"C:\Work");
                // Number is changed on its own line. The new key goes after the section's last
                // non-blank line, the comment, and ahead of the blank line. The new section is
                // appended at the end with no blank line before it.
                Assert.Equal(new[] { "[Voice]", "Number=2", "; comment", "Voice1_Name=a.wav", "", "[Sentence]", "Number=3", "[DATA]", @"Path=C:\Work" },
                    File.ReadAllLines(folder.File("a.ini")));
            }
        }
    }

    public class GlobalFuntionTests
    {
        [Fact]
        public void String2IntGivesZeroForEmptyOrText()
        {
            Assert.Equal(42, GlobalFuntion.String2Int("42"));
            Assert.Equal(0, GlobalFuntion.String2Int(""));
            Assert.Equal(0, GlobalFuntion.String2Int(null));
            Assert.Equal(0, GlobalFuntion.String2Int("4x"));
        }

        [Fact]
        public void IsNumericTakesDigitsOnly()
        {
            Assert.True(GlobalFuntion.IsNumeric("012"));
            Assert.False(GlobalFuntion.IsNumeric(""));
            Assert.False(GlobalFuntion.IsNumeric("-1"));
            Assert.False(GlobalFuntion.IsNumeric("1a"));
        }

        [Fact]
        public void DeleteTargetFileDeletesTheBaseNameOnly()
        {
            using (TestFolder folder = new TestFolder())
            {
                foreach (string name in new[] { "a.wav", "a.bin", "ab.wav", "b.a" })
                {
                    File.WriteAllText(folder.File(name), "");
                }
                // Only files whose name without extension is exactly "a" go: a.wav and a.bin, but
                // not ab.wav, nor b.a, whose extension is "a".
                GlobalFuntion.DeleteTargetFile(folder.Path, "a");
                Assert.Equal(new[] { "ab.wav", "b.a" }, Directory.GetFiles(folder.Path).Select(Path.GetFileName).OrderBy(n => n));
            }
        }
    }

    public class CompareVersionTests
    {
        [Fact]
        public void PartsCompareAsNumbers()
        {
            // Parts compare as numbers, so 7 against 10 gives -1 where a string comparison would
            // put "7" after "10". The first part that differs decides, as 2 against 1 shows.
            Assert.Equal(-1, NewProjectViewModel.CompareVersion("1.0.7", "1.0.10"));
            Assert.Equal(1, NewProjectViewModel.CompareVersion("1.0.7", "1.0.6"));
            Assert.Equal(1, NewProjectViewModel.CompareVersion("2.0.0", "1.9.9"));
            Assert.Equal(0, NewProjectViewModel.CompareVersion("1.0.7", "1.0.7"));
        }

        [Fact]
        public void MalformedVersionGivesMinusTwo()
        {
            // -2 marks versions that can't be compared: a different number of parts, a part that
            // is not a number, or null.
            Assert.Equal(-2, NewProjectViewModel.CompareVersion("1.0.7", "1.0"));
            Assert.Equal(-2, NewProjectViewModel.CompareVersion("1.0.7", "1.0.x"));
            Assert.Equal(-2, NewProjectViewModel.CompareVersion("1.0.7", null));
        }
    }

    public class SentenceCopyTests
    {
        [Fact]
        public void TransCopiesEveryPropertyIntoANewSentence()
        {
            ObservableCollection<SentenceParam> steps = new ObservableCollection<SentenceParam>();
            Sentence source = new Sentence() { ShowAddbtn = true, AddbtnLabel = "Copy", ShowControl = true, Order = 3, bEnableEdit = true, SentenceName = "Greeting", SentenceLength = "1.500", Play = true, SentenceData = steps };
            // Trans builds a new Sentence whose every public property equals the source's;
            // renaming the copy leaves the source's name alone.
            Sentence copy = TransExpV2<Sentence, Sentence>.Trans(source);
            Assert.NotSame(source, copy);
            foreach (var property in typeof(Sentence).GetProperties())
            {
                Assert.Equal(property.GetValue(source), property.GetValue(copy));
            }
            copy.SentenceName = "Greeting(0)";
            Assert.Equal("Greeting", source.SentenceName);
        }
    }

    public class VoiceEditModelTests
    {
        [Fact]
        public void CompressAndBandwidthFollowTheIndexesWithDefaults()
        {
            VoiceEditModel voice = new VoiceEditModel() { CompressSelectIndex = 0, BnadwidthSelectIndex = 0 };
            Assert.Equal(160, voice.GetCompress());
            Assert.Equal(10, voice.GetBandwidth());
            voice.CompressSelectIndex = 4;
            voice.BnadwidthSelectIndex = 1;
            Assert.Equal(640, voice.GetCompress());
            Assert.Equal(12, voice.GetBandwidth());
            voice.CompressSelectIndex = 5;
            voice.BnadwidthSelectIndex = -1;
            // Compress index 5 and bandwidth index -1 fall back to the defaults, 320 and 14.
            Assert.Equal(320, voice.GetCompress());
            Assert.Equal(14, voice.GetBandwidth());
        }

        [Fact]
        public void SbcControlsShowOnlyForSbcOnAVoiceRow()
        {
            ObservableCollection<string> formats = new ObservableCollection<string>(new[] { "SBC", "ADPCM" });
            VoiceEditModel voice = new VoiceEditModel() { ShowControl = true, ForamtOption = formats, ForamtSelectIndex = 0 };
            Assert.True(voice.IsShowSBC);
            voice.ForamtSelectIndex = 1;
            Assert.False(voice.IsShowSBC);
            voice.ForamtSelectIndex = 0;
            // Index 2 lies past the two formats. After SBC at index 0 the controls stay shown, so
            // an index outside the list does not change the choice.
            voice.ForamtSelectIndex = 2;
            Assert.True(voice.IsShowSBC);
            VoiceEditModel plusRow = new VoiceEditModel() { ShowControl = false, ForamtOption = formats, ForamtSelectIndex = 0 };
            // A row with ShowControl false, like the add-button row, never shows the SBC controls.
            Assert.False(plusRow.IsShowSBC);
        }
    }
}
