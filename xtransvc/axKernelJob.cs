/*
 * Runs configured jobs on schedules. Run loads the configuration, then once a minute scans its
 * schedule entries, checks their Day, Hours and Minutes, and starts a thread timer for each
 * enabled schedule not yet in m_tabTimers. Each timer calls ExecuteTimerJob, which runs the job
 * its schedule names. For all but interval schedules, ExecuteTimerJob then drops the timer so a
 * later scan plans the next run. m_tabTimers is shared by the scan thread and the timer threads
 * under its own lock. A failing job can set m_bAborted, which ends the scan, disposes the timers
 * and stops the service.
 */
using System;
using axTrans;
using axTrans.Service;
using axTrans.Exceptions;

// The tests check RunTime without waiting for a run.
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("Tests")]

namespace xtransvc
{
	public class axKernelJob
	{
		private const long m_nMinute = 60000;		
		/// <summary>
		/// Run sleeps this long before each scan, so the first scan comes a minute after start.
		/// </summary>
		private const int m_nTimeout = 1000 * 60;   //One minute

		private string m_strSvcConfigFile;
		private string m_strLocalDir;
		private axSvcConfig m_configSvc = null;
		private System.Diagnostics.EventLog m_eventLog;

		/// <summary>
		/// Maps each planned schedule to its timer; Run skips any schedule already present, so the
		/// entry must be removed before the schedule can be planned again.
		/// </summary>
		private System.Collections.Hashtable m_tabTimers = new System.Collections.Hashtable();
		/// <summary>
		/// Set on a timer thread and read by Run only after its next sleep.
		/// </summary>
		bool m_bAborted = false;

		public axKernelJob()
		{}

		public string LocalDir
		{
			get{ return m_strLocalDir; }
			set{ m_strLocalDir = value; }
		}

		public string SvcConfigFile
		{
			get{ return m_strSvcConfigFile; }
			set{ m_strSvcConfigFile = value; }
		}

		public System.Diagnostics.EventLog EventLog
		{
			get{ return m_eventLog; }
			set{ m_eventLog = value; }
		}

		private void Log(System.Exception exp)
		{
			m_eventLog.WriteEntry(exp.Message, System.Diagnostics.EventLogEntryType.Error);
		}

		private void Log(string strLog, bool bWarning)
		{
			System.Diagnostics.EventLogEntryType eventType = bWarning?
				System.Diagnostics.EventLogEntryType.Warning : 
				System.Diagnostics.EventLogEntryType.Information;
			m_eventLog.WriteEntry(strLog, eventType);
		}


		private void Load()
		{
			Log("Loading configuration file " + m_strSvcConfigFile, false);
			m_configSvc = axSvcConfigFile.Load(m_strSvcConfigFile);
		}

		/// <summary>
		/// Linear search: with duplicate names the first in configuration order wins, and no match
		/// gives null.
		/// </summary>
		private axSvcJobConfig FindJobByName(string strJobName)
		{
			foreach(axSvcJobConfig job in m_configSvc)
				if(job.Name == strJobName)
					return job;
			return null;
		}

		// Synchronized: schedules due together run their jobs one at a time, since jobs running
		// at once clash in the map loader.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
		private void ExecuteTimerJob(Object schedule)
		{
			axSvcScheduleConfig scheduleNow = (axSvcScheduleConfig) schedule;
			Log(scheduleNow.Name + " job has ran" , false);

			if(scheduleNow != null 
				&& scheduleNow.TriggerJob != null 
				&& scheduleNow.TriggerJob.Length > 0)
			{
				axSvcJobConfig triggerJob = FindJobByName(scheduleNow.TriggerJob);
				// A missing or disabled job is skipped, yet a non-interval schedule still loses
				// its timer below.
				if(triggerJob != null && triggerJob.Enabled)
				{
					try
					{
						triggerJob.Execute();
					}
					catch(axLicenseException exp)
					{
						Log(exp);

						Log(triggerJob.Name + " has been stopped", true);
						triggerJob.Enabled = false;
						// Only disposes the timer and keeps the key, so this schedule is never
						// rescheduled; other schedules that trigger the disabled job skip it.
						RemoveTimer(scheduleNow, false);
					}
					catch(System.Exception exp)
					{
						Log(exp);
						System.Threading.Thread.Sleep(1000);
						// The flag stops Run at its next check, which then disposes every timer
						// and stops the service.
						if(triggerJob.SuppressErrors == false)
							m_bAborted = true;
					}
				}
			}

			// Interval timers stay and keep firing; the others are removed so the next scan can
			// plan their following run.
			if(scheduleNow.ScheduleType != axScheduleType.Interval)
				RemoveTimer(scheduleNow, true);
		}

		/// <summary>
		/// Run time of a SpecificDayOfMonth or SpecificDayOfWeek schedule from dtNow's day on; Run
		/// skips a time before dtNow.
		/// </summary>
		internal static System.DateTime RunTime(axSvcScheduleConfig scheduleNow, System.DateTime dtNow)
		{
			// Other schedule types return dtNow unchanged.
			System.DateTime dtRun = dtNow;
			switch(scheduleNow.ScheduleType)
			{
				// e.g. Day 5 scanned on the 20th gives the 5th of this month, which Run skips as
				// past; scans next month plan it.
				case axScheduleType.SpecificDayOfMonth:
					// A month without Day, e.g. Day 31 in April, is skipped.
					if(scheduleNow.Day > System.DateTime.DaysInMonth(dtNow.Year, dtNow.Month))
						return System.DateTime.MinValue;
					dtRun = new System.DateTime(dtNow.Year, dtNow.Month, scheduleNow.Day, 
						scheduleNow.Hours, scheduleNow.Minutes , 0);
					break;
			
				// Example: on a Wednesday (3) with Day 1, (1 - 3 + 7) % 7 = 5 days ahead, next
				// Monday; with Day 3 the offset is 0, today's time, skipped by Run once passed.
				case axScheduleType.SpecificDayOfWeek:
					// Day % 7 is the DayOfWeek: 1 is Monday ... 6 Saturday, 7 Sunday.
					dtRun = new System.DateTime(dtNow.Year, dtNow.Month, dtNow.Day, 
						scheduleNow.Hours, scheduleNow.Minutes , 0).AddDays((scheduleNow.Day - (int)dtNow.DayOfWeek + 7) % 7);
					break;
			}
			return dtRun;
		}

