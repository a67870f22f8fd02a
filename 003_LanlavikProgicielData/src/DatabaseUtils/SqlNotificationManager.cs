/*
 * Sets up and checks an automatic SQL backup with mail notification for one server instance on two
 * sides: Windows scheduled tasks that run a console application with backup arguments, and a SQL
 * Server Agent job in msdb whose mail notification is configured by embedded scripts. The
 * constructor stores the server and instance names and builds the connection string used by the
 * job check, and AddWindowTask and AddTaskToSql read the same names. Each public method except the
 * empty removal first clears the violations of the BusinessResult it gets. Most then record caught
 * failures as violations instead of throwing, so the result holds only the last call's errors.
 */
using Lanlavik.Data;
using Lanlavik.Data.SqlClient;
using Lanlavik.Platform;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Globalization;

namespace Lanlavik.Progiciel.Data.DatabaseUtils
{
    /// <summary>
    /// Classe traitant la notification de sauvegarde sql
    /// </summary>
    public class SqlNotificationManager
    {
        /// <summary>
        /// Base of the Windows task names. A name is a prefix, an underscore, this label and,
        /// optionally, the instance name, so prefix "IW" with instance "X" gives "IW_SaveAllBdd"
        /// and "IW_SaveAllBddX".
        /// </summary>
        public const string LabelBackupLanlavikTask = "SaveAllBdd";
        private const string LABELBACKUPISAGRISQL = "DatabaseAllTasks";
        private const string NAMEEXEMAINTCALLED = "IM.Application.Console.exe";
        private const string LABELPROFILENAME = "Messagerie SQL";
        private const string LABELACCOUNTNAME = "SQL";
        /// <summary>
        /// Placeholder keys handed with the embedded SQL scripts, each paired with a value in
        /// AddTaskToSql.
        /// </summary>
        private const string CONSTOPERATORNAME = "@SqlOperatorName";
        private const string CONSTOPERATOREMAIL = "@SqlOperatorEMail";
        private const string CONSTPROFILENAME = "@SqlProfileName";
        private const string CONSTACCOUNTNAME = "@SqlAccountName";
        private const string CONSTSMTPHOSTNAME = "@SqlSMTPHostName";
        private const string CONSTNOTIFYINGNAME = "@SqlNotifyingName";
        private const string CONSTNOTIFYINGEMAIL = "@SqlNotifyingEMail";
        private const string CONSTTASKAGENTNAME = "@SqlTaskName";
        private readonly string _serverName;
        private readonly string _instanceName;
        private readonly string _connectionString;
        /// <summary>
        /// Both prefixes are searched and removed by the Exist and Remove methods, but
        /// AddWindowTask only ever creates a task with the "IP" prefix.
        /// </summary>
        public static readonly string[] Prefixes = new[] { "IW", "IP" };

        public SqlNotificationManager(string serverName, string instanceName)
        {
            _serverName = serverName;
            _instanceName = instanceName;
            // The data source is "server\instance", for example "SRV" and "INST" give "SRV\INST";
            // the string is built once here, so later changes to the names cannot reach it.
            _connectionString = DataBaseManager.GetConnectionString(string.Format(CultureInfo.InvariantCulture, "{0}\\{1}", _serverName, _instanceName), string.Empty);
        }

        /// <summary>
        /// Indique si la tache windows existe
        /// </summary>
        /// <returns></returns>
        public bool ExistBackupWindowTask(BusinessResult result, string instanceName)
        {
            if (result != null && result.Violations != null)
                result.Violations.Clear();
            bool existTache = false;
            try
            {
                foreach (string prefix in Prefixes)
                {
                    // The compound |= evaluates its right side on every pass, so both prefixes are
                    // checked; within one prefix, || skips the instance-suffixed name once the
                    // plain name is found.
                    existTache |=
                        WindowTaskManager.ExistWindowsTask(string.Format(CultureInfo.InvariantCulture, "{0}_{1}",
                                                                         prefix, LabelBackupLanlavikTask)) ||
                        WindowTaskManager.ExistWindowsTask(string.Format(CultureInfo.InvariantCulture, "{0}_{1}{2}",
                                                                         prefix, LabelBackupLanlavikTask,
                                                                         instanceName));
                }
            }
            catch (InvalidOperationException)
            {
                if (result != null && result.Violations != null)
                    result.Violations.Add(BusinessErrorKinds.BackupSqlRef.ActionException, BusinessViolationLevel.Error,
                                          "SqlNotification.OperationError_WindowTask");
                // An exception in any lookup discards tasks already found, so the caller sees
                // false plus a violation.
                existTache = false;
            }
            catch (ArgumentNullException)
            {
                if (result != null && result.Violations != null)
                    result.Violations.Add(BusinessErrorKinds.BackupSqlRef.ActionException, BusinessViolationLevel.Error,
                                          "SqlNotification.SystemError_WindowTask");
                existTache = false;
            }
            return existTache;
        }

