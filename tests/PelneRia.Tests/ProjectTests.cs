/*
 * Tests of the new-project dialog and the MCU information against the shipped Env.ini. They cover
 * confirming and cancelling the dialog, turning each listed flash size into KB, checking Env.ini's
 * lists, and the MCU information's round trip through Project.hvw. The tests set
 * GlobalData._MCUInfo themselves, because ColseView(1) writes its result into that shared static
 * state.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using PelneRia.Models;
using PelneRia.Services;
using PelneRia.ViewModels;
using Xunit;

namespace PelneRia.Tests
{
    /// <summary>
    /// The new-project dialog's confirmation and the MCU information, on the Sources\Env.ini
    /// shipped beside PelneRia.exe (its lists read here as InitMCUInfo reads them: under Mono the
    /// tests can't give it the program's own start folder).
    /// </summary>
    public class NewProjectTests
    {
        static readonly IniFiles Env = new IniFiles(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Sources", "Env.ini"));

        /// <summary>
        /// IC_Number gives the count of MCUs, listed under the IC key of sections "1", "2" and on;
        /// index 0 of the array is section "1".
        /// </summary>
        static string[] Mcus => Enumerable.Range(1, int.Parse(Env.IniReadvalue("General", "IC_Number"))).Select(i => Env.IniReadvalue(i.ToString(), "IC")).ToArray();

        /// <summary>
        /// Builds a dialog as if the user had filled it in. Format and sound output are at index 1
        /// (PWM_Single), and the flash list is the chosen MCU's under flashKey, with the matching
        /// check box. MDKCheck is ticked.
        /// </summary>
        static NewProjectViewModel Dialog(string folder, int mcu, string flashKey, int flash)
        {
            NewProjectViewModel dialog = new NewProjectViewModel();
            dialog.ProjectData = new NewProjectModel()
            {
                ProjectName = "example" + Mcus[mcu],
                ProjectPath = folder,
                MCUOption = new ObservableCollection<string>(Mcus),
                MCUSelectIndex = mcu,
                FormatOption = new ObservableCollection<string>(Env.IniReadvalue("CompressForamt", "List").Split(',')),
                ForamtSelectIndex = 1,
                SoundOutputOption = new ObservableCollection<string>(new[] { "PWM_Double", "PWM_Single" }),
                SoundOutputSelectIndex = 1,
                FlashOption = new ObservableCollection<string>(Env.IniReadvalue(Mcus[mcu], flashKey).Split(',')),
                FlashSelectIndex = flash,
                MCUFlashCheck = flashKey == "MCU_Flash_Option",
                SPIFlashCheck = flashKey == "SPI_Flash_Option",
                MDKCheck = true,
            };
            return dialog;
        }

        [Fact]
        public void ConfirmedDialogFillsTheMcuInformationAndMakesTheFolders()
        {
            string[] result = ProgramFolder.Run(() =>
            {
                using (TestFolder folder = new TestFolder())
                {
                    GlobalData._MCUInfo = new SelectMCUInfo();
                    NewProjectViewModel dialog = Dialog(folder.Path, 1, "SPI_Flash_Option", 1);
                    dialog.IsCheckSBCEncode = true;
                    // ColseView(1) confirms: it fills GlobalData._MCUInfo, sets
                    // GlobalData._ProjectPath to the chosen folder joined with the project name,
                    // and creates the Sound folders.
                    dialog.ColseView(1);
                    SelectMCUInfo info = GlobalData._MCUInfo;
                    return new[]
                    {
                        dialog.DialogResult.ToString(), info.MCUName, info.ProjectType, info.Format, info.SoundOutput,
                        info.FlashType.ToString(), info.SBCEncode.ToString(), info.Version,
                        (GlobalData._ProjectPath == Path.Combine(folder.Path, "example" + Mcus[1])).ToString(),
                        Directory.Exists(Path.Combine(GlobalData._ProjectPath, "Sound", "Temp", "Voice")).ToString(),
                        Directory.Exists(Path.Combine(GlobalData._ProjectPath, "Sound", "Voice")).ToString(),
                    };
                }
            });
            // With the SPI flash chosen, FlashType is False. The project type follows MDKCheck,
            // Format is the second listed compression format, and Version is Env.ini's
            // ProjectVersion.
            Assert.Equal(new[] { "True", Mcus[1], "MDK", "Effect", "PWM_Single", "False", "True", Env.IniReadvalue("General", "ProjectVersion"), "True", "True", "True" }, result);
        }

        [Fact]
        public void CancelledDialogLeavesTheMcuInformation()
        {
            GlobalData._MCUInfo = new SelectMCUInfo() { MCUName = "before" };
            // The path is never used, because cancelling creates nothing.
            NewProjectViewModel dialog = Dialog("unused", 0, "MCU_Flash_Option", 0);
            dialog.ColseView(0);
            // ColseView(0) sets DialogResult to false and leaves GlobalData._MCUInfo as it was.
            Assert.False(dialog.DialogResult);
            Assert.Equal("before", GlobalData._MCUInfo.MCUName);
        }

        [Fact]
        public void EveryShippedFlashSizeIsReadInKB()
        {
            using (TestFolder folder = new TestFolder())
            {
                // At least two MCUs are needed, as the other tests pick index 1.
                Assert.True(Mcus.Length >= 2);
                GlobalData._MCUInfo = new SelectMCUInfo();
                for (int mcu = 0; mcu < Mcus.Length; mcu++)
                {
                    foreach (string flashKey in new[] { "MCU_Flash_Option", "SPI_Flash_Option" })
                    {
                        string[] sizes = Env.IniReadvalue(Mcus[mcu], flashKey).Split(',');
                        for (int flash = 0; flash < sizes.Length; flash++)
                        {
                            Dialog(folder.Path, mcu, flashKey, flash).ColseView(1);
                            // Sizes come as "<n>Mbits" or "<n>KB". Mbits become KB by × 128 (1
                            // Mbit is 1024 Kbit, which is 128 KB), so "16Mbits" gives 2048.
                            int expected = sizes[flash].EndsWith("Mbits") ? int.Parse(sizes[flash].Replace("Mbits", "")) * 128 : int.Parse(sizes[flash].Replace("KB", ""));
                            Assert.Equal(expected, GlobalData._MCUInfo.FlashRom);
                            // FlashType is true for the MCU's own flash and false for SPI flash.
                            Assert.Equal(flashKey == "MCU_Flash_Option", GlobalData._MCUInfo.FlashType);
                        }
                    }
                }
            }
        }

        [Fact]
        public void EveryMcuHasSampleRateLimitsAndFormatsTheirLists()
        {
            foreach (string mcu in Mcus)
            {
                // Limitation holds two sample rates as "low~high", with low below high.
                ulong[] limits = Env.IniReadvalue(mcu, "Limitation").Split('~').Select(l => Convert.ToUInt64(l.Trim())).ToArray();
                Assert.Equal(2, limits.Length);
                Assert.True(limits[0] < limits[1]);
            }
            foreach (string format in Env.IniReadvalue("CompressForamt", "List").Split(','))
            {
                string[] encodings = Env.IniReadvalue("CompressForamt", format).Split(',');
                if (format == "Effect")
                {
                    // The Effect format offers exactly ADPCM and PCM12; every other format must
                    // offer SBC.
                    Assert.Equal(new[] { "ADPCM", "PCM12" }, encodings);
                }
                else
                {
                    Assert.Contains("SBC", encodings);
                }
            }
            Assert.True(int.Parse(Env.IniReadvalue("General", "Encode_Timeout")) > 0);
        }

        [Fact]
        public void McuInformationComesBackFromProjectHvw()
        {
            using (TestFolder folder = new TestFolder())
            {
                string hvw = folder.File("Project.hvw");
                File.WriteAllText(hvw, "[DATA]\r\nPath1=C:\\Voices\r\n");
                SelectMCUInfo saved = new SelectMCUInfo() { MCUName = "SV32A", ProjectType = "MELVETIX-IDE", Format = "Speech", SoundOutput = "PWM_Single", FlashType = true, FlashRom = 2048, SBCEncode = true, Version = "1.0.4", AlreadyUseRomSize = 500 };
                saved.Write(hvw);
                SelectMCUInfo read = new SelectMCUInfo() { AlreadyUseRomSize = 100 };
                // read starts with 100 used, and Read must bring it back to 0, not to the saved
                // 500: the used ROM size is not restored from the file.
                read.Read(hvw);
                // Every other property but CompressFormatList must survive Write and Read
                // unchanged.
                foreach (var property in typeof(SelectMCUInfo).GetProperties().Where(p => p.Name != "AlreadyUseRomSize" && p.Name != "CompressFormatList"))
                {
                    Assert.Equal(property.GetValue(saved), property.GetValue(read));
                }
                Assert.Equal(0, read.AlreadyUseRomSize);
                // Write keeps the [DATA] section that was already in the file.
                Assert.Equal(@"C:\Voices", new IniFiles(hvw).IniReadvalue("DATA", "Path1"));
            }
        }
    }
}
