/*
 * Drives the ViewAllData assembly's real entry point under xUnit. Each test instance registers a
 * fresh application folder value and may write a licence file under it. It then runs the program
 * while a timer closes every open form. Finally it checks the exit code and the captions of the
 * boxes that were shown.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Microsoft.Win32;
using Xunit;

namespace CheckSoftwareSupport.Tests
{
    // Runs the program's own start with ApplDir in Mono's registry pointing at a temporary folder,
    // closing each box it shows and keeping its caption.
    public class MainTests
    {
        // "31/12/2020 OikemaEng" under the program's key and IV: a support period that has ended.
        private const string m_strExpired = "238.243.231.230.158.63.226.143.122.144.128.201.81.14.81.171.192.166.51.62.179.149.113.84.78.208.70.108.234.206.203.224";
        private readonly string m_strLicense;
        private readonly List<string> m_captions = new List<string>();

        static MainTests()
        {
            // The static constructor runs before any instance touches Registry, so Mono keeps this
            // run's registry in its own fresh temporary folder.
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", Path.Combine(Path.GetTempPath(), Path.GetRandomFileName()));
        }

        public MainTests()
        {
            // xUnit builds a new instance for every test, so each test gets its own random ApplDir
            // and licence path.
            string strAppDir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Registry.LocalMachine.CreateSubKey("Software\\Prirevo\\OikemaEng").SetValue("ApplDir", strAppDir);
            m_strLicense = strAppDir + "\\OikemaEng.lic";
        }

        private int Run()
        {
            // A Windows Forms timer ticks only while a message loop runs on this thread, such as
            // that of a modal box the program shows, and it closes such boxes every 200 ms.
            Timer timer = new Timer();
            timer.Interval = 200;
            timer.Tick += (sender, e) =>
            {
                // OpenForms is copied first because closing a form removes it from that collection
                // while it is being enumerated.
                foreach (Form form in new List<Form>(System.Linq.Enumerable.Cast<Form>(Application.OpenForms)))
                {
                    m_captions.Add(form.Text);
                    form.Close();
                }
            };
            timer.Start();
            try
            {
                // Loads the program by assembly name and invokes its static entry point with an
                // empty argument array; the boxed int it returns is the exit code each test
                // asserts.
                return (int)Assembly.Load("ViewAllData").EntryPoint.Invoke(null, new object[] { new string[0] });
            }
            finally
            {
                timer.Stop();
                // Deletes the licence even when the program throws, so no later step finds a stale
                // file.
                File.Delete(m_strLicense);
            }
        }

        [Fact]
        public void ExpiredLicenseWarnsAndReturns1000()
        {
            // The encrypted entry is the fourteenth line, after a header, a blank line and eleven
            // numbered filler lines.
            File.WriteAllLines(m_strLicense, new[] { "# Oikema Eng", "", "1", "2", "3", "4", "5", "6", "7", "8", "9", "10", "11", m_strExpired });
            Assert.Equal(1000, Run());
            Assert.Equal(new[] { "Oikema" }, m_captions);
        }

        [Fact]
        public void NoLicenseReturns0()
        {
            // No licence file is written, so the registered ApplDir has none at all.
            Assert.Equal(0, Run());
            Assert.Empty(m_captions);
        }

        [Fact]
        public void UnreadableLicenseShowsErrorThenWarns()
        {
            // With only two lines there is no fourteenth line; the test expects an untitled box
            // first, then the same caption and exit code as the expired case.
            File.WriteAllLines(m_strLicense, new[] { "1", "2" });
            Assert.Equal(1000, Run());
            Assert.Equal(new[] { "", "Oikema" }, m_captions);
        }
    }
}