        /// <summary>
        /// Indique si la tache sql existe
        /// </summary>
        /// <returns></returns>
        public bool ExistBackupTaskToSql(BusinessResult result)
        {
            if (result != null && result.Violations != null)
                result.Violations.Clear();
            bool existTache = false;
            try
            {
                // The connection is disposed when the block ends, whether the job is found or an
                // exception leaves it.
                using (ConnectBase sqlSentenceBase = ConnectBase.Create(_connectionString))
                {
                    sqlSentenceBase.Open();
                    SqlCommand sqlCommand =
                        sqlSentenceBase.CreateSqlCommand(
                            string.Format(CultureInfo.InvariantCulture, "EXEC msdb.dbo.sp_help_job @job_name=N'{0}'",
                                          LABELBACKUPISAGRISQL));
                    // The job's details are not read; reaching the next line without an exception
                    // is what counts as the job existing.
                    sqlCommand.ExecuteNonQuery();
                    existTache = true;
                }
            }
            catch (SqlException)
            {
                // l'exception est levée si le job n'est pas créé : on l'ignore
            }
            catch (SqlHelperException)
            {
                // l'exception est levée si le job n'est pas créé : on l'ignore
            }

            // Any SqlException or SqlHelperException gives false, including a failure to connect,
            // not only a missing job.
            return existTache;
        }

        /// <summary>
        /// Supprimme la tache Windows si elle existe
        /// </summary>
        /// <returns></returns>
        public bool RemoveWindowTask(BusinessResult result, string instanceName)
        {
            if (result != null && result.Violations != null)
                result.Violations.Clear();
            bool resultManagement = false;
            try
            {
                foreach (string prefix in Prefixes)
                {
                    // Two separate |= statements make every removal run, four in all over both
                    // prefixes; the method returns true if any of them reports true.
                    resultManagement |=
                        WindowTaskManager.RemoveWindowsTask(string.Format(CultureInfo.InvariantCulture, "{0}_{1}",
                                                                          prefix, LabelBackupLanlavikTask));
                    resultManagement |=
                        WindowTaskManager.RemoveWindowsTask(string.Format(CultureInfo.InvariantCulture, "{0}_{1}{2}",
                                                                          prefix, LabelBackupLanlavikTask,
                                                                          instanceName));
                }
            }
            catch (InvalidOperationException)
            {
                if (result != null && result.Violations != null)
                    result.Violations.Add(BusinessErrorKinds.BackupSqlRef.ActionException, BusinessViolationLevel.Error,
                                          "SqlNotification.OperationError_WindowTask");
                // An exception stops the loop, so tasks later in the order are left in place, and
                // false is returned even if earlier removals succeeded.
                resultManagement = false;

            }
            catch (ArgumentNullException)
            {
                if (result != null && result.Violations != null)
                    result.Violations.Add(BusinessErrorKinds.BackupSqlRef.ActionException, BusinessViolationLevel.Error, "SqlNotification.SystemError_WindowTask");
                resultManagement = false;
            }
            return resultManagement;
        }


        /// <summary>
        /// Supprime la tâche sql
        /// </summary>
        public void RemoveTaskToSql()
        {
        }

