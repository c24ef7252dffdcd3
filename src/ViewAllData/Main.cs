/*
 * Decides whether the installation's support license is still current and returns 0 or 1000 as a
 * status. main builds the license path from the install folder found in the registry and checks it
 * only if the file exists. IsSupportLicenseValid first has readLicenseFile take one encrypted line
 * from the file, decrypt it with decryptyString and store the end date in the shared
 * m_dateEndSupport field, so the read must run before the date comparison. A missing file counts
 * as success; an expired or unreadable one shows a warning and yields 1000.
 */
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;
using Microsoft.Win32;
using System;
using System.Globalization;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Windows.Forms;

namespace CheckSoftwareSupport
{
    [StandardModule]
    internal sealed class Main
    {
        /// <summary>
        /// Written only by readLicenseFile and read by IsSupportLicenseValid; if the decrypted line
        /// is empty it keeps its earlier value, which at startup is DateTime.MinValue and so always
        /// fails the date check.
        /// </summary>
        private static DateTime m_dateEndSupport;
        /// <summary>
        /// The ASCII bytes of these two constants become the decryption key and IV, so they must
        /// match the values used to encrypt the license field.
        /// </summary>
        private const string m_strKey = "KEY_PLACEHOLDER_32_CHARS_XXXXXXX";
        private const string m_strIV = "IV_PLACEHOLDER16";

        [STAThread]
        public static int main(string[] cmdArgs)
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            int iStatus;
            // The license file name is appended to whatever GetAppFolder returns, including its
            // fallback folder.
            string path = GetAppFolder() + "\\OikemaEng.lic";
            if (My.MyProject.Computer.FileSystem.FileExists(path))
            {
                if(IsSupportLicenseValid(path))
                {
                    iStatus = 0;
                }
                else
                {
                    iStatus = 1000;
                    MessageBox.Show(My.Resources.Resources.SN_SUPPORTEXPIRED, "Oikema", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    iStatus = 1000;
                }
            }
            else
            {
                // With no license file there is nothing to check, so the result is success and no
                // message is shown.
                iStatus = 0;
            }
            return iStatus;
        }

        private static string GetAppFolder()
        {
            string sOikemaEngPath;
            // Each OpenSubKey returns null when the subkey is absent, so every level is checked
            // before going deeper.
            RegistryKey registryKey = My.MyProject.Computer.Registry.LocalMachine.OpenSubKey("Software");
            sOikemaEngPath = null;
            if (registryKey != null)
            {
                registryKey = registryKey.OpenSubKey("Prirevo");
                if (registryKey != null)
                {
                    registryKey = registryKey.OpenSubKey("OikemaEng");
                    if (registryKey != null)
                        sOikemaEngPath = Conversions.ToString(registryKey.GetValue("ApplDir"));
                }
            }
            // CompareString treats null as an empty string, so a missing key, a missing value or
            // an empty value all fall back to the fixed folder.
            if (Operators.CompareString(sOikemaEngPath, "", false) == 0)
                sOikemaEngPath = "C:\\Oikema_Eng";
            return sOikemaEngPath;
        }

        private static bool IsSupportLicenseValid(string strFileLic)
        {
            bool flag = false;
            if (readLicenseFile(strFileLic))
            {
                // Today's date is written as day/month/year text and parsed with it-IT, which
                // reads the day first, so the result is today at midnight.
                string str = Conversions.ToString(DateAndTime.Now.Day) + "/" + Conversions.ToString(DateAndTime.Now.Month) + "/" + Conversions.ToString(DateAndTime.Now.Year);
                CultureInfo cultureInfo = new CultureInfo("it-IT", true);
                DateTime dateTime = DateTime.Parse(str, (IFormatProvider)cultureInfo);
                // DateDiff with "d" counts day boundaries from today to the end date: an end date
                // of today gives 0 and is refused, while tomorrow gives 1 and passes.
                if (DateAndTime.DateDiff("d", (object)dateTime, (object)m_dateEndSupport, FirstDayOfWeek.Sunday, FirstWeekOfYear.Jan1) <= 0L)
                {
                    flag = false;
                    return flag;
                }
                else
                    flag = true;
            }
            else flag = false;
            return flag;
        }

