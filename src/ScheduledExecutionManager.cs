/*
 * Runs the server's background maintenance loop. Once started, a task wakes about once a minute
 * and performs four steps in turn: a once-a-day index rebuild inside a configured time window, a
 * purge of events older than one day, the due rows of the ScheduledExecution table, and '.cnerp'
 * command files dropped in a 'Commands' folder. Scheduled rows are dispatched by execution type to
 * a batch file, a SQL script, or a report rendered to PDF and then mailed or copied to a folder.
 * Report rows carry a JSON AdvancedStatisticsFilter whose date range is recomputed at run time
 * from today, the grouping and the row's Offset. Each row's outcome is written back as
 * LastExecution ticks and an ExecutionResult text, which later passes read to decide whether the
 * row is due again.
 */
using Common.Enum;
using Common.Helper;
using Common.Helper.Extention;
using Common.Model;
using Common.Model.Filter;
using Common.Model.Statistics;
using DbManager;
using DbManager.DbOperatons;
using DbManager.Interfaces;
using NerpLabels._Labels;
using ReportManager;
using ReportManager.Enum;
using ReportManager.ReportModel.ReportModel;
using ServiceStack.Text;
using StandardHelper;
using StandardHelper.Enum;
using StandardHelper.Models.Filter;
using StandardHelper.Models.Statistics;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Common.FunctionsHelper;
using Common.GlobalProperties;
using Microsoft.Reporting.WinForms;
using ReportParameter = Microsoft.Reporting.WinForms.ReportParameter;





namespace Server.SF_ScheduledExecutionManager
{
    /// <summary>
    /// Registered with the base class under Functions.SF_ScheduledExecutionManager. IncomingMsg is
    /// empty, so all work is driven by the timer loop that OnStartup starts.
    /// </summary>
    public class ScheduledExecutionManager : ServerFunction
    {
        /// <summary>
        /// Written by OnStartup and Stop and read by the background task on another thread. It is
        /// volatile so the loop sees each change without a cached copy. The loop tests it only at
        /// the top of each pass, so clearing it never cuts a pass short.
        /// </summary>
        private volatile bool _continue = false;

        /// <summary>
        /// The time from which it is possible to execute maintenance
        /// </summary>
        private TimeSpan _startTime;

        /// <summary>
        /// The time after which it is no longer possible to execute maintenance
        /// </summary>
        private TimeSpan _endTime;

        /// <summary>
        /// DateTime of last execution
        /// </summary>
        private DateTime? _lastInternalExecution;

        /// <summary>
        /// Reads the maintenance window once, here. Later changes to StartTimeMaintenance or
        /// StopTimeMaintenance are not seen by this instance; internalExecution keeps using the
        /// copied values.
        /// </summary>
        public ScheduledExecutionManager() : base(Functions.SF_ScheduledExecutionManager, MsgType.install)
        {
            _startTime = GlobalServerProperty.Instance().StartTimeMaintenance;
            _endTime = GlobalServerProperty.Instance().StopTimeMaintenance;
        }

        /// <summary>
        /// The flag must be set before the loop starts. The task tests it on entry and would end at
        /// once if it were still false.
        /// </summary>
        protected override void OnStartup()
        {
            _continue = true;
            checkScheduledExecution();
        }

        /// <summary>
        /// No message handling. Nothing in this class reacts to messages sent to the function.
        /// </summary>
        protected override void IncomingMsg(MsgModels msg)
        {

        }

        /// <summary>
        /// Only clears the flag and returns at once. The task may still be inside a step, such as
        /// the five-minute maintenance pause, or inside the one-minute sleep. It ends after that
        /// finishes.
        /// </summary>
        public override void Stop()
        {
            _continue = false;
        }

        /// <summary>
        /// Nothing to release here. Every step opens its own database context in a using block and
        /// disposes it before returning.
        /// </summary>
        protected override void dispose()
        {

        }

        /// <summary>
        /// Starts a fire-and-forget loop on the thread pool. Each pass runs the steps in this fixed
        /// order, so a long index rebuild delays the purge, the scheduled rows and the commands of
        /// the same pass. Each step catches and logs its own exceptions, so one failing step does
        /// not skip the ones after it. The outer catch covers only what still escapes.
        /// </summary>
        private void checkScheduledExecution()
        {
            Task.Run(() =>
            {
                while (_continue)
                {
                    try
                    {
                        internalExecution();

                        //Clear old events
                        clearOldEvents();

                        checkAndExecuteScheduledOperation();

                        commandExecution();
                    }
                    catch (Exception ex)
                    {
                        Logger.Error(ex);
                    }
                    finally
                    {
                        // The pause comes after the work, so the real period is one minute plus
                        // the time the steps took. A Stop is noticed only once this sleep ends.
                        Thread.Sleep(1000 * 60);
                    }
                }
            });
        }

