/*
 * Checks that creating a LogManager starts the log file in persistentDataPath with a session
 * header, the OS line, its own init line and each later log line, and moves the previous file's
 * text to LogFile.old. Read opens the file with FileShare.ReadWrite, so it can read while the
 * manager may still hold the file open for writing.
 */
using System.IO;
using Core;
using UnityEngine;
using Xunit;

namespace Tests.Analytics
{
    public class LogManagerTests
    {
        private static string Read(string path)
        {
            // Without FileShare.ReadWrite the open can fail with a sharing violation while another
            // handle is writing the file.
            using (var reader = new StreamReader(new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
            {
                return reader.ReadToEnd();
            }
        }

        [Fact]
        public void TheLogFile_HoldsTheSessionsDeviceAndLogLines_AndThePreviousSessionIsKeptAsOld()
        {
            using (new World())
            {
                var path = Path.Combine(Application.persistentDataPath, "LogFile");
                // This seed text must turn up in LogFile.old once the manager starts.
                File.WriteAllText(path, "the previous session");

                new LogManager();
                Debug.LogWarning("the raft is sinking");

                var log = Read(path);
                Assert.StartsWith("START NEW DEBUG SESSION\r\nOS: ", log);
                Assert.Contains("Log manager inited", log);
                // The warning line must begin a new line with its level, then any text, then the
                // message.
                Assert.Matches(@"\nWarning .+ Message: the raft is sinking", log);
                Assert.Equal("the previous session", Read(path + ".old"));
            }
        }
    }
}