        /// <summary>
        /// Ajoute la tâche Windows.
        /// </summary>
        /// <returns></returns>
        public bool AddWindowTask(string pathIMApplication, string operatorEMail, string sSmtpHostName, string notifyingEMail, BusinessResult result, string instanceName, int executionTime = 21)
        {
            // With a null result, nothing is validated or created and the method returns false.
            if (result != null)
            {
                if (result.Violations != null)
                    result.Violations.Clear();
                bool existTache = false;
                // Requires the server and instance given to the constructor and the application
                // path to be non-empty; otherwise an Empty violation is added and no task is
                // created.
                if (!(!string.IsNullOrEmpty(_serverName) && !string.IsNullOrEmpty(_instanceName)) || string.IsNullOrEmpty(pathIMApplication))
                    result.Violations.Add(BusinessErrorKinds.Empty, BusinessViolationLevel.Error);

                if (result.Violations.Count == 0)
                {
                    try
                    {
                        // The task name uses the instanceName argument, while /hostname in the
                        // command line uses the constructor's server and instance. For example,
                        // server "SRV", instance "INST" and path "C:\app.exe" give arguments
                        // starting with \"C:\app.exe\" /backup /simplebackupfilename
                        // /hostname=SRV\INST.
                        existTache = WindowTaskManager.AddWindowsTask(String.Format(CultureInfo.InvariantCulture, "IP_{0}{1}",
                            LabelBackupLanlavikTask, instanceName),
                                                                        String.Format(CultureInfo.InvariantCulture, "\\\"{0}\\\" /backup /simplebackupfilename /hostname={1}\\{2} /ServerEMail=\"{3}\" /SenderEMail=\"{4}\" /DestinationEMail=\"{5}\"",
                                                                                        pathIMApplication,
                                                                                        _serverName, _instanceName,
                                                                                        sSmtpHostName, operatorEMail, notifyingEMail),
                                                                        WindowTaskRate.Day,
                                                                        new DateTime(2012, 1, 1, executionTime, 0, 0),
                                                                        WindowTaskManager.SystemAccountName);
                    }
                    catch (ArgumentOutOfRangeException e)
                    {
                        // Raised by the DateTime constructor when executionTime is outside 0 to
                        // 23; the default of 21 schedules a daily run at 21:00, and only the hour
                        // of that DateTime varies.
                        if (result != null && result.Violations != null)
                            result.Violations.Add(BusinessErrorKinds.BackupSqlRef.ActionException, BusinessViolationLevel.Error, e.Message);
                        existTache = false;
                    }
                    catch (InvalidOperationException)
                    {
                        if (result != null && result.Violations != null)
                            result.Violations.Add(BusinessErrorKinds.BackupSqlRef.ActionException, BusinessViolationLevel.Error, "SqlNotification.OperationError_WindowTask");
                        existTache = false;
                    }

                }
                // Returns whatever AddWindowsTask reports, or false when validation or an
                // exception stopped it.
                return existTache;
            }
            return false;
        }