        private static bool readLicenseFile(string strFile)
        {
            bool flag = false;
            if (My.MyProject.Computer.FileSystem.FileExists(strFile))
            {
                StreamReader streamReader = (StreamReader)null;
                try
                {
                    streamReader = My.MyProject.Computer.FileSystem.OpenTextFileReader(strFile);
                    string str;
                    // Skips empty lines and lines starting with "#"; the loop stops on the first
                    // other line or at end of file.
                    do
                    {
                        str = streamReader.ReadLine();
                    }
                    while (str != null && (Operators.CompareString(str, (string)null, false) == 0 || str.StartsWith("#")));
                    // The first significant line is discarded, and after these eleven reads str
                    // holds the 12th line counted from it, which is the encrypted field.
                    str = streamReader.ReadLine();
                    str = streamReader.ReadLine();
                    str = streamReader.ReadLine();
                    str = streamReader.ReadLine();
                    str = streamReader.ReadLine();
                    str = streamReader.ReadLine();
                    str = streamReader.ReadLine();
                    str = streamReader.ReadLine();
                    str = streamReader.ReadLine();
                    str = streamReader.ReadLine();
                    str = streamReader.ReadLine();
                    string strString = decryptyString(str);
                    if (Operators.CompareString(strString, "", false) != 0)
                    {
                        CultureInfo cultureInfo = new CultureInfo("it-IT", true);
                        // Only the text before the first space is parsed as a date; with no space
                        // IndexOf gives -1, Substring throws and the catch below returns false.
                        strString = strString.Substring(0, strString.IndexOf(" "));
                        m_dateEndSupport = DateTime.Parse(strString, (IFormatProvider)cultureInfo);
                    }
                    streamReader.Close();
                    flag = true;
                }
                catch (Exception ex0)
                {
                    // Every failure, including decryption, parse or substring errors, is shown to
                    // the user and turned into a false result after the reader is closed.
                    ProjectData.SetProjectError(ex0);
                    Exception ex = ex0;
                    int num = (int)MessageBox.Show(ex.ToString());
                    if (streamReader != null)
                        streamReader.Close();
                    flag = false;
                    ProjectData.ClearProjectError();
                }
            }
            return flag;
        }

        public static string decryptyString(string strString)
        {
            byte[] numArray = (byte[])null;
            char[] chArray = new char[1] { '.' };
            // The field is dot-separated byte values with empty entries dropped, so "12..200.7"
            // becomes the bytes 12, 200 and 7; Val reads text with no number as 0, and a value
            // above 255 makes Convert.ToByte throw.
            string[] strArray = strString.Split(chArray, StringSplitOptions.RemoveEmptyEntries);
            Array.Resize<byte>(ref numArray, strArray.Length);
            int num1 = checked(strArray.Length - 1);
            int index = 0;
            while (index <= num1)
            {
                numArray[index] = Convert.ToByte(Conversion.Val(strArray[index]));
                checked { ++index; }
            }
            RijndaelManaged rijndaelManaged = (RijndaelManaged)null;
            string str1 = (string)null;
            byte[] bytes1 = Encoding.ASCII.GetBytes(Main.m_strKey);
            byte[] bytes2 = Encoding.ASCII.GetBytes(Main.m_strIV);
            try
            {
                rijndaelManaged = new RijndaelManaged();
                rijndaelManaged.Key = bytes1;
                rijndaelManaged.IV = bytes2;
                // RijndaelManaged uses CBC mode and PKCS7 padding unless told otherwise; bytes
                // that do not decrypt to valid padding raise a CryptographicException for the
                // caller.
                ICryptoTransform decryptor = rijndaelManaged.CreateDecryptor(((SymmetricAlgorithm)rijndaelManaged).Key, ((SymmetricAlgorithm)rijndaelManaged).IV);
                using (MemoryStream memoryStream = new MemoryStream(numArray))
                {
                    using (CryptoStream cryptoStream = new CryptoStream((Stream)memoryStream, decryptor, CryptoStreamMode.Read))
                    {
                        using (StreamReader streamReader = new StreamReader((Stream)cryptoStream))
                            str1 = streamReader.ReadToEnd();
                    }
                }
            }
            finally
            {
                // Clear releases the algorithm's resources whether or not decryption succeeded.
                if (rijndaelManaged != null)
                    ((SymmetricAlgorithm)rijndaelManaged).Clear();
            }
            // Trim strips surrounding whitespace before the caller searches the text for its first
            // space.
            return str1.Trim();
        }
    }
}
