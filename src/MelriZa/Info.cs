/*
 * Loads device IDs, a product name and target firmware versions from a resource file beside the
 * executable, then rebuilds three firmware images from that file onto disk. The constructor reads
 * the single-value entries and sets the shared Common.fordummy flag. It then starts a background
 * thread that calls ParseFWFile for the dongle, earbuds and charging case images in that order.
 * ParseFWFile rebuilds each image from numbered sector entries up to a stored size, and
 * DeleteTemporaryFWFile removes such a file later. The variant checks compare the loaded PIDs
 * against fixed pairs.
 */
using System;
using System.ComponentModel.Design;
using System.IO;
using System.Resources;
using System.Threading;
using System.Windows.Forms;

namespace MelriZa
{
    public class Info
    {
        private const string PRODUCTNAME = "Product Name";
        private const string CHINESENAME = "Chinese Name";

        private const string DONGLEVID = "Dongle VID";
        private const string DONGLEPID = "Dongle PID";

        private const string CHARGINGCASEVID = "Charging Case VID";
        private const string CHARGINGCASEPID = "Charging Case PID";

        private const string DONGLEVER = "Dongle FW Version";
        private const string EARBUDSVER = "Earbuds FW Version";
        private const string CHARGINGCASEVER = "Charging Case FW Version";

        private const string ISDUMMY = "Is Dummy FWU";

        /// <summary>
        /// ParseFWFile appends 0, 1, 2 and so on to these prefixes, giving keys such as
        /// DongleFW_Sector_0.
        /// </summary>
        private const string DONGLEFWSECTOR = "DongleFW_Sector_";
        private const string EARBUDSFWSECTOR = "EarbudsFW_Sector_";
        private const string CHARGINGCASEFWSECTOR = "ChargingCaseFW_Sector_";

        private const string DONGLEFWSIZE = "DongleFW_Size";
        private const string EARBUDSFWSIZE = "EarbudsFW_Size";
        private const string CHARGINGCASEFWSIZE = "ChargingCaseFW_Size";

        /// <summary>
        /// Static, so every instance and each ParseFWFile call opens the same file in the
        /// executable's folder.
        /// </summary>
        public static string resfile = Path.GetDirectoryName(Application.ExecutablePath) + "\\CFU.resources";
 
        public string chargingcase_vid { get { return this.sChCaseVID; } set { this.sChCaseVID = value; } }
        public string chargingcase_pid { get { return this.sChCasePID; } set { this.sChCasePID = value; } }

        public string dongle_vid { get { return this.sDongleVID; } set { this.sDongleVID = value; } }
        public string dongle_pid { get { return this.sDonglePID; } set { this.sDonglePID = value; } }

        public string product_name { get { return this.sProject; } set { this.sProject = value; } }

        /// <summary>
        /// Read-only. Only the constructor sets these, and they stay empty if loading fails before
        /// their keys are read.
        /// </summary>
        public string dongle_target_version { get { return this.sDongleVer; } }
        public string earbuds_target_version { get { return this.sEarbudsVer; } }
        public string chargingcase_target_version { get { return this.sChCaseVer; } }

        /// <summary>
        /// ParseFWFile creates or overwrites these files, and the FW folder must already exist or
        /// opening the stream fails.
        /// </summary>
        public string dongle_temp_fw_path = Path.GetDirectoryName(Application.ExecutablePath) + "\\FW\\dongle.bin";
        public string earbuds_temp_fw_path = Path.GetDirectoryName(Application.ExecutablePath) + "\\FW\\earbuds.bin";
        public string chargingcase_temp_fw_path = Path.GetDirectoryName(Application.ExecutablePath) + "\\FW\\chargingcase.bin";

        private string sChCaseVID = "1532";
        private string sChCasePID = "0A66";

        private string sDongleVID = "1532";
        private string sDonglePID = "0A64";

        private string sProject = string.Empty;

        private string sDongleVer = string.Empty;
        private string sEarbudsVer = string.Empty;
        private string sChCaseVer = string.Empty;

