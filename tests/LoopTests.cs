/*
 * Drives the scheduled execution loop against the test database. It covers the maintenance flag,
 * the purge of old events, which active rows are due, and how batch and SQL jobs record OK, KO or
 * the server's message in ExecutionResult. All tests but the first run a single pass through
 * RunPass and then read the rows back. The first starts the real manager.
 */
using System;
using System.IO;
using System.Linq;
using Common.Enum;
using DbManager;
using Server.SF_ScheduledExecutionManager;
using Xunit;

namespace Server.Tests
{
    public class LoopTests : ServerTest
    {
        [Fact]
        public void Maintenance_InsideTheWindow_RaisesTheFlag()
        {
            // The rebuild itself follows a five-minute wait: only the flag raised before it is checked.
            Settings.StartTimeMaintenance = Now.TimeOfDay.Subtract(TimeSpan.FromMinutes(10));
            // Ten minutes on either side of the current time of day puts Now inside the window.
            Settings.StopTimeMaintenance = Now.TimeOfDay.Add(TimeSpan.FromMinutes(10));
            var manager = new ScheduledExecutionManager();
            manager.Start();
            try
            {
                Assert.True(WaitFor(() => Settings.InMaintenance, 10));
            }
            finally
            {
                // Stop runs in finally so the manager ends even when the assertion fails.
                manager.Stop();
            }
        }

        [Fact]
        public void Purge_DeletesOnlyEventsOlderThanADay()
        {
            // One day is the cutoff: events 3 days and 25 hours old are deleted, while those 23
            // hours old and current remain.
            Insert(new Events { ID = 1, Timestamp = Now.AddDays(-3).Ticks }, new Events { ID = 2, Timestamp = Now.AddHours(-25).Ticks },
                new Events { ID = 3, Timestamp = Now.AddHours(-23).Ticks }, new Events { ID = 4, Timestamp = Now.Ticks });

            RunPass();

            using (var db = new DatabaseEntities())
                Assert.Equal(new[] { 3, 4 }, db.Events.OrderBy(o => o.ID).Select(s => s.ID).ToArray());
            // The purge happens on an ordinary pass without raising the maintenance flag.
            Assert.False(Settings.InMaintenance);
        }

        [Fact]
        public void DueRules_DecideWhichActiveRowsRun()
        {
            // A missing batch file still counts as run: the row is stamped "KO".
            var missing = Path.Combine(Folder, "missing.sh");
            // One second after midnight stands for a run already made today, and weekAgo for a run
            // seven days back.
            var today = Now.Date.AddSeconds(1).Ticks;
            var weekAgo = Now.Date.AddDays(-7).Ticks;
            // DayOfWeek counts Sunday as 0, so modulo 7 turns Saturday's 6 into Sunday's 0 and the
            // result is never today.
            var otherWeekDay = ((int)Now.DayOfWeek + 1) % 7;
            ScheduledExecution job(int id, RepeatType repeat, long? last, int? day = null, int? weekDay = null) =>
                new ScheduledExecution { ID = id, Name = "Job" + id, Active = true, ExecutionType = (int)ExecutionType.BatchFile, RepeatType = (int)repeat, BatchFilePath = missing, LastExecution = last, SpecificDay = day, SpecificWeekDay = weekDay };
            // Due rows: daily never run, daily run yesterday, weekly run a week ago, monthly last
            // run one second before this month's first day, and day and weekday rules matching
            // today.
            var due = new[]
            {
                job(1, RepeatType.Daily, null),
                job(2, RepeatType.Daily, Now.AddDays(-1).Ticks),
                job(3, RepeatType.Weekly, weekAgo),
                job(4, RepeatType.Monthly, Now.Date.AddDays(1 - Now.Day).AddSeconds(-1).Ticks),
                job(5, RepeatType.Day, weekAgo, day: Now.Day),
                job(6, RepeatType.WeekDay, weekAgo, weekDay: (int)Now.DayOfWeek),
            };
            // Midnight has already passed, so a time of day does not hold this row back.
            due[0].ExecutionTime = TimeSpan.Zero.Ticks;
            // Not due: daily, weekly and monthly rows already run today, and a day or weekday
            // other than today. Now.Day % 28 + 1 stays within 1 to 28 and never equals today, so
            // day 5 gives 6 and day 28 gives 1.
            var notDue = new[]
            {
                job(11, RepeatType.Daily, today),
                job(12, RepeatType.Weekly, today),
                job(13, RepeatType.Monthly, today),
                job(14, RepeatType.Day, weekAgo, day: Now.Day % 28 + 1),
                job(15, RepeatType.WeekDay, weekAgo, weekDay: otherWeekDay),
                job(16, RepeatType.Daily, null),
                job(17, RepeatType.Daily, null),
            };
            // Inactive rows are skipped even though they were never run.
            notDue[5].Active = false;
            // Later than now, unless the test runs in the last minute of the day.
            notDue[6].ExecutionTime = Math.Min(Now.TimeOfDay.Add(TimeSpan.FromMinutes(1)).Ticks, TimeSpan.FromDays(1).Ticks - 1);
            Insert(due.Concat(notDue).ToArray());

            RunPass();

            foreach (var row in due)
            {
                var stamped = Job(row.ID);
                // LastExecution at or after Now shows that the row ran during this pass.
                Assert.True(stamped.LastExecution >= Now.Ticks, $"job {row.ID} did not run");
                Assert.Equal("KO", stamped.ExecutionResult);
            }
            foreach (var row in notDue)
            {
                var stamped = Job(row.ID);
                Assert.True(stamped.LastExecution == row.LastExecution && stamped.ExecutionResult == null, $"job {row.ID} ran");
            }
        }