		/// <summary>
		/// bRemove false only disposes, so ContainsKey keeps Run skipping the schedule; true frees
		/// it for replanning.
		/// </summary>
		private void RemoveTimer(axSvcScheduleConfig scheduleNow, bool bRemove)
		{
			lock(m_tabTimers)
			{
				System.Threading.Timer t = (System.Threading.Timer) m_tabTimers[scheduleNow];
				t.Dispose();
				if(bRemove)
					m_tabTimers.Remove(scheduleNow);
			}
		}
		
		public void Run()
		{
			try
			{
				// One callback for all timers; each timer passes its own schedule as state.
				System.Threading.TimerCallback cbExc = new System.Threading.TimerCallback(ExecuteTimerJob);
				// A load failure lands in the catch below, is logged, and the service is then
				// stopped.
				Load();

				while(true)
				{
					System.Threading.Thread.Sleep(m_nTimeout);

					if(m_bAborted)
						break;

					System.DateTime dtNow = System.DateTime.Now;

					foreach(axSvcJobConfig schJob in m_configSvc)
					{
						if(schJob is axSvcScheduleConfig == false)
							continue;
						
						if(schJob.Enabled == false)
							continue;

						if(m_tabTimers.ContainsKey(schJob))
							continue;

						System.DateTime dtRun = System.DateTime.Now;

						axSvcScheduleConfig scheduleNow = (axSvcScheduleConfig) schJob;

						// A bad value on any schedule, interval ones included, throws and ends the
						// whole loop.
						if(scheduleNow.Day < 1 || scheduleNow.Day > 31)
							throw new axException(scheduleNow.Name + " Days property must be between 1 and 31");
						if(scheduleNow.Hours < 0 || scheduleNow.Hours > 23)
							throw new axException(scheduleNow.Name + " Hours property must be between 0 and 23");
						if(scheduleNow.Minutes < 0 || scheduleNow.Minutes > 59)
							throw new axException(scheduleNow.Name + " Minutes property must be between 0 and 59");
						
						switch(scheduleNow.ScheduleType)
						{
							case axScheduleType.Interval:
								// e.g. Hours 1, Minutes 30: 60*60000 + 30*60000 = 5,400,000 ms;
								// due time 0 runs the job at once. Both 0 give period 0, a single
								// firing.
								long lPeriod = scheduleNow.Hours * 60 * m_nMinute + scheduleNow.Minutes * m_nMinute;
								System.Threading.Timer tmrOut = new System.Threading.Timer(cbExc, scheduleNow , 0 , lPeriod);
								
								lock(m_tabTimers)
								{
									m_tabTimers.Add(scheduleNow, tmrOut);
								}
								continue;

							// Today at Hours:Minutes; once passed, it is skipped until a scan
							// after midnight, so it runs once a day.
							case axScheduleType.Everyday:
								dtRun = new System.DateTime(dtNow.Year, dtNow.Month, dtNow.Day, 
									scheduleNow.Hours, scheduleNow.Minutes , 0);
								break;

							case axScheduleType.SpecificDayOfMonth:
							case axScheduleType.SpecificDayOfWeek:
								dtRun = RunTime(scheduleNow, dtNow);
								break;
						} //switch
						
						// Past times, including MinValue from RunTime, are skipped; later scans
						// retry.
						if(dtRun < dtNow)
							continue;

						// The timer below is due after tsRemain with a 32-day period, but
						// ExecuteTimerJob disposes and removes it at the end of its first
						// callback.
						TimeSpan tsRemain = dtRun - dtNow;

						//this object implements a timer class
						System.Threading.Timer tmrOut1 = new System.Threading.Timer(cbExc, scheduleNow , 
							tsRemain , TimeSpan.FromMilliseconds(32L * 24 * 3600 * 1000));

						lock(m_tabTimers)
						{
							m_tabTimers.Add(scheduleNow, tmrOut1);
						}
					}
				}
			}
			catch(System.Threading.ThreadAbortException)
			{
			}
			catch(System.Exception exp)
			{
				Log(exp);
				System.Threading.Thread.Sleep(1000);
			}

			// Reached once the loop ends by the abort flag or a logged error; timers are disposed
			// but their entries stay.
			lock(m_tabTimers)
			{
				System.Collections.ICollection schedules = m_tabTimers.Keys;
				foreach(axSvcScheduleConfig schedule in schedules)
				{
					System.Threading.Timer t = 
						(System.Threading.Timer) m_tabTimers[schedule];
					t.Dispose();
				}
			}
			
			//stop the service in any case
			System.ServiceProcess.ServiceController ctlSvc = new System.ServiceProcess.ServiceController("Extreme Translator");
			// Stops by the name ProjectInstaller registers, only if the service is running.
			if(ctlSvc.Status.Equals(System.ServiceProcess.ServiceControllerStatus.Running))
				ctlSvc.Stop();
		}
	}
}
