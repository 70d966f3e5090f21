/*
 * Runs the xtransvc service under mono-service in a temporary folder, each with its own xtran.xts,
 * and checks what it does through the files it writes and the event log entries it leaves.
 * ServiceHost starts and stops the service process and reads the file-based event log that Mono
 * writes when MONO_EVENTLOG_TYPE points at a local folder. Other tests call the scheduler's
 * RunTime directly to check computed run times without waiting, and save and load the
 * configuration file to check what survives a round trip and what the loader refuses. The
 * range-check class starts three services together so their waits overlap.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Threading;
using axTrans.Map;
using axTrans.Service;
using Xunit;

namespace axTrans.Tests
{
    // xtransvc.exe as mono-service starts it: OnStart runs axKernelJob.Run on a thread, which loads
    // xtran.xts from the current folder and scans the schedules one minute after the start. Each
    // service is its own process, so these tests wait that minute once per class, side by side.
    static class ServiceHost
    {
        public static Process Start(string dir)
        {
            // --no-daemon keeps the service in the foreground so the Process object tracks it, -d
            // sets its folder and -l the lock file that must be gone after it stops.
            var psi = new ProcessStartInfo("mono-service", "--no-daemon -d:\"" + dir + "\" -l:\"" + Path.Combine(dir, "svc.lock") + "\" \"" + Path.Combine(TestUtil.BinDir, "xtransvc.exe") + "\"");
            psi.WorkingDirectory = dir;
            psi.UseShellExecute = false;
            psi.RedirectStandardOutput = true;
            psi.RedirectStandardError = true;
            // MONO_IOMAP=all lets Mono resolve paths written with backslashes and in any letter
            // case, as job paths like .\in.txt are.
            psi.EnvironmentVariables["MONO_IOMAP"] = "all";
            // The local event log type writes each entry as a numbered file under this folder,
            // which Entries reads.
            psi.EnvironmentVariables["MONO_EVENTLOG_TYPE"] = "local:" + Path.Combine(dir, "log");
            var p = Process.Start(psi);
            // Output is read and thrown away so the pipes never fill and block the service.
            p.OutputDataReceived += (s, e) => { };
            p.ErrorDataReceived += (s, e) => { };
            p.BeginOutputReadLine();
            p.BeginErrorReadLine();
            return p;
        }

        /// <summary>The event log entries written so far, in order, as "EntryType: message".</summary>
        public static List<string> Entries(string dir)
        {
            var entries = new List<string>();
            string logDir = Path.Combine(dir, "log", "Application");
            if (!Directory.Exists(logDir))
                return entries;
            // Files are read in order 1.log, 2.log and so on; the first missing number ends the
            // list.
            for (int n = 1; File.Exists(Path.Combine(logDir, n + ".log")); n++)
            {
                string text = File.ReadAllText(Path.Combine(logDir, n + ".log"));
                int type = text.IndexOf("EntryType: ");
                int strings = text.IndexOf("ReplacementStrings: ");
                // The message starts on the line after "ReplacementStrings: "; when that label or
                // the line break after it is absent, IndexOf gives -1 and message becomes 0.
                int message = strings < 0 ? 0 : text.IndexOf('\n', strings) + 1;
                // An entry counts only once a NUL follows its message text.
                if (type < 0 || message == 0 || text.IndexOf('\0', message) < 0)
                    break;   // still being written
                // 11 is the length of "EntryType: ". The type is written as the EventLogEntryType
                // number, 1 error, 2 warning and 4 information, which is why the tests match "1:
                // ", "2: " and "4: ".
                string entryType = text.Substring(type + 11, text.IndexOf('\n', type) - type - 11);
                entries.Add(entryType + ": " + text.Substring(message).TrimEnd('\0', '\n', ' '));
            }
            return entries;
        }

        public static bool WaitFor(Func<bool> done, int seconds)
        {
            // Polls every half second; the final call after time runs out catches a condition met
            // during the last sleep.
            for (var sw = Stopwatch.StartNew(); sw.Elapsed.TotalSeconds < seconds; Thread.Sleep(500))
                if (done())
                    return true;
            return done();
        }

        /// <summary>Ends the service as its user does: kill (SIGTERM) makes mono-service call OnStop.</summary>
        public static void Stop(Process p)
        {
            // Returns at once for a process that has ended, so a finally block may call it again
            // after a test has already stopped the service.
            if (p.HasExited)
                return;
            using (var kill = Process.Start("kill", p.Id.ToString()))
                kill.WaitForExit();
            // A service that has not ended 30 seconds after SIGTERM is killed outright.
            if (!p.WaitForExit(30000))
                p.Kill();
        }
    }

    public class ServiceTests
    {
        [Fact]
        public void IntervalSchedulesDueTogetherEachRunTheirEnabledTranslatorJobThenTheLicenceRefusalDisablesIt()
        {
            string dir = TestUtil.TempDir();
            File.WriteAllText(Path.Combine(dir, "in.txt"), "a,b\nc,d\n");

            // Lines of two comma-separated fields to lines of the two fields swapped, ';' between.
            // The map's own data paths name other files: the job's Input and Output are used.
            axMap map = new axMap();
            axMapFileMsg input = new axMapFileMsg(axSourceType.File, axTransType.Txt);
            input.Name = "In";
            input.DataPath = @".\map-in.txt";
            axMapSegment inLine = new axMapSegment("Line", "");
            inLine.EndTag = "#10";
            axMapElement first = new axMapElement("First");
            first.EndTag = ",";
            axMapElement second = new axMapElement("Second");
            inLine.Add(first);
            inLine.Add(second);
            input.Add(inLine);
            map.Add(input);
            axMapFileMsg output = new axMapFileMsg(axSourceType.File, axTransType.Txt);
            output.Name = "Out";
            output.RootType = axRootType.Output;
            output.DataPath = "map-out.txt";
            axMapSegment outLine = new axMapSegment("Line", "");
            outLine.EndTag = "#10";
            axMapElement outFirst = new axMapElement("First");
            outFirst.EndTag = ";";
            axMapElement outSecond = new axMapElement("Second");
            outLine.Add(outFirst);
            outLine.Add(outSecond);
            output.Add(outLine);
            map.Add(output);
            // Second feeds the first output field and First the second, so "a,b" is written as
            // "b;a".
            second.AddMapping(outFirst.Id);
            first.AddMapping(outSecond.Id);
            axMapFile.Save(Path.Combine(dir, "map.xmp"), map);

            // Four schedules fire at the same moment, each triggering its own job on the same map;
            // job 4 is disabled and must not run.
            axSvcConfig config = new axSvcConfig();
            for (int n = 1; n <= 4; n++)
            {
                axSvcTransJobConfig job = new axSvcTransJobConfig();
                job.Name = "Swap fields " + n;
                job.MapFile = "map.xmp";
                job.Input = @".\in.txt";
                job.Output = "out" + n + ".txt";
                // Only job 4 is disabled; its schedule stays enabled, so it still fires and logs
                // that it ran, with no output or licence entries after it.
                job.Enabled = n < 4;
                axSvcScheduleConfig schedule = new axSvcScheduleConfig();
                schedule.Name = "Every minute " + n;
                schedule.ScheduleType = axScheduleType.Interval;
                // An interval of 0 hours and 1 minute makes all four schedules due one minute
                // after the start.
                schedule.Hours = 0;
                schedule.Minutes = 1;
                schedule.TriggerJob = job.Name;
                config.Add(job);
                config.Add(schedule);
            }
            axSvcConfigFile.Save(Path.Combine(dir, "xtran.xts"), config);

            Process svc = ServiceHost.Start(dir);
            try
            {
                // Eleven entries are expected: the configuration load, three per enabled job (ran,
                // licence error, stopped warning) and one for schedule 4. The wait also ends if
                // the service exits, so a crash fails fast on the checks below.
                Assert.True(ServiceHost.WaitFor(() => ServiceHost.Entries(dir).Count >= 11 || svc.HasExited, 150), "no job run logged");
                for (int n = 1; n <= 3; n++)
                    Assert.Equal("b;a\nd;c\n", File.ReadAllText(Path.Combine(dir, "out" + n + ".txt")));
                Assert.False(File.Exists(Path.Combine(dir, "out4.txt")));
                Assert.False(File.Exists(Path.Combine(dir, "map-out.txt")));
                List<string> entries = ServiceHost.Entries(dir);
                Assert.Equal(11, entries.Count);
                Assert.StartsWith("4: Loading configuration file ", entries[0]);
                Assert.EndsWith("xtran.xts", entries[0]);
                // One job at a time: each run's entries stand together, in the order the timers fired.
                for (int i = 1; i < entries.Count; i++)
                {
                    // Index 16 is the character right after "4: Every minute ", the schedule
                    // number, which is a single digit here.
                    char n = entries[i][16];
                    Assert.Equal("4: Every minute " + n + " job has ran", entries[i]);
                    if (n != '4')
                    {
                        Assert.Equal(new[] { "1: License= parameter is missing in command line", "2: Swap fields " + n + " has been stopped" },
                            entries.GetRange(i + 1, 2));
                        // Skips the two entries just checked so the loop lands on the next run's
                        // first entry.
                        i += 2;
                    }
                }
                // A licence refusal disables the job but leaves the service running.
                Thread.Sleep(2000);
                // Two seconds later the service is still up although every enabled job was
                // stopped.
                Assert.False(svc.HasExited);
                ServiceHost.Stop(svc);
                Assert.True(svc.HasExited);
                // A stop through SIGTERM removes the lock file and logs nothing, leaving the count
                // at eleven.
                Assert.False(File.Exists(Path.Combine(dir, "svc.lock")));
                Assert.Equal(11, ServiceHost.Entries(dir).Count);
            }
            finally
            {
                ServiceHost.Stop(svc);
            }
        }

        // The run time Run schedules, computed for a given moment without waiting for it.
        [Fact]
        public void WeekdayScheduleRunsOnItsWeekdayAndDayOfMonthSkipsAMonthWithoutTheDay()
        {
            // From a Wednesday at 10:00, Day 7 gives the Sunday four days later and Day 1 the
            // Monday after, both at 12:30, so days run from 1 for Monday to 7 for Sunday.
            DateTime wednesday = new DateTime(2026, 12, 16, 10, 0, 0);
            axSvcScheduleConfig schedule = new axSvcScheduleConfig();
            schedule.ScheduleType = axScheduleType.SpecificDayOfWeek;
            schedule.Hours = 12;
            schedule.Minutes = 30;
            schedule.Day = 7;
            Assert.Equal(new DateTime(2026, 12, 20, 12, 30, 0), xtransvc.axKernelJob.RunTime(schedule, wednesday));
            schedule.Day = 1;
            Assert.Equal(new DateTime(2026, 12, 21, 12, 30, 0), xtransvc.axKernelJob.RunTime(schedule, wednesday));

            // Day 31 in November: a time already passed, which Run skips.
            schedule.ScheduleType = axScheduleType.SpecificDayOfMonth;
            schedule.Day = 31;
            DateTime november = new DateTime(2026, 11, 16, 10, 0, 0);
            Assert.True(xtransvc.axKernelJob.RunTime(schedule, november) < november);
        }

        [Fact]
        public void ConfigFileSaveThenLoadKeepsTheJobsAndRefusesForeignTypes()
        {
            string dir = TestUtil.TempDir();
            axSvcConfig config = new axSvcConfig();
            axSvcScheduleConfig daily = new axSvcScheduleConfig();
            daily.Name = "Daily";
            daily.ScheduleType = axScheduleType.SpecificDayOfMonth;
            daily.Day = 15;
            daily.Hours = 23;
            daily.Minutes = 59;
            daily.TriggerJob = "Second";
            daily.Enabled = false;
            daily.Id += 1000;   // as a file saved in an earlier run may hold: above this run's ids
            config.Add(daily);
            foreach (string name in new[] { "First", "Second" })
            {
                axSvcTransJobConfig job = new axSvcTransJobConfig();
                job.Name = name;
                job.MapFile = name + ".xmp";
                job.Input = name + ".in";
                job.Output = name + ".out";
                job.LicenseKey = name + "-key";
                job.SuppressErrors = name == "Second";
                config.Add(job);
            }
            string file = Path.Combine(dir, "xtran.xts");
            axSvcConfigFile.Save(file, config);

            var jobs = new List<axSvcJobConfig>();
            foreach (axSvcJobConfig job in axSvcConfigFile.Load(file))
                jobs.Add(job);
            // Load returns the items in the order they were added: the schedule first, then the
            // two jobs.
            Assert.Equal(3, jobs.Count);
            var schedule = Assert.IsType<axSvcScheduleConfig>(jobs[0]);
            // Every saved field comes back, including Enabled false and the raised Id.
            Assert.Equal(new object[] { "Daily", axJobType.Schedule, axScheduleType.SpecificDayOfMonth, 15, 23, 59, "Second", false, daily.Id },
                new object[] { schedule.Name, schedule.JobType, schedule.ScheduleType, schedule.Day, schedule.Hours, schedule.Minutes, schedule.TriggerJob, schedule.Enabled, schedule.Id });
            for (int i = 1; i < 3; i++)
            {
                var job = Assert.IsType<axSvcTransJobConfig>(jobs[i]);
                string name = i == 1 ? "First" : "Second";
                Assert.Equal(new object[] { name, axJobType.Translator, name + ".xmp", name + ".in", name + ".out", name + "-key", i == 2, true },
                    new object[] { job.Name, job.JobType, job.MapFile, job.Input, job.Output, job.LicenseKey, job.SuppressErrors, job.Enabled });
            }
            // A job made after loading gets an id none of the loaded jobs has.
            Assert.True(new axSvcTransJobConfig().Id > daily.Id);

            // A save that fails while serializing leaves the file saved before as it was.
            config.Add(new UnsavableJob());
            // The Stopwatch in UnsavableJob makes serializing fail, and the failure reaches the
            // caller as axSvcException.
            Assert.Throws<axTrans.Exceptions.axSvcException>(() => axSvcConfigFile.Save(file, config));
            jobs.Clear();
            foreach (axSvcJobConfig job in axSvcConfigFile.Load(file))
                jobs.Add(job);
            Assert.Equal(3, jobs.Count);

            // The loader only reads the configuration's own types and plain values.
            string foreign = Path.Combine(dir, "foreign.xts");
            using (var f = File.Create(foreign))
                new BinaryFormatter().Serialize(f, new Uri("http://127.0.0.1/"));
            var exp = Assert.Throws<axTrans.Exceptions.axSvcException>(() => axSvcConfigFile.Load(foreign));
            Assert.Equal("Unable to load data. Unrecognized file format", exp.Message);
            Assert.Contains("not allowed", exp.InnerException.Message);
        }

        // A job type holding a value the formatter cannot write.
        class UnsavableJob : axSvcJobConfig
        {
            /// <summary>
            /// Execute has nothing to do; only serializing matters for this type.
            /// </summary>
            public override void Execute() { }
            public override void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
            {
                base.GetObjectData(info, context);
                // Stopwatch is not marked serializable, so the binary formatter throws when it
                // reaches this value.
                info.AddValue("m_watch", new Stopwatch());
            }
        }
    }

    public class ServiceRangeCheckTests
    {
        // Each out-of-range value ends Run with its message logged as an error, and the service
        // stops by itself: three services, one bad value each, wait the first minute together.
        [Fact]
        public void OutOfRangeScheduleValuesStopTheServiceWithTheirMessage()
        {
            // Each case puts one value just outside its range, Day 0, Hours 24 or Minutes 60, with
            // the other two valid; Day is checked even on an interval schedule.
            var cases = new[]
            {
                new { Day = 0, Hours = 1, Minutes = 0, Message = "Bad Days property must be between 1 and 31" },
                new { Day = 1, Hours = 24, Minutes = 0, Message = "Bad Hours property must be between 0 and 23" },
                new { Day = 31, Hours = 0, Minutes = 60, Message = "Bad Minutes property must be between 0 and 59" },
            };
            var dirs = new List<string>();
            var services = new List<Process>();
            try
            {
                foreach (var c in cases)
                {
                    string dir = TestUtil.TempDir();
                    axSvcScheduleConfig schedule = new axSvcScheduleConfig();
                    schedule.Name = "Bad";
                    schedule.ScheduleType = axScheduleType.Interval;
                    schedule.Day = c.Day;
                    schedule.Hours = c.Hours;
                    schedule.Minutes = c.Minutes;
                    axSvcConfig config = new axSvcConfig();
                    config.Add(schedule);
                    axSvcConfigFile.Save(Path.Combine(dir, "xtran.xts"), config);
                    dirs.Add(dir);
                    services.Add(ServiceHost.Start(dir));
                }
                for (int i = 0; i < cases.Length; i++)
                {
                    Assert.True(services[i].WaitForExit(150000), "service still running: " + cases[i].Message);
                    List<string> entries = ServiceHost.Entries(dirs[i]);
                    // The log holds exactly two entries: the configuration load and the range
                    // error, logged as type 1.
                    Assert.Equal(2, entries.Count);
                    Assert.Equal("1: " + cases[i].Message, entries[1]);
                }
            }
            finally
            {
                // Stops any service still running, even when an assertion failed.
                foreach (Process p in services)
                    ServiceHost.Stop(p);
            }
        }
    }
}