        public Info()
        {
            ResourceSet RS = null;
            try
            {
                RS = new ResourceSet(resfile);
                // Keys are read in this order. A missing key makes ToString throw on null, so
                // fields read before it keep their loaded values, later fields keep their
                // defaults, and the unpacking thread is never started.
                this.sChCaseVID = RS.GetObject(CHARGINGCASEVID).ToString();
                this.sChCasePID = RS.GetObject(CHARGINGCASEPID).ToString();

                this.sDongleVID = RS.GetObject(DONGLEVID).ToString();
                this.sDonglePID = RS.GetObject(DONGLEPID).ToString();

                this.sProject = RS.GetObject(PRODUCTNAME).ToString();
                // Read in every culture, so a missing Chinese name stops loading even where that
                // name is never shown.
                string sCName = RS.GetObject(CHINESENAME).ToString();

                this.sDongleVer = RS.GetObject(DONGLEVER).ToString();
                this.sEarbudsVer = RS.GetObject(EARBUDSVER).ToString();
                this.sChCaseVer = RS.GetObject(CHARGINGCASEVER).ToString();

                // Convert.ToBoolean parses text such as "True" or "false" and returns false for a
                // null entry.
                Common.fordummy = System.Convert.ToBoolean(RS.GetObject(ISDUMMY));

                // This is an exact match, so only zh-CN swaps in the Chinese name; zh-TW, for
                // example, keeps the product name.
                if (System.Threading.Thread.CurrentThread.CurrentUICulture.Name == "zh-CN")
                {
                    this.sProject = sCName;
                }

                // Unpacking runs after the constructor returns, so the three files may not exist
                // yet when the caller reads them. Exceptions thrown inside this lambda are outside
                // the constructor's try block, so the lambda shows its own error box.
                Thread th = new Thread(() =>
                {
                    try
                    {
                        // The first failure throws, so the images after it are not written.
                        if (!ParseFWFile(dongle_temp_fw_path, DONGLEFWSIZE, DONGLEFWSECTOR))
                        {
                            throw new Exception("Failed to parse dongle FW file from resources.");
                        }

                        if (!ParseFWFile(earbuds_temp_fw_path, EARBUDSFWSIZE, EARBUDSFWSECTOR))
                        {
                            throw new Exception("Failed to parse earbuds FW file from resources.");
                        }

                        if (!ParseFWFile(chargingcase_temp_fw_path, CHARGINGCASEFWSIZE, CHARGINGCASEFWSECTOR))
                        {
                            throw new Exception("Failed to parse charging case FW file from resources.");
                        }
                    }
                    catch (Exception e)
                    {
                        System.Console.WriteLine(e.Message);
                        MessageBox.Show(e.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                });
                
                th.IsBackground = true;
                th.Start();
            }
            catch (Exception e)
            {
                System.Console.WriteLine(e.Message);
                MessageBox.Show(e.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            finally
            {
                // Each ParseFWFile call opens its own set, so closing this one here does not
                // affect the thread.
                RS?.Close();
            }
        }

        /// <summary>
        /// Writes sectors fw_sector+0, +1 and so on until the summed sector lengths reach the size
        /// stored under file_size, and returns false instead of throwing. For example, a size of
        /// 10000 with 4096-byte sectors reads sectors 0, 1 and 2 (running totals 4096, 8192, 12288)
        /// and writes all 12288 bytes.
        /// </summary>
        public bool ParseFWFile(string fw_path, string file_size, string fw_sector)
        {
            FileStream stm = null;
            BinaryWriter bw = null;
            ResourceSet RS = null;
            try
            {
                // write to the temporary file
                stm = new FileStream(fw_path, FileMode.Create);
                bw = new BinaryWriter(stm);

                RS = new ResourceSet(resfile);
                // A missing size entry converts to zero, so the loop is skipped and the method
                // returns true with an empty file.
                long total_fw_size = System.Convert.ToInt64(RS.GetObject(file_size));
                long total_counter = 0;

                int sector_counter = 0;

                while (total_counter < total_fw_size)
                {
                    // A missing sector key yields null and the Length access throws, so the method
                    // returns false and leaves the partly written file on disk.
                    byte[] fw_sector_data = (byte[])RS.GetObject(fw_sector + (sector_counter++));

                    total_counter += fw_sector_data.Length;

                    bw.Write(fw_sector_data);
                }

                return true;
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
                return false;
            }
            finally
            {
                stm?.Close();
                bw?.Close();
                RS?.Close();
            }


        }

        public void DeleteTemporaryFWFile(string fw_path)
        {
            // Does nothing when the file is absent, so it can be called for an image that was
            // never unpacked.
            FileInfo fw_file = new FileInfo(fw_path);

            if (fw_file.Exists)
            {
                fw_file.Delete();
            }
        }

        public bool IsPsVariant()
        {
            return HasPidPair("0A6C", "0A6E");
        }

        public bool IsKuromiVariant()
        {
            return HasPidPair("0A81", "0A83");
        }

        /// <summary>
        /// True only when both PIDs match; case is ignored, so "0a6c" matches "0A6C".
        /// </summary>
        private bool HasPidPair(string expectedDonglePid, string expectedCasePid)
        {
            return string.Equals(this.dongle_pid, expectedDonglePid, StringComparison.OrdinalIgnoreCase) &&
                string.Equals(this.chargingcase_pid, expectedCasePid, StringComparison.OrdinalIgnoreCase);
        }
    }
}
