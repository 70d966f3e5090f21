using System;
using System.ComponentModel;
using System.Runtime.Serialization;

namespace axTrans.Service
{
	/// <summary>
	/// Summary description for axSvcScheduleConfig.
	/// </summary>
	[Serializable]
	public class axSvcScheduleConfig : axSvcJobConfig, ISerializable
	{
		//Hours (as a run time or interval)
		private int m_nHours = 1;
		//Minutes (as a run time or interval)
		private int m_nMinutes = 10;
		//Day (day to run)
		private int m_nDay = 1;
		//Schedule type
		private axScheduleType m_enScheduleType = axScheduleType.Everyday;

		/// <summary>
		/// Constructor
		/// </summary>
		public axSvcScheduleConfig() : base()
		{
			// Marks the type so a load rebuilds this class.
			m_enJobType = axJobType.Schedule;
		}

		/// <summary>
		/// Set the object data
		/// </summary>
		/// <param name="info"></param>
		/// <param name="context"></param>
		public axSvcScheduleConfig(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
			// Uses the counter as the base constructor left it, one above the job's common keys.
			m_nHours = info.GetInt32("m_nHours" + axSvcConfigFile.GetObjCount());
			m_nMinutes = info.GetInt32("m_nMinutes" + axSvcConfigFile.GetObjCount());
			m_nDay = info.GetInt32("m_nDay" + axSvcConfigFile.GetObjCount());
			m_enScheduleType = (axScheduleType)info.GetInt32("m_enScheduleType" + axSvcConfigFile.GetObjCount());

			// A second step per schedule job; GetObjectData does the same, so both sides stay in
			// line.
			axSvcConfigFile.IncObjCount();
		}

		/// <summary>
		/// Get the object data, used in serialization
		/// </summary>
		/// <param name="info"></param>
		/// <param name="context"></param>
		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			base.GetObjectData(info, context);

			// Written after the base step, matching the order the read side uses.
			info.AddValue("m_nHours" + axSvcConfigFile.GetObjCount(), m_nHours);
			info.AddValue("m_nMinutes" + axSvcConfigFile.GetObjCount(), m_nMinutes);
			info.AddValue("m_nDay" + axSvcConfigFile.GetObjCount(), m_nDay);
			info.AddValue("m_enScheduleType" + axSvcConfigFile.GetObjCount(), (int)m_enScheduleType);

			axSvcConfigFile.IncObjCount();
		}

		/// <summary>
		/// Hours
		/// </summary>
		[ReadOnly(false),
		Category("Schedule"),
		Description("Hour to run at or interval between runs")]
		public int Hours
		{
			get
			{
				return m_nHours;
			}
			set
			{
				m_nHours = value;
			}
		}

		/// <summary>
		/// Minutes
		/// </summary>
		[Category("Schedule"),
		ReadOnly(false),
		Description("Minute to run at or interval between runs")]
		public int Minutes
		{
			get
			{
				return m_nMinutes;
			}
			set
			{
				m_nMinutes = value;
			}
		}

		/// <summary>
		/// Day
		/// </summary>
		[Category("Schedule"),
		Description("Day to run at. It can be day of the week or month depending on the schedule"),
		ReadOnly(false)]
		public int Day
		{
			get
			{
				return m_nDay;
			}
			set
			{
				m_nDay = value;
			}
		}

		/// <summary>
		/// Schedule type
		/// </summary>
		[Category("Schedule"),
		ReadOnly(false),
		Description("Type of the schedule. Interval and EveryDay uses Hours and Minutes only")]
		public axScheduleType ScheduleType
		{
			get
			{
				return m_enScheduleType;
			}
			set
			{
				m_enScheduleType = value;
			}
		}

		/// <summary>
		/// Execute the service
		/// </summary>
		public override void Execute()
		{
		}
	}
}