        /// <summary>
        /// Runs four embedded scripts in a fixed order: operator, mail configuration, agent link,
        /// then job notification. Each runs only if all previous steps succeeded, and the first
        /// failure adds the violation named for its step.
        /// </summary>
        public bool AddTaskToSql(string operatorName, string operatorEMail, string sSmtpHostName, string notifyingName, string notifyingEMail, BusinessResult result)
        {
            // The helper is built from the same server and instance as the connection string, so
            // the scripts run against the instance the job check uses.
            SqlHelper sqlHelper = new SqlHelper(_serverName, _instanceName);
            if (result != null && result.Violations != null)
                result.Violations.Clear();

            bool resultManagement = true;
            bool serviceStopped = false;
            WindowServicesManager serviceManager = new WindowServicesManager();
            // The service is stopped only if it exists. If stopping fails, no script runs and the
            // method returns false with the start/stop violation.
            if (serviceManager.ExistService(LABELBACKUPISAGRISQL))
            {
                if (!serviceManager.StopService(LABELBACKUPISAGRISQL))
                {
                    if (result != null && result.Violations != null)
                        result.Violations.Add(BusinessErrorKinds.BackupSqlRef.ActionException, BusinessViolationLevel.Error, "SqlNotification.SqlHelperError_StartStopSQLTask");
                    resultManagement = false;
                }
                // True only when the service existed and was stopped, which is what later triggers
                // the restart.
                serviceStopped = resultManagement;
            }
            if (resultManagement)
            {
                // One dictionary is reused across all four scripts, so each later script also
                // receives every key added before it. The keys are distinct constants, so Add does
                // not meet a duplicate in one call.
                Dictionary<string, string> parameters = new Dictionary<string, string>();
                try
                {
                    // Paramètres pour IP.Data.DatabaseUtils.ScriptsSQL.Operateur.sql
                    parameters.Add(CONSTOPERATORNAME, notifyingName);
                    parameters.Add(CONSTOPERATOREMAIL, notifyingEMail);
                    // insertion dans la base msdb de l'opérateur de notification
                    sqlHelper.ExecuteScriptResource(string.Empty,"IP.Data.dll", "Lanlavik.Progiciel.Data.DatabaseUtils.ScriptsSQL.Operateur.sql", parameters);
                }
                catch (SqlHelperException)
                {
                    if (result != null && result.Violations != null)
                        result.Violations.Add(BusinessErrorKinds.BackupSqlRef.ActionException, BusinessViolationLevel.Error, "SqlNotification.SqlHelperError_OperatorSQLTask");
                    resultManagement = false;
                }
                catch (SqlException)
                {
                    if (result != null && result.Violations != null)
                        result.Violations.Add(BusinessErrorKinds.BackupSqlRef.ActionException, BusinessViolationLevel.Error, "SqlNotification.SqlHelperError_OperatorSQLTask");
                    resultManagement = false;
                }
                if (resultManagement)
                {
                    try
                    {
                        // Paramètres pour IP.Data.DatabaseUtils.ScriptsSQL.Configuration_Messagerie_BdD.sql
                        parameters.Add(CONSTPROFILENAME, LABELPROFILENAME);
                        parameters.Add(CONSTACCOUNTNAME, LABELACCOUNTNAME);
                        parameters.Add(CONSTSMTPHOSTNAME, sSmtpHostName);
                        parameters.Add(CONSTNOTIFYINGNAME, operatorName);
                        parameters.Add(CONSTNOTIFYINGEMAIL, operatorEMail);
                        sqlHelper.ExecuteScriptResource(string.Empty,"IP.Data.dll", "Lanlavik.Progiciel.Data.DatabaseUtils.ScriptsSQL.Configuration_Messagerie_BdD.sql", parameters);
                    }
                    catch (SqlHelperException)
                    {
                        if (result != null && result.Violations != null)
                            result.Violations.Add(BusinessErrorKinds.BackupSqlRef.ActionException, BusinessViolationLevel.Error, "SqlNotification.SqlHelperError_MessengerSQLTask");
                        resultManagement = false;
                    }
                    catch (SqlException)
                    {
                        if (result != null && result.Violations != null)
                            result.Violations.Add(BusinessErrorKinds.BackupSqlRef.ActionException, BusinessViolationLevel.Error, "SqlNotification.SqlHelperError_MessengerSQLTask");
                        resultManagement = false;
                    }
                }

                // pas de paramètre pour IP.Data.DatabaseUtils.ScriptsSQL.Lien_Agent_Messagerie_BdD.sql
                if (resultManagement)
                {
                    try
                    {
                        // No keys are added for this step, but the dictionary already holds the
                        // seven from the two previous scripts and is passed as is.
                        sqlHelper.ExecuteScriptResource(string.Empty,"IP.Data.dll", "Lanlavik.Progiciel.Data.DatabaseUtils.ScriptsSQL.Lien_Agent_Messagerie_BdD.sql",parameters);
                    }
                    catch (SqlHelperException)
                    {
                        if (result != null && result.Violations != null)
                            result.Violations.Add(BusinessErrorKinds.BackupSqlRef.ActionException, BusinessViolationLevel.Error, "SqlNotification.SqlHelperError_AgentSQLTask");
                        resultManagement = false;
                    }
                    catch (SqlException)
                    {
                        if (result != null && result.Violations != null)
                            result.Violations.Add(BusinessErrorKinds.BackupSqlRef.ActionException, BusinessViolationLevel.Error, "SqlNotification.SqlHelperError_AgentSQLTask");
                        resultManagement = false;
                    }
                }

                if (resultManagement)
                {
                    try
                    {
                        // Paramètre pour IP.Data.DatabaseUtils.ScriptsSQL.Modification_Job_Notification_Mail.sql
                        parameters.Add(CONSTTASKAGENTNAME, LABELBACKUPISAGRISQL);
                        // Adds the job name under @SqlTaskName, so this script receives eight
                        // parameters.
                        sqlHelper.ExecuteScriptResource(string.Empty,"IP.Data.dll", "Lanlavik.Progiciel.Data.DatabaseUtils.ScriptsSQL.Modification_Job_Notification_Mail.sql", parameters);
                    }
                    catch (SqlHelperException)
                    {
                        if (result != null && result.Violations != null)
                            result.Violations.Add(BusinessErrorKinds.BackupSqlRef.ActionException, BusinessViolationLevel.Error, "SqlNotification.SqlHelperError_JobSQLTask");
                        resultManagement = false;
                    }
                    catch (SqlException)
                    {
                        if (result != null && result.Violations != null)
                            result.Violations.Add(BusinessErrorKinds.BackupSqlRef.ActionException, BusinessViolationLevel.Error, "SqlNotification.SqlHelperError_JobSQLTask");
                        resultManagement = false;
                    }
                }
            }
            // The restart follows every successful stop, even when a script failed, so the service
            // is not left stopped by this method.
            if (serviceStopped)
            {
                // The restart is attempted whenever the service was stopped above, and the check
                // on result is part of the condition, so with a null result a failed restart still
                // returns true.
                if (!serviceManager.StartService(LABELBACKUPISAGRISQL) && result != null && result.Violations != null)
                {
                    if (result != null && result.Violations != null)
                        result.Violations.Add(BusinessErrorKinds.BackupSqlRef.ActionException, BusinessViolationLevel.Error, "SqlNotification.SqlHelperError_StartStopSQLTask");
                    // A failed restart turns an otherwise successful run into false.
                    resultManagement = false;
                }
            }
            // True only when the stop, if any, all four scripts and the restart succeeded, apart
            // from the null-result case noted above.
            return resultManagement;
        }
    }
}
