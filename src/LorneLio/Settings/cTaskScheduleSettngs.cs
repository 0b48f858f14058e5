/*
 * Holds the settings for one scheduled task as plain mutable properties: a trigger type from the
 * Microsoft.Win32.TaskScheduler library, one slot for each of five trigger kinds, and strings for
 * the program, its arguments, a description, next-run details and a schedule name. Each property
 * only reads or writes its backing field, with no validation or change notification, so keeping
 * the values consistent is left to the code that uses the object.
 */
using Microsoft.Win32.TaskScheduler;

namespace LorneLio.Settings
{
    public class cTaskScheduleSettngs
    {
        private TaskTriggerType scheduleType;

        private LogonTrigger logonTriggerValue;

        private DailyTrigger dailyTriggerValue;

        private WeeklyTrigger weeklyTriggerValue;

        private TimeTrigger timeTriggerValue;

        private IdleTrigger idleTriggerValue;

        private string fileName;

        private string args;

        private string taskDesc;

        private string nextTaskRunDetails;

        private string scheduleName;

        /// <summary>
        /// This is stored apart from the trigger fields. Setting it does not create, select or
        /// clear any trigger, so it can disagree with which trigger property is non-null.
        /// </summary>
        public TaskTriggerType oScheduleType
        {
            get
            {
                return scheduleType;
            }
            set
            {
                scheduleType = value;
            }
        }

        /// <summary>
        /// The five trigger properties can all hold values at once. Assigning one leaves the others
        /// untouched, and each stays null until assigned.
        /// </summary>
        public LogonTrigger logonTrigger
        {
            get
            {
                return logonTriggerValue;
            }
            set
            {
                logonTriggerValue = value;
            }
        }

        public DailyTrigger dailyTrigger
        {
            get
            {
                return dailyTriggerValue;
            }
            set
            {
                dailyTriggerValue = value;
            }
        }

        public WeeklyTrigger weeklyTrigger
        {
            get
            {
                return weeklyTriggerValue;
            }
            set
            {
                weeklyTriggerValue = value;
            }
        }

        public TimeTrigger timeTrigger
        {
            get
            {
                return timeTriggerValue;
            }
            set
            {
                timeTriggerValue = value;
            }
        }

        public IdleTrigger idleTrigger
        {
            get
            {
                return idleTriggerValue;
            }
            set
            {
                idleTriggerValue = value;
            }
        }

        /// <summary>
        /// The string properties are stored exactly as given, so null or empty values pass through
        /// unchanged.
        /// </summary>
        public string FileName
        {
            get
            {
                return fileName;
            }
            set
            {
                fileName = value;
            }
        }

        public string Args
        {
            get
            {
                return args;
            }
            set
            {
                args = value;
            }
        }

        public string TaskDesc
        {
            get
            {
                return taskDesc;
            }
            set
            {
                taskDesc = value;
            }
        }

        /// <summary>
        /// The class never computes or refreshes this text. It changes only when a caller assigns
        /// it.
        /// </summary>
        public string NextTaskRunDetails
        {
            get
            {
                return nextTaskRunDetails;
            }
            set
            {
                nextTaskRunDetails = value;
            }
        }

        public string ScheduleName
        {
            get
            {
                return scheduleName;
            }
            set
            {
                scheduleName = value;
            }
        }

        /// <summary>
        /// Leaves every field at its default: the enum at its default value, and every trigger and
        /// string null.
        /// </summary>
        public cTaskScheduleSettngs()
        {
        }
    }
}
