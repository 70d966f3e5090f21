using System;
using System.Text;
using System.ComponentModel;
using System.Security.Permissions;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters;
using System.Runtime.Serialization.Formatters.Binary;

namespace axTrans.Service
{
	/// <summary>
	/// Summary description for axSvcJobConfig.
	/// </summary>
	[Serializable]
	public abstract class axSvcJobConfig : ISerializable
	{
		//Counter for member Id
		private static int m_nMaxId = 0;
		//Id
		private int m_nId = 0;
		//Job name
		private string m_strName = "Unnamed job";
		//Job enabled
		private bool m_bEnabled = true;
		//Job type
		protected axJobType m_enJobType = axJobType.Translator;
		//Trigger job
		protected string m_strTriggerJob;
		//Suppress errors
		private bool m_bSuppressErrors = false;

		/// <summary>
		/// Constructor
		/// </summary>
		public axSvcJobConfig()
		{
			// Ids come from a static counter for the process and start again at 1 on each run;
			// loading moves it past the loaded ids, so new jobs do not repeat them.
			m_nId = ++m_nMaxId;
		}

		/// <summary>
		/// Set the object data. Used in the constructor
		/// </summary>
		/// <param name="info"></param>
		/// <param name="context"></param>
		public axSvcJobConfig(SerializationInfo info, StreamingContext context)
		{
			// Reads with the current counter, then steps it once, the same as GetObjectData does.
			m_nId = info.GetInt32("m_nId" + axSvcConfigFile.GetObjCount());
			if (m_nId > m_nMaxId)
				m_nMaxId = m_nId;
			m_strName = info.GetString("m_strName" + axSvcConfigFile.GetObjCount());
			m_enJobType = (axJobType)info.GetInt32("m_enJobType" + axSvcConfigFile.GetObjCount());
			m_bEnabled = info.GetBoolean("m_bEnabled" + axSvcConfigFile.GetObjCount());
			m_strTriggerJob = info.GetString("m_strTriggerJob" + axSvcConfigFile.GetObjCount());
			m_bSuppressErrors = info.GetBoolean("m_bSuppressErrors" + axSvcConfigFile.GetObjCount());
			// This step is part of the key order; a subclass reads its own keys after it and steps
			// the counter again.
			axSvcConfigFile.IncObjCount();
		}

		/// <summary>
		/// Get object data. Used in serialization
		/// </summary>
		/// <param name="info"></param>
		/// <param name="context"></param>
		public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			info.AddValue("m_nId" + axSvcConfigFile.GetObjCount(), m_nId);
			info.AddValue("m_strName" + axSvcConfigFile.GetObjCount(), m_strName);
			info.AddValue("m_enJobType" + axSvcConfigFile.GetObjCount(), (int)m_enJobType);
			info.AddValue("m_bEnabled" + axSvcConfigFile.GetObjCount(), m_bEnabled);
			info.AddValue("m_strTriggerJob" + axSvcConfigFile.GetObjCount(), m_strTriggerJob);
			info.AddValue("m_bSuppressErrors" + axSvcConfigFile.GetObjCount(), m_bSuppressErrors);
			// Must match the read side: keys first, then one step of the counter.
			axSvcConfigFile.IncObjCount();
		}

		/// <summary>
		/// Unique job identifier
		/// </summary>
		[Description("Unique job identifier"),
		Category("(Common)"),
		ReadOnly(true)]
		public int Id
		{
			get
			{
				return m_nId;
			}
			set
			{
				m_nId = value;
			}
		}

		/// <summary>
		/// Job name
		/// </summary>
		[ReadOnly(false),
		Category("(Common)"),
		Description("Job name")]
		public string Name
		{
			get
			{
				return m_strName;
			}
			set
			{
				m_strName = value;
			}
		}

		/// <summary>
		/// Job type
		/// </summary>
		[Category("(Common)"),
		ReadOnly(true),
		Description("Job type")]
		public axJobType JobType
		{
			get
			{
				return m_enJobType;
			}
			set
			{
				m_enJobType = value;
			}
		}

		/// <summary>
		/// Job enabled
		/// </summary>
		[Category("(Common)"),
		Description("Job is enabled if set to true"),
		ReadOnly(false)]
		public bool Enabled
		{
			get
			{
				return m_bEnabled;
			}
			set
			{
				m_bEnabled = value;
			}
		}

		/// <summary>
		/// Trigger job
		/// </summary>
		[Category("(Common)"),
		TypeConverter(typeof(axJobNameConverter)),
		ReadOnly(false),
		Description("Trigger other job for processing")]
		public string TriggerJob
		{
			get
			{
				return m_strTriggerJob;
			}
			set
			{
				m_strTriggerJob = value;
			}
		}

		/// <summary>
		/// Suppress error property
		/// </summary>
		[Category("Processing"),
		Description("Suppress errors during processing"),
		ReadOnly(false)]
		public bool SuppressErrors
		{
			get
			{
				return m_bSuppressErrors;
			}
			set
			{
				m_bSuppressErrors = value;
			}
		}

		/// <summary>
		/// toString
		/// </summary>
		/// <returns></returns>
		public override string ToString()
		{
			return m_strName;
		}
	
		/// <summary>
		/// Execute the job
		/// </summary>
		public abstract void Execute();
	}
}