        [Fact]
        public void BatchFile_ResultFollowsTheExitCode()
        {
            var marker = Path.Combine(Folder, "ran.txt");
            var ok = Path.Combine(Folder, "ok.sh");
            var failing = Path.Combine(Folder, "failing.sh");
            File.WriteAllText(ok, $"#!/bin/sh\necho done > '{marker}'\n");
            File.WriteAllText(failing, "#!/bin/sh\nexit 3\n");
            // Without the execute bit the script could not start, and the job would be stamped KO
            // for that reason alone.
            File.SetUnixFileMode(ok, UnixFileMode.UserRead | UnixFileMode.UserWrite | UnixFileMode.UserExecute);
            File.SetUnixFileMode(failing, UnixFileMode.UserRead | UnixFileMode.UserWrite | UnixFileMode.UserExecute);
            Insert(NewJob(1, ExecutionType.BatchFile, ok), NewJob(2, ExecutionType.BatchFile, failing), NewJob(3, ExecutionType.BatchFile, Path.Combine(Folder, "none.sh")));

            RunPass();

            Assert.Equal("done", File.ReadAllText(marker).Trim());
            // Exit code 0 gives OK, exit code 3 gives KO, and a file that does not exist also
            // gives KO.
            Assert.Equal(new[] { "OK", "KO", "KO" }, new[] { 1, 2, 3 }.Select(id => Job(id).ExecutionResult).ToArray());
        }

        [Fact]
        public void FileSql_RunsTheScriptAsGiven_OrStoresTheServerMessage()
        {
            var script = Path.Combine(Folder, "job.sql");
            var wrong = Path.Combine(Folder, "wrong.sql");
            // Both statements in the one file must execute, so the script runs as a whole rather
            // than line by line.
            File.WriteAllText(script, "INSERT INTO \"Customers\" (\"Customer\") VALUES ('Bianchi');\nINSERT INTO \"Customers\" (\"Customer\") VALUES ('Verdi');");
            File.WriteAllText(wrong, "SELEC 1;");
            Insert(NewJob(1, ExecutionType.FileSql, script), NewJob(2, ExecutionType.FileSql, wrong));

            RunPass();

            Assert.Equal("OK", Job(1).ExecutionResult);
            // A failed script stores the server's error text in ExecutionResult, not KO.
            Assert.Contains("syntax error", Job(2).ExecutionResult);
            using (var db = new DatabaseEntities())
                Assert.Equal(new[] { "Bianchi", "Verdi" }, db.Customers.OrderBy(o => o.ID).Select(s => s.Customer).ToArray());
        }
    }
}