        /// <summary>
        /// Executes command files located in the EMS 'Commands' folder, to move them to the 'Backup' directory in the same folder once executed
        /// </summary>
        private void commandExecution()
        {
            // Processes every command file present at this moment and removes each one from the
            // Commands folder once handled. A handled file stays only as a copy under Backup.
            try
            {
                //Create commands folder if not exists
                var folderCommands = Path.Combine(FolderHelper.Current.Path, "Commands");
                // CreateDirectory does nothing when the folder already exists. Running it on every
                // pass means the enumeration below always has a folder to read.
                Directory.CreateDirectory(folderCommands);

                // ToArray takes a snapshot of the names before any file is deleted, so deleting
                // inside the loop does not disturb the enumeration. Each file has its own try
                // block, so a locked or unreadable file is logged and the others still run. A file
                // that fails before its Delete stays in place and is tried again on the next pass.
                foreach (var file in Directory.EnumerateFiles(folderCommands).ToArray())
                {
                    try
                    {
                        // Case-insensitive match on the extension: 'JOB.CNERP' qualifies. Other
                        // files in the folder are left untouched on every pass.
                        if (file.ToLower().EndsWith(".cnerp"))
                        {
                            var fileInf = new FileInfo(file);

                            //Create backup folder if not exists
                            Directory.CreateDirectory(Path.Combine(fileInf.DirectoryName, "Backup"));

                            // Either way the file leaves the Commands folder, so a failed command
                            // is not retried on its own. The '.err' suffix on the backup copy and
                            // the log are the only traces of the failure. WriteAllText replaces a
                            // backup of the same name.
                            if (executeCommands(file))
                            {
                                //Esito positivo: copio comando in backup, senza estensione di errore, cancello da folder Commands il file ora in 'Backup'
                                File.WriteAllText(Path.Combine(fileInf.DirectoryName, "Backup", fileInf.Name), File.ReadAllText(file));
                                File.Delete(file);
                            }
                            else
                            {
                                //Esito negativo: copio comando in backup aggiungendo estensione di errore, cancello da folder Commands il file ora in 'Backup'
                                File.WriteAllText(Path.Combine(fileInf.DirectoryName, "Backup", fileInf.Name + ".err"), File.ReadAllText(file));
                                File.Delete(file);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        Logger.Error(ex);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }
            finally
            {
                // Lowers the shared maintenance flag after every command pass, whatever happened,
                // even though this step never raises it.
                GlobalServerProperty.Instance().InMaintenance = false;
            }
        }
            

        /// <summary>
        /// Analyses input file line by line, identifies the commands to execute and which executes
        /// </summary>
        /// <param name="commandFile">the command file located in the EMS 'Commands' folder</param>
        /// <returns>'true' if successfully executed, 'false' if it was not possible to determine the operation or an exception occurs on its execution</returns>
        private bool executeCommands(string commandFile)
        {
            // Splits each line on '|': field 0 is the command name and the rest are its arguments.
            // The first line whose name matches a known command decides the result and ends the
            // scan, so later lines are not executed. For example, a line 'GenerateSellFile|X1'
            // calls the sell-file command with the array ['GenerateSellFile', 'X1'].
            try
            {
                var fileLines = File.ReadAllLines(commandFile);
                foreach (var fileLine in fileLines)
                {
                    var lineParams = fileLine.Split('|');

                    // Split always returns at least one element, so this holds even for an empty
                    // line. That line's single empty field then matches no case and the scan moves
                    // on.
                    if (lineParams.Any())
                    {
                        // Command names are matched case-sensitively, so a line beginning
                        // 'generatesellfile' is skipped.
                        switch (lineParams[0])
                        {
                            case "GenerateSellFile": return commandGenerateSellFile(lineParams);
                        }
                    }
                }

                // Reached when no line names a known command, including an empty file. The caller
                // then stores the backup copy with '.err'.
                return false;
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
                return false;
            }
        }

        /// <summary>
        /// Executes the 'GenerateSellFile' operation
        /// </summary>
        /// <param name="parameters">the operation parameters </param>
        /// <returns> 'true' if the operation executed successfully, 'false' if an exception occurs</returns>
        private bool commandGenerateSellFile(string[] parameters)
        {
            try
            {
                // Index 1 is the document code. A line with nothing after the command name throws
                // IndexOutOfRangeException here, and the catch turns it into false.
                var documentCode = parameters[1];

                IDbDocuments dbDoc;
                DbManager.DbManager.Instance(out dbDoc);

                //Get document by code, take last version with greater version number
                var docs = dbDoc.GetDocuments(new DocumentsFilter(false, DocumentType.CDL_ExpiredInvoice, false, false)
                {
                    DocumentCode = documentCode
                });
                // Finding no matching document still counts as success. The method returns true,
                // nothing is sent, and the command file goes to Backup without '.err'.
                if (docs.Length != 0)
                {
                    // Reloads the chosen document by ID with the second argument true, and passes
                    // that loaded copy to SendSell instead of the list entry.
                    var sellDoc = dbDoc.GetDocument(docs.LastOrDefault().ID, true);

                    //Generate sell file
                    dbDoc.SendSell(sellDoc,false);
                }
                
                return true;
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
                return false;
            }
        }

        /// <summary>
        /// Runs the daily index maintenance at most once per calendar day, tracked in memory. The
        /// window opens five minutes after the configured start and closes at the configured end.
        /// With a start of 02:00 and an end of 04:00, the first pass at or after 02:05 runs it. A
        /// restart clears the field, so the work can run again the same day while the window is
        /// still open.
        /// </summary>
        private void internalExecution()
        {
            try
            {
                var now = DateTime.Now;

                //Operations performed only for one execution a day
                if (!_lastInternalExecution.HasValue || _lastInternalExecution.Value.Date < now.Date)
                {
                    //Time to perform the scheduled operation has passed, the closing time has not yet arrived (we can do the operation)
                    if (now.TimeOfDay >= _startTime.Add(new TimeSpan(0, 5, 0)) && now.TimeOfDay <= _endTime)
                    {
                        //For 5 minutes the system enters maintenance
                        GlobalServerProperty.Instance().InMaintenance = true;
                        // The flag stays raised through this five-minute pause and through the
                        // rebuild that follows. The loop thread is blocked for the whole time, so
                        // no other step runs meanwhile.
                        Thread.Sleep(1000 * 60 * 5);

                        //RiorganizeRebuildIndex
                        using (var db = new DatabaseEntities(timeOutSeconds: 60 * 20))
                        {
                            // Uses a 1200-second command timeout, the largest of any context
                            // opened in this class.
                            db.RiorganizeRebuildIndex();
                        }

                        Logger.Info("RiorganizeRebuildIndex");

                        // Stored only after the rebuild returns. A failing rebuild jumps to the
                        // catch and leaves the previous value, so it is tried again on the next
                        // pass inside the window.
                        _lastInternalExecution = now;
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }
            finally
            {
                // Lowered in every case, including passes where the window was closed and the flag
                // was never raised here.
                GlobalServerProperty.Instance().InMaintenance = false;
            }
        }

        /// <summary>
        /// Removes events older than a day
        /// </summary>
        private void clearOldEvents()
        {
            try
            {
                // Timestamp is compared as ticks, so the cutoff is converted to ticks too. A run
                // at 10:00 removes every event stamped before 10:00 of the previous day.
                var lastTicks = DateTime.Now.AddDays(-1).Ticks;

                using (var db = new DatabaseEntities(false, 60 * 3))
                {
                    // DeleteFromQuery issues the delete in the database without loading the rows
                    // into the context. The 180-second timeout bounds how long one purge may run.
                    db.Events.AsNoTracking().Where(w => w.Timestamp < lastTicks).DeleteFromQuery();
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }
            finally
            {
                // This step also lowers the maintenance flag on every pass.
                GlobalServerProperty.Instance().InMaintenance = false;
            }
        }

        /// <summary>
        /// execute scheduled operation, and load dates in database
        /// </summary>
        private void checkAndExecuteScheduledOperation()
        {
            try
            {
                // Loads the active rows once per pass, untracked, and checks each one for being
                // due. Operations run one after another while this context stays open, so a long
                // report or script delays the rows after it. An exception outside the per-row
                // helpers, for example in the update, ends the pass for the remaining rows until
                // the next minute.
                using (var db = new DatabaseEntities(timeOutSeconds: 60 * 5))
                {
                    var ses = db.ScheduledExecution.AsNoTracking().Where(w => w.Active).ToArray();

                    for (int i = 0; i < ses.Length; i++)
                    {
                        var se = ses[i];

                        //Exec only once day
                        if (canExecScheduledOperations(se))
                        {
                            string executionResult;
                            // The bool result is not used. Only the result text is written to the
                            // row.
                            executeOperations(se, out executionResult);

                            // The completion time, not the start, becomes LastExecution. A job
                            // that ends after midnight therefore counts as that new day's run for
                            // the Daily and Day checks.
                            var end = DateTime.Now;
                            // UpdateFromQuery writes both columns directly in the database,
                            // bypassing the untracked entity. LastExecution is stored as ticks,
                            // which canExecScheduledOperations reads back through
                            // ToDatetimeOrNull.
                            db.ScheduledExecution.Where(w => w.ID == se.ID).UpdateFromQuery(u => new ScheduledExecution() { LastExecution = end.Ticks, ExecutionResult = executionResult });
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }
        }

        /// <summary>
        /// evaluate if given ScheduledExecution can be performed
        /// </summary>
        /// <param name="se">ScheduledExecution</param>
        /// <returns>true if need to execute operation</returns>
        private bool canExecScheduledOperations(ScheduledExecution se)
        {
            // Any row passed in must be both due by its repeat rule and past its time of day. An
            // inactive row is refused first.
            try
            {
               if(!se.Active)
                   return false;

                var now = DateTime.Now;
                // Packs year and month into one comparable integer. Month 12 of year Y gives
                // Y*100+12 and month 1 of Y+1 gives Y*100+101, so the Monthly comparison still
                // works across a year change.
                var dateFilter = now.Year * 100 + now.Month;
                var result = false;

                var lastExecutionDate = se.LastExecution.ToDatetimeOrNull();
                // Left at int.MaxValue when there is no last execution. The Monthly branch tests
                // HasValue before comparing, so this value is not compared in that case.
                var lastExecutionDateFilter = int.MaxValue;
                if (lastExecutionDate.HasValue)
                    lastExecutionDateFilter = lastExecutionDate.Value.Year * 100 + lastExecutionDate.Value.Month;// 2021*100+7=202107

                // The time of day gates every repeat type: before ExecutionTime nothing runs, and
                // from then on the repeat type decides. A null ExecutionTime lets the job run from
                // midnight.
                if (se.ExecutionTime != null && now.TimeOfDay < se.ExecutionTime.Value.ToTimeSpan())
                    return false;//Exec Time of day lower then now

                // A value that maps to none of these cases leaves result false, so such a row is
                // never due.
                switch (se.RepeatType.ToEnum<RepeatType>())
                {
                    case RepeatType.Daily:
                        // Due once per calendar day. A last run at 23:50 yesterday allows a run
                        // today; a run earlier today does not.
                        if (!lastExecutionDate.HasValue || lastExecutionDate.Value.Date < now.Date)
                            result = true;
                        break;
                    case RepeatType.Weekly:
                        // Compares against today moved back by the day-of-week number that ToInt
                        // gives, which is the start of the current week in that numbering. A last
                        // run before that day makes the job due again, on the first pass past
                        // ExecutionTime.
                        if (!lastExecutionDate.HasValue || lastExecutionDate.Value.Date < now.Date.AddDays(-now.DayOfWeek.ToInt()))
                            result = true;
                        break;
                    case RepeatType.Monthly:
                        // Runs on the first pass of a new month past ExecutionTime, whatever the
                        // day of the month.
                        if (!lastExecutionDate.HasValue || lastExecutionDateFilter < dateFilter)//E.G: dateFilter = 202105 (May)  lastExecutionDateFilter= 202104 (Apr)->(true)
                            result = true;
                        break;
                    case RepeatType.Day:

                        // SpecificDay names a day of the month. The value 31 is special-cased so
                        // that shorter months run on their last day: day 30 in a 30-day month, day
                        // 28 in a 28-day February.
                        var specificDay = se.SpecificDay;
                        var specificDayFit = false;
                        if (specificDay == 31)
                        {
                            //If the month does not contain the 31st day, the task must be perform the 31st
                            var countDayOfMonth = DateTime.DaysInMonth(now.Year, now.Month);

                            if (now.Day == countDayOfMonth)
                                specificDayFit = true;
                        }

                        //SpecificDay is arrived(exact day, and the Monthly job is not already performed) OR (the current day is equals to 30 or lower and the month not contains the specific day)
                        if (se.SpecificDay == now.Day || specificDayFit)
                        {
                            // Same once-per-day guard as Daily, so the matching day gives only one
                            // run even though the loop checks every minute.
                            if (!lastExecutionDate.HasValue || lastExecutionDate.Value.Date < now.Date)
                                result = true;
                        }
                        break;
                    case RepeatType.WeekDay:

                        // SpecificWeekDay is compared with the same ToInt numbering of DayOfWeek
                        // that Weekly uses, so stored values must follow that numbering.
                        if (se.SpecificWeekDay == now.DayOfWeek.ToInt())
                        {
                            if (!lastExecutionDate.HasValue || lastExecutionDate.Value.Date < now.Date)
                                result = true;
                        }
                        break;
                }

                return result;
            }
            catch (Exception ex)
            {
                // Any exception while evaluating makes the row not due instead of stopping the
                // pass. The row is simply checked again on the next minute.
                Logger.Error(ex);
                return false;
            }
        }

        /// <summary>
        /// Execute Operation in given ScheduledExecution
        /// </summary>
        /// <param name="se">ScheduledExecution</param>
        /// <param name="executionResult">execute result to save into db</param>
        /// <returns>true about success result</returns>
        private bool executeOperations(ScheduledExecution se, out string executionResult)
        {
            try
            {
                // Each handler sets its own result text. An unknown type throws here, and the
                // catch stores the exception message as the row's ExecutionResult.
                switch (se.ExecutionType.ToEnum<ExecutionType>())
                {
                    case ExecutionType.BatchFile:
                        return executeOperationsBatchFile(se, out executionResult);
                    case ExecutionType.FileSql:
                        return executeOperationsFileSql(se, out executionResult);
                    case ExecutionType.ReportToMail:
                        return executeOperationsReportToMail(se, out executionResult);
                    case ExecutionType.ReportToFolder:
                        return executeOperationsReportToFolder(se, out executionResult);
                    default:
                        throw new NotImplementedException($"Execution Type: '{se.ExecutionType}' not managed.");
                }
            }
            catch (Exception ex)
            {
                executionResult = ex.Message;
                Logger.Error(ex);
                return false;
            }
        }

        /// <summary>
        /// Execute program in batch file
        /// </summary>
        /// <param name="se">ScheduledExecution</param>
        /// <param name="executionResult">execute result to save into db</param>
        /// <returns>true about success result</returns>
        private bool executeOperationsBatchFile(ScheduledExecution se, out string executionResult)
        {
            // Starts as 'KO' and becomes 'OK' only after the batch reports success. A missing file
            // returns true but leaves 'KO', so the stored text, not the return value, shows that
            // nothing ran.
            executionResult = "KO";

            try
            {
                // For this type BatchFilePath is the script to run. The same column holds the SQL
                // file for FileSql and the destination folder for ReportToFolder.
                if (File.Exists(se.BatchFilePath))
                {
                    // A false from ExecuteBatch returns straight away with 'KO' still set.
                    if (!ProcessHelper.ExecuteBatch(se.BatchFilePath, "", 0))
                    {
                        return false;
                    }

                    executionResult = "OK";
                }
                return true;
            }
            catch (Exception ex)
            {
                executionResult = ex.Message;
                Logger.Error(ex);
                return false;
            }
        }

        /// <summary>
        /// Execute sql file
        /// </summary>
        /// <param name="se">ScheduledExecution</param>
        /// <param name="executionResult">execute result to save into db</param>
        /// <returns>true about success result</returns>
        private bool executeOperationsFileSql(ScheduledExecution se, out string executionResult)
        {
            // Same result rules as the batch type: 'OK' only after the script ran, and 'KO' with a
            // true return when the file is missing.
            executionResult = "KO";

            try
            {
                if (File.Exists(se.BatchFilePath))
                {
                    // The file is read whole and passed as a single command text to
                    // ExecuteNonQuery, under a 180-second timeout.
                    using (var db = new DatabaseEntities(timeOutSeconds: 60 * 3))
                    {
                        var sqlQuery = File.ReadAllText(se.BatchFilePath);
                        db.Database.ExecuteNonQuery(sqlQuery);
                    }

                    executionResult = "OK";
                }
                return true;
            }
            catch (Exception ex)
            {
                executionResult = ex.Message;
                Logger.Error(ex);
                return false;
            }
        }

        /// <summary>
        /// Send a report file by email
        /// </summary>
        /// <param name="se">ScheduledExecution</param>
        /// <param name="executionResult">execute result to save into db</param>
        /// <returns>true about success result</returns>
        private bool executeOperationsReportToMail(ScheduledExecution se, out string executionResult)
        {
            // Null at the start so the IsNullOrEmpty checks below always fill in 'OK' or 'KO'. No
            // path sets any other text, so for report types the exception messages are only
            // logged, not stored.
            executionResult = null;

            //Generate report
            //Send by mail

            try
            {
                // A null or empty path means generation failed or produced nothing. An advanced
                // report with no statistics rows is one such case, and it is stored as 'KO'.
                var file = generateReportFile(se);

                if (!string.IsNullOrEmpty(file))
                {
                    // The rendered file is attached to the mail. The temporary file is deleted
                    // only after the send returns, so a failing send leaves it on disk and stores
                    // 'KO'.
                    MailHelper.SendEmail(se.MailObject, $"Report in allegato per '{se.Name}'.", file, mailTo: se.MailTo, mailCc: se.MailCC);

                    File.Delete(file);
                }
                else
                {
                    if (string.IsNullOrEmpty(executionResult))
                        executionResult = "KO";

                    return false;
                }

                if (string.IsNullOrEmpty(executionResult))
                    executionResult = "OK";

                return true;
            }
            catch (Exception ex)
            {
                Logger.Error(ex);

                if (string.IsNullOrEmpty(executionResult))
                    executionResult = "KO";

                return false;
            }
        }

        /// <summary>
        /// Generate a report file into a folder
        /// </summary>
        /// <param name="se">ScheduledExecution</param>
        /// <param name="executionResult">execute result to save into db</param>
        /// <returns>true about success result</returns>
        private bool executeOperationsReportToFolder(ScheduledExecution se, out string executionResult)
        {
            // Result rules match the mail handler: null at the start, then 'OK' or 'KO' filled in
            // below.
            executionResult = null;

            try
            {
                // For this type BatchFilePath is the destination folder. It is created, with any
                // missing parents, when absent.
                if (!Directory.Exists(se.BatchFilePath))
                {
                    Directory.CreateDirectory(se.BatchFilePath);
                }

                //Generate report
                var file = generateReportFile(se);

                if (!string.IsNullOrEmpty(file))
                {
                    var f = new FileInfo(file);

                    // The copy is named from the row's Name, an underscore, the current time
                    // formatted dd_MM_yy__HH_mm_ss, and the source extension. Runs in different
                    // seconds get distinct names. Copy does not overwrite, so an existing name
                    // throws and is stored as 'KO'.
                    File.Copy(file, Path.Combine(se.BatchFilePath, $"{se.Name}_" + DateTime.Now.ToString("dd_MM_yy__HH_mm_ss") + f.Extension));

                    // The rendered file is removed only after the copy succeeded. A failing copy
                    // leaves it in place.
                    File.Delete(file);
                }
                else
                {
                    if (string.IsNullOrEmpty(executionResult))
                        executionResult = "KO";

                    return false;
                }

                if (string.IsNullOrEmpty(executionResult))
                    executionResult = "OK";

                return true;
            }
            catch (Exception ex)
            {
                Logger.Error(ex);

                if (string.IsNullOrEmpty(executionResult))
                    executionResult = "KO";

                return false;
            }
        }

        /// <summary>
        /// Generate a report file
        /// </summary>
        /// <param name="se">ScheduledExecution</param>
        /// <returns>URL of create file</returns>
        private string generateReportFile(ScheduledExecution se)
        {
            try
            {
                // One factory per call, always rendering PDF. Every generator below returns the
                // path of the file it produced, or null.
                ReportFactory reportFactory = new ReportFactory("", ReportFormat.Pdf);

                // ToEnumOrNull lets a missing or unknown value match no case. That value, like
                // None, falls to the throw below, which the catch turns into a null path.
                switch (se.ExportReportType.ToEnumOrNull<ExportReportType>())
                {
                    case ExportReportType.None:
                        break;
                    case ExportReportType.Advanced:
                        return generateAdvancedReport(reportFactory, se);
                    case ExportReportType.Department:
                        return generateDepartmentsReport(reportFactory, se);
                    case ExportReportType.DepartmentExtended:
                        return generateDepartmentsExtendedReport(reportFactory, se);
                    case ExportReportType.SupplierExtended:
                        return generateSuppliersExtendedReport(reportFactory, se);
                    case ExportReportType.Vat:
                        return generateVatReport(reportFactory, se);
                    case ExportReportType.Item:
                        return generateItemReport(reportFactory, se);
                    case ExportReportType.CashBarrier:
                        return generateCashReport(reportFactory, se);
                }

                throw new NotSupportedException($"ExportReportType '{se.ExportReportType}' not supported.");
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
                return null;
            }
        }

        /// <summary>
        /// Set and DateTime filters taking into account the execution time of the background processor
        /// </summary>
        /// <param name="filter">Filters</param>
        /// <param name="se">ScheduledExecution</param>
        private void SetDateTimeRef(AdvancedStatisticsFilter filter, ScheduledExecution se)
        {
            // The base range is all of today, 00:00:00 to 23:59:59. Each grouping then widens or
            // shifts it, and a non-zero Offset moves both ends in that grouping's unit. For MONTH
            // with Offset -1 on day 15, From becomes day 15 two months back at 00:00 and To day 15
            // of last month at 23:59:59.
            filter.From = DateTime.Today;//Corrently start day

            //List day from previous time and now
            filter.To = DateTime.Today.AddDays(1).AddSeconds(-1);//Currently end

            if (filter.TemporaryGrouping == AdvancedStatisticsTemporaryGrouping.YEAR)
            {
                // One year back to today. With Offset 1 both ends move one year forward.
                filter.From = filter.From.AddYears(-1);

                //From new year to the past or future by days in PastDays.Relative
                if (se.Offset.HasValue && se.Offset != 0)
                {
                    filter.From = filter.From.AddYears(se.Offset.Value);
                    filter.To = filter.To.AddYears(se.Offset.Value);
                }
            }
            else if (filter.TemporaryGrouping == AdvancedStatisticsTemporaryGrouping.MONTH)
            {
                // One month back to today, then shifted by Offset months. Month arithmetic clamps
                // to the target month's length, so day 31 becomes the last day of a shorter month.
                filter.From = filter.From.AddMonths(-1);

                //From new year to the past or future by days in PastDays.Relative
                if (se.Offset.HasValue && se.Offset != 0)
                {
                    filter.From = filter.From.AddMonths(se.Offset.Value);
                    filter.To = filter.To.AddMonths(se.Offset.Value);
                }
            }
            else if (filter.TemporaryGrouping == AdvancedStatisticsTemporaryGrouping.WEEK)
            {
                // Six days back plus today gives seven calendar days. Offset -7 moves the whole
                // window to the previous seven days.
                filter.From = filter.From.AddDays(-6);

                //From new week to the past or future by days in PastDays.Relative
                if (se.Offset.HasValue && se.Offset != 0)
                {
                    filter.From = filter.From.AddDays(se.Offset.Value);
                    filter.To = filter.To.AddDays(se.Offset.Value);
                }
            }
            else if (filter.TemporaryGrouping == AdvancedStatisticsTemporaryGrouping.CUSTOM)
            {
                // Keeps today's range and only shifts it. Offset -1 gives yesterday from 00:00 to
                // 23:59:59.
                if (se.Offset.HasValue && se.Offset != 0)
                {
                    //From new day to the past or future by days in PastDays.Relative
                    filter.From = filter.From.AddDays(se.Offset.Value);
                    filter.To = filter.To.AddDays(se.Offset.Value);
                }
            }
            else if (filter.TemporaryGrouping == AdvancedStatisticsTemporaryGrouping.NONE)
            {

                // With a non-zero Offset the range ends at yesterday 00:00 instead of the end of
                // today, and From is counted from today by Offset days. For a Day job on day 1 the
                // start is counted from yesterday and moved forward by the days the previous month
                // has fewer than 31. Run on 1 Oct with Offset -30: To is 30 Sep, September has 30
                // days, so daysFromLastMonth is 1 and From is To plus Offset plus 1, 1 Sep. Run on
                // 1 Sep: August has 31 days, so From is To plus Offset, 1 Aug. Without an offset
                // the today-only range set above stays.
                if (se.Offset.HasValue && se.Offset != 0)
                {
                    //Up to yesterday
                    filter.To = DateTime.Today.AddDays(-1);

                    //Here not perform DateTime.Today.AddDays(-1) because the date specific alredy manage the previous day
                    if (se.SpecificDay == 1 && se.RepeatType.ToEnum<RepeatType>() == RepeatType.Day)
                    {
                        //Ex.
                        //Path Job Date: 31/07/2021 -> Now Date: 31/07/2021 -> E1
                        //Path Job Date: 31/08/2021 -> Now Date: 01/09/2021 -> E2
                        //e1-e2 -> 31
                        var countDayOfMonth = DateTime.DaysInMonth(filter.To.Year, filter.To.Month);
                        //e2 - countDayOfMonth -> 1
                        var daysFromLastMonth = 31 - countDayOfMonth;
                        //result (e1-e2) - previous month days -> 30
                        filter.From = filter.To.AddDays(se.Offset.Value + daysFromLastMonth);
                    }
                    else
                    {
                        // Outside the day-1 Day case, From is simply today moved by Offset days.
                        // Offset -7 starts seven days ago at 00:00.
                        filter.From = DateTime.Today.AddDays(se.Offset.Value);
                    }
                }
            }
        }

        /// <summary>
        /// Builds an advanced statistics PDF. The row's JSON detail becomes the filter and
        /// SetDateTimeRef rewrites its dates. IDs in the filter are turned into display names for
        /// the filter dataset. The statistics rows are then mapped to the model that matches
        /// filter.Type. Returns null when there are no rows, when the type is not Sell, Buy or
        /// Movement, or on any exception.
        /// </summary>
        private string generateAdvancedReport(ReportFactory rf, ScheduledExecution se)
        {
            try
            {
                var advancedFilterSource = new List<ReportDataSource>();
                var filterSource = new List<AdvanceStatisticFilterReportModel>();
                var parameters = new List<ReportParameter>();

                IDbAdvancedStatistics dbAdvancedStatistics;
                DbManager.DbManager.Instance(out dbAdvancedStatistics);
                // The dates in the stored JSON are overwritten by the next call, so only the other
                // filter fields carry over.
                var filter = JsonSerializer.DeserializeFromString<AdvancedStatisticsFilter>(se.SerializedDetail);

                //Set filter
                SetDateTimeRef(filter, se);

                var warehouses = new string[0];
                var priceGroup = default(string);
                var grouped = default(string);

                // These lookups only turn IDs into names for the header and the filter page. The
                // statistics query below works from the IDs in the filter itself.
                using (var dbe = new DatabaseEntities(timeOutSeconds: 60 * 3))
                {
                    if (filter.WarehouseIDs?.Any() == true)
                    {
                        // IDs that no longer match a warehouse simply drop out of the name list.
                        warehouses = dbe.Warehouses.AsNoTracking().Where(w => filter.WarehouseIDs.Contains(w.ID)).Select(s => s.Warehouse).ToArray();
                    }
                    if (filter.PriceGroupID != null)
                    {
                        priceGroup = dbe.PriceGroups.AsNoTracking().Where(w => w.ID == filter.PriceGroupID).Select(s => s.PriceGroup).FirstOrDefault();
                    }
                    if (filter.GroupingIDs?.Any() == true)//raggruppamento
                    {
                        // The Grouping value decides which table the GroupingIDs are resolved
                        // against. A value not listed leaves grouped null.
                        switch (filter.Grouping)
                        {
                            case AdvancedStatisticsGrouping.Department:
                                // ToStringable turns the array of names into one display string
                                // for the report.
                                grouped = dbe.Departments.AsNoTracking().Where(w => filter.GroupingIDs.Contains(w.ID)).Select(s => s.Department).ToArray().ToStringable();
                                break;
                            case AdvancedStatisticsGrouping.Categories:
                                grouped = dbe.ItemsCategories.AsNoTracking().Where(w => filter.GroupingIDs.Contains(w.ID)).Select(s => s.Category).ToArray().ToStringable();
                                break;
                            case AdvancedStatisticsGrouping.Vat:
                                grouped = dbe.VAT.AsNoTracking().Where(w => filter.GroupingIDs.Contains(w.ID)).Select(s => s.VatCode).ToArray().ToStringable();
                                break;
                            case AdvancedStatisticsGrouping.Customers:
                                grouped = dbe.Customers.AsNoTracking().Where(w => filter.GroupingIDs.Contains(w.ID)).Select(s => s.Customer).ToArray().ToStringable();
                                break;
                            case AdvancedStatisticsGrouping.Suppliers:
                                grouped = dbe.Suppliers.AsNoTracking().Where(w => filter.GroupingIDs.Contains(w.ID)).Select(s => s.Society).ToArray().ToStringable();
                                break;
                            case AdvancedStatisticsGrouping.Warehouses:
                                grouped = dbe.Warehouses.AsNoTracking().Where(w => filter.GroupingIDs.Contains(w.ID)).Select(s => s.Warehouse).ToArray().ToStringable();
                                break;
                            case AdvancedStatisticsGrouping.Item:
                                grouped = dbe.Items.AsNoTracking().Where(w => filter.GroupingIDs.Contains(w.ID)).Select(s => s.ItemCode).ToArray().ToStringable();
                                break;
                        }
                    }
                }

                filterSource.Add(new AdvanceStatisticFilterReportModel(filter, warehouses, new string[0], new string[0], priceGroup, grouped));

                advancedFilterSource.Add(new ReportDataSource(Datasets.AdvanceStatisticFilter.ToString(), filterSource));

                // Header is read from the single filter model added just above.
                parameters.Add(new ReportParameter("Header", filterSource.FirstOrDefault().Header));

                var stats = dbAdvancedStatistics.GetAdvancedStatistics(filter);

                // grandTotal is the sum of TotalGrouped over all rows, or 0 when stats is null.
                // Rows of 30 and 70 give 100, and that total is handed to every row model.
                var grandTotal = stats?.OrderBy(o => o.TidyBase).ToArray().Sum(s => s.TotalGrouped) ?? 0;
                if (stats != null && stats.Any())
                {
                    switch (filter.Type)
                    {
                        case AdvancedStatisticsType.Sell:
                            var sellReportItems = new List<AdvanceStatisticSellReportModel>();
                            foreach (var stat in stats)
                            {

                                // Each row is cast with 'as' to the model of the selected type, so
                                // filter.Type must match the rows GetAdvancedStatistics returned.
                                sellReportItems.Add(new AdvanceStatisticSellReportModel(stat as AdvancedStatisticsSellModel, grandTotal));
                            }
                            advancedFilterSource.Add(new ReportDataSource(Datasets.AdvanceStatisticSell.ToString(), sellReportItems));
                            return rf.GenerateReport(ReportsLayout.AdvanceStatisticSell, parameters, advancedFilterSource);
                        case AdvancedStatisticsType.Buy:
                            var buyReportItems = new List<AdvancedStatisticBuyReportModel>();
                            foreach (var stat in stats)
                            {
                                buyReportItems.Add(new AdvancedStatisticBuyReportModel(stat as AdvancedStatisticsBuyModel, grandTotal));
                            }
                            advancedFilterSource.Add(new ReportDataSource(Datasets.AdvanceStatisticBuy.ToString(), buyReportItems));
                            return rf.GenerateReport(ReportsLayout.AdvanceStatisticBuy, parameters, advancedFilterSource);

                        case AdvancedStatisticsType.Movement:
                            var movementReportItems = new List<AdvancedStatisticMovementReportModel>();
                            foreach (var stat in stats)
                            {
                                movementReportItems.Add(new AdvancedStatisticMovementReportModel(stat as AdvancedStatisticsMovementModel, grandTotal));
                            }
                            advancedFilterSource.Add(new ReportDataSource(Datasets.AdvanceStatisticMovement.ToString(), movementReportItems));
                            return rf.GenerateReport(ReportsLayout.AdvanceStatisticMovement, parameters, advancedFilterSource);

                    }
                }

                // Reached for empty statistics or a type with no case. The caller stores 'KO' for
                // a null path.
                return null;
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
                return null;
            }
        }

        /// <summary>
        /// Builds the department statistics PDF. Like the other builders below, it reuses the
        /// advanced filter's JSON for dates, warehouses and IDs. It builds a readable filter line
        /// and a StatisticsFilter of IDs, queries GetStatistics, and binds each row to the
        /// StatisticsReport dataset.
        /// </summary>
        private string generateDepartmentsReport(ReportFactory rf, ScheduledExecution se)
        {
            try
            {
                IDbDepartment dbDepartment;
                IDbWarehouse dbWarehouse;
                IDbDocuments dbDocuments;
                DbManager.DbManager.Instance(out dbDepartment, out dbWarehouse, out dbDocuments);
                var filter = JsonSerializer.DeserializeFromString<AdvancedStatisticsFilter>(se.SerializedDetail);

                //Set filter
                SetDateTimeRef(filter, se);

                //Filtri
                var stringFilter = $"{Labels.Filter}: {Labels.FromDate}: {filter.From.ToString("d")} - {Labels.ToDate}: {filter.To.ToString("d")}";
                // Only the criteria set below are added to this object. Its dates are passed
                // separately to GetStatistics.
                var filterStatistic = new StatisticsFilter();

                // Names come from the full warehouse list filtered in memory by the stored IDs,
                // and only IDs found there are passed on. The filter line gains the Warehouses
                // label followed by the names joined with commas.
                if (filter?.WarehouseIDs?.Length > 0)
                {
                    var warehouses = dbWarehouse.GetWarehouses(new WarehouseFilter(false, false) { All = true })
                        .Where(w => filter.WarehouseIDs.Contains(w.ID)).ToArray();
                    stringFilter += $" {Labels.Warehouses}: {warehouses.Select(s => s.Warehouse).ToStringable(',')}";
                    filterStatistic.Warehouses = warehouses.Select(s => s.ID).ToArray();
                }

                // GroupingIDs are read as department IDs here, whatever filter.Grouping holds.
                if (filter?.GroupingIDs?.Length > 0)
                {
                    var departments = dbDepartment.GetDepartments(new DepartmentFilter() { All = true })
                        .Where(w => filter.GroupingIDs.Contains(w.ID)).ToArray();
                    stringFilter += $" {Labels.Department}: {departments.Select(s => s.Department).ToStringable(',')}";
                    filterStatistic.Departments = departments.Select(s => s.ID).ToArray();
                }

                // The date range passed is the one SetDateTimeRef computed, the same one printed
                // at the start of the filter line.
                var stats = dbDocuments.GetStatistics(StatisticType.Departments, filter.From, filter.To, filterStatistic);

                ReportsLayout layout = ReportsLayout.None;
                List<ReportParameter> parameters = new List<ReportParameter>();
                List<ReportDataSource> dataSources = new List<ReportDataSource>();
                List<StatisticsDepartmentsReportModel> report = new List<StatisticsDepartmentsReportModel>();

                layout = ReportsLayout.StatisticsDepartmentReport;
                parameters.Add(new ReportParameter("Header", $"{Labels.Statistic} {Labels.Department}"));
                foreach (var stat in stats)
                {
                    report.Add(new StatisticsDepartmentsReportModel(stat as StatisticsDepartments));
                }
                dataSources.Add(new ReportDataSource(Datasets.StatisticsReport.ToString(), report));
                // Every statistics layout here receives the same two parameters, Header and
                // Filter.
                parameters.Add(new ReportParameter("Filter", stringFilter));

                // The returned path is what the mail and folder handlers attach or copy and then
                // delete.
                return rf.GenerateReport(layout, parameters, dataSources);
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
                return null;
            }
        }

        /// <summary>
        /// Same steps as the department report, using the extended statistic type, model and
        /// layout.
        /// </summary>
        private string generateDepartmentsExtendedReport(ReportFactory rf, ScheduledExecution se)
        {
            try
            {
                IDbDepartment dbDepartment;
                IDbWarehouse dbWarehouse;
                IDbDocuments dbDocuments;
                DbManager.DbManager.Instance(out dbDepartment, out dbWarehouse, out dbDocuments);
                var filter = JsonSerializer.DeserializeFromString<AdvancedStatisticsFilter>(se.SerializedDetail);

                //Set filter
                SetDateTimeRef(filter, se);

                //Filtri
                var stringFilter = $"{Labels.Filter}: {Labels.FromDate}: {filter.From.ToString("d")} - {Labels.ToDate}: {filter.To.ToString("d")}";
                var filterStatistic = new StatisticsFilter();

                if (filter?.WarehouseIDs?.Length > 0)
                {
                    var warehouses = dbWarehouse.GetWarehouses(new WarehouseFilter(false, false) { All = true })
                        .Where(w => filter.WarehouseIDs.Contains(w.ID)).ToArray();
                    stringFilter += $" {Labels.Warehouses}: {warehouses.Select(s => s.Warehouse).ToStringable(',')}";
                    filterStatistic.Warehouses = warehouses.Select(s => s.ID).ToArray();
                }

                if (filter?.GroupingIDs?.Length > 0)
                {
                    var departments = dbDepartment.GetDepartments(new DepartmentFilter() { All = true })
                        .Where(w => filter.GroupingIDs.Contains(w.ID)).ToArray();
                    stringFilter += $" {Labels.Department}: {departments.Select(s => s.Department).ToStringable(',')}";
                    filterStatistic.Departments = departments.Select(s => s.ID).ToArray();
                }

                var stats = dbDocuments.GetStatistics(StatisticType.DepartmentsExtended, filter.From, filter.To, filterStatistic);

                ReportsLayout layout = ReportsLayout.None;
                List<ReportParameter> parameters = new List<ReportParameter>();
                List<ReportDataSource> dataSources = new List<ReportDataSource>();
                List<StatisticsDepartmentsExtendedReportModel> report = new List<StatisticsDepartmentsExtendedReportModel>();

                layout = ReportsLayout.StatisticsDepartmentsExtendedReport;
                parameters.Add(new ReportParameter("Header", $"{Labels.Statistic} {Labels.DepartmentExtended}"));
                foreach (var stat in stats)
                {
                    report.Add(new StatisticsDepartmentsExtendedReportModel(stat as StatisticsDepartmentsExtended));
                }
                dataSources.Add(new ReportDataSource(Datasets.StatisticsReport.ToString(), report));
                parameters.Add(new ReportParameter("Filter", stringFilter));

                return rf.GenerateReport(layout, parameters, dataSources);
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
                return null;
            }
        }

        /// <summary>
        /// Same steps for supplier statistics. Unlike the other criteria, only one supplier is
        /// applied to the filter.
        /// </summary>
        private string generateSuppliersExtendedReport(ReportFactory rf, ScheduledExecution se)
        {
            try
            {

                IDbSuppliers dbSuppliers;
                IDbWarehouse dbWarehouse;
                IDbDocuments dbDocuments;
                DbManager.DbManager.Instance(out dbSuppliers, out dbWarehouse, out dbDocuments);
                var filter = JsonSerializer.DeserializeFromString<AdvancedStatisticsFilter>(se.SerializedDetail);

                //Set filter
                SetDateTimeRef(filter, se);

                //Filtri
                var stringFilter = $"{Labels.Filter}: {Labels.FromDate}: {filter.From.ToString("d")} - {Labels.ToDate}: {filter.To.ToString("d")}";
                var filterStatistic = new StatisticsFilter();

                if (filter?.WarehouseIDs?.Length > 0)
                {
                    var warehouses = dbWarehouse.GetWarehouses(new WarehouseFilter(false, false) { All = true })
                        .Where(w => filter.WarehouseIDs.Contains(w.ID)).ToArray();
                    stringFilter += $" {Labels.Warehouses}: {warehouses.Select(s => s.Warehouse).ToStringable(',')}";
                    filterStatistic.Warehouses = warehouses.Select(s => s.ID).ToArray();
                }

                // Of the suppliers whose ID is in SupplierID, only the first returned is used.
                // Both its name and its ID go into the statistics filter and the filter line.
                if (filter?.SupplierID?.Length > 0)
                {
                    var suppliers = dbSuppliers.GetSuppliers(new SuppliersFilter() { All = true })
                        .Where(w => filter.SupplierID.Contains(w.ID)).FirstOrDefault();
                    stringFilter += $" {Labels.Suppliers}: {suppliers.Society}";
                    filterStatistic.Supplier = suppliers.Society;
                    filterStatistic.SupplierId = suppliers.ID;
                }

                var stats = dbDocuments.GetStatistics(StatisticType.SuppliersExtended, filter.From, filter.To, filterStatistic);

                ReportsLayout layout = ReportsLayout.None;
                List<ReportParameter> parameters = new List<ReportParameter>();
                List<ReportDataSource> dataSources = new List<ReportDataSource>();
                List<StatisticsSuppliersExtendedReportModel> report = new List<StatisticsSuppliersExtendedReportModel>();

                layout = ReportsLayout.StatisticsSuppliersExtendedReport;
                parameters.Add(new ReportParameter("Header", $"{Labels.Statistic} {Labels.SuppliersExtended}"));
                foreach (var stat in stats)
                {
                    report.Add(new StatisticsSuppliersExtendedReportModel(stat as StatisticsSuppliersExtended));
                }
                dataSources.Add(new ReportDataSource(Datasets.StatisticsReport.ToString(), report));
                parameters.Add(new ReportParameter("Filter", stringFilter));

                return rf.GenerateReport(layout, parameters, dataSources);
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
                return null;
            }
        }

        /// <summary>
        /// Same steps for VAT statistics. GroupingIDs are read as VAT IDs and shown by VatCode.
        /// </summary>
        private string generateVatReport(ReportFactory rf, ScheduledExecution se)
        {
            try
            {
                IDbVat dbVat;
                IDbWarehouse dbWarehouse;
                IDbDocuments dbDocuments;
                DbManager.DbManager.Instance(out dbVat, out dbWarehouse, out dbDocuments);
                var filter = JsonSerializer.DeserializeFromString<AdvancedStatisticsFilter>(se.SerializedDetail);

                //Set filter
                SetDateTimeRef(filter, se);

                //Filtri
                var stringFilter = $"{Labels.Filter}: {Labels.FromDate}: {filter.From.ToString("d")} - {Labels.ToDate}: {filter.To.ToString("d")}";
                var filterStatistic = new StatisticsFilter();

                if (filter?.WarehouseIDs?.Length > 0)
                {
                    var warehouses = dbWarehouse.GetWarehouses(new WarehouseFilter(false, false) { All = true })
                        .Where(w => filter.WarehouseIDs.Contains(w.ID)).ToArray();
                    stringFilter += $" {Labels.Warehouses}: {warehouses.Select(s => s.Warehouse).ToStringable(',')}";
                    filterStatistic.Warehouses = warehouses.Select(s => s.ID).ToArray();
                }

                if (filter?.GroupingIDs?.Length > 0)
                {
                    var vats = dbVat.GetVats(new VatFilter() { All = true })
                        .Where(w => filter.GroupingIDs.Contains(w.ID)).ToArray();
                    stringFilter += $" {Labels.Vat}: {vats.Select(s => s.VatCode).ToStringable(',')}";
                    filterStatistic.Vats = vats.Select(s => s.ID).ToArray();
                }

                var stats = dbDocuments.GetStatistics(StatisticType.Vats, filter.From, filter.To, filterStatistic);

                ReportsLayout layout = ReportsLayout.None;
                List<ReportParameter> parameters = new List<ReportParameter>();
                List<ReportDataSource> dataSources = new List<ReportDataSource>();
                List<StatisticsVatReportModel> report = new List<StatisticsVatReportModel>();

                layout = ReportsLayout.StatisticsVatReport;
                parameters.Add(new ReportParameter("Header", $"{Labels.Statistic} {Labels.Vat}"));
                foreach (var stat in stats)
                {
                    report.Add(new StatisticsVatReportModel(stat as StatisticsVat));
                }
                dataSources.Add(new ReportDataSource(Datasets.StatisticsReport.ToString(), report));
                parameters.Add(new ReportParameter("Filter", stringFilter));

                return rf.GenerateReport(layout, parameters, dataSources);
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
                return null;
            }
        }

        /// <summary>
        /// Same steps for item statistics, with item codes in place of grouping IDs.
        /// </summary>
        private string generateItemReport(ReportFactory rf, ScheduledExecution se)
        {
            try
            {
                IDbWarehouse dbWarehouse;
                IDbDocuments dbDocuments;
                DbManager.DbManager.Instance(out dbWarehouse, out dbDocuments);
                var filter = JsonSerializer.DeserializeFromString<AdvancedStatisticsFilter>(se.SerializedDetail);

                //Set filter
                SetDateTimeRef(filter, se);

                //Filtri
                var stringFilter = $"{Labels.Filter}: {Labels.FromDate}: {filter.From.ToString("d")} - {Labels.ToDate}: {filter.To.ToString("d")}";
                var filterStatistic = new StatisticsFilter();

                if (filter?.WarehouseIDs?.Length > 0)
                {
                    // Unlike the other builders, this warehouse lookup passes true as the first
                    // WarehouseFilter argument.
                    var warehouses = dbWarehouse.GetWarehouses(new WarehouseFilter(true, false) { All = true })
                        .Where(w => filter.WarehouseIDs.Contains(w.ID)).ToArray();
                    stringFilter += $" {Labels.Warehouses}: {warehouses.Select(s => s.Warehouse).ToStringable(',')}";
                    filterStatistic.Warehouses = warehouses.Select(s => s.ID).ToArray();
                }

                // ItemsCode is printed as it is in the filter line and turned into the Items array
                // by ToArrayable.
                if (filter?.ItemsCode != null)
                {
                    stringFilter += $" {Labels.ItemCode}: {filter?.ItemsCode}";
                    filterStatistic.Items = filter?.ItemsCode?.ToArrayable();
                }

                var stats = dbDocuments.GetStatistics(StatisticType.Items, filter.From, filter.To, filterStatistic);

                ReportsLayout layout = ReportsLayout.None;
                List<ReportParameter> parameters = new List<ReportParameter>();
                List<ReportDataSource> dataSources = new List<ReportDataSource>();
                List<StatisticsItemsReportModel> report = new List<StatisticsItemsReportModel>();

                layout = ReportsLayout.StatisticsItemsReport;
                parameters.Add(new ReportParameter("Header", $"{Labels.Statistic} {Labels.Item}"));
                foreach (var stat in stats)
                {
                    report.Add(new StatisticsItemsReportModel(stat as StatisticsItems));
                }
                dataSources.Add(new ReportDataSource(Datasets.StatisticsReport.ToString(), report));
                parameters.Add(new ReportParameter("Filter", stringFilter));

                return rf.GenerateReport(layout, parameters, dataSources);
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
                return null;
            }
        }

        /// <summary>
        /// Same steps for cash statistics. GroupingIDs are read as cash IDs and shown by CashName.
        /// </summary>
        private string generateCashReport(ReportFactory rf, ScheduledExecution se)
        {
            try
            {
                IDbCashBarrier dbCashBarrier;
                IDbWarehouse dbWarehouse;
                IDbDocuments dbDocuments;
                DbManager.DbManager.Instance(out dbCashBarrier, out dbWarehouse, out dbDocuments);
                var filter = JsonSerializer.DeserializeFromString<AdvancedStatisticsFilter>(se.SerializedDetail);

                //Set filter
                SetDateTimeRef(filter, se);

                //Filtri
                var stringFilter = $"{Labels.Filter}: {Labels.FromDate}: {filter.From.ToString("d")} - {Labels.ToDate}: {filter.To.ToString("d")}";
                var filterStatistic = new StatisticsFilter();

                if (filter?.WarehouseIDs?.Length > 0)
                {
                    var warehouses = dbWarehouse.GetWarehouses(new WarehouseFilter(false, false) { All = true })
                        .Where(w => filter.WarehouseIDs.Contains(w.ID)).ToArray();
                    stringFilter += $" {Labels.Warehouses}: {warehouses.Select(s => s.Warehouse).ToStringable(',')}";
                    filterStatistic.Warehouses = warehouses.Select(s => s.ID).ToArray();
                }

                if (filter?.GroupingIDs?.Length > 0)
                {
                    var cashBarriers = dbCashBarrier.GetCashBarrierModels(new CashBarrierFilter(false, false) { All = true })
                        .Where(w => filter.GroupingIDs.Contains(w.ID)).ToArray();
                    stringFilter += $" {Labels.CashBarrier}: {cashBarriers.Select(s => s.CashName).ToStringable(',')}";
                    filterStatistic.Cashes = cashBarriers.Select(s => s.ID).ToArray();
                }

                // StatisticType.CashBarrier selects the rows, and each one is mapped to
                // StatisticsCashReportModel below.
                var stats = dbDocuments.GetStatistics(StatisticType.CashBarrier, filter.From, filter.To, filterStatistic);

                ReportsLayout layout = ReportsLayout.None;
                List<ReportParameter> parameters = new List<ReportParameter>();
                List<ReportDataSource> dataSources = new List<ReportDataSource>();
                List<StatisticsCashReportModel> report = new List<StatisticsCashReportModel>();

                layout = ReportsLayout.StatisticsCashReport;
                parameters.Add(new ReportParameter("Header", $"{Labels.Statistic} {Labels.CashBarrier}"));
                foreach (var stat in stats)
                {
                    report.Add(new StatisticsCashReportModel(stat as StatisticsCash));
                }
                dataSources.Add(new ReportDataSource(Datasets.StatisticsReport.ToString(), report));
                parameters.Add(new ReportParameter("Filter", stringFilter));

                return rf.GenerateReport(layout, parameters, dataSources);
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
                return null;
            }
        }
    }
}
//Offset = 1 anteprima di domani
