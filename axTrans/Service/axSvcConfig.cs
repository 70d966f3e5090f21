using System;
using System.IO;
using System.Collections;
using System.Security.Permissions;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters;
using System.Runtime.Serialization.Formatters.Binary;

using axTrans.Exceptions;

namespace axTrans.Service
{
	/// <summary>
	/// Summary description for axSvcConfig.
	/// </summary>
	[Serializable]
	public class axSvcConfig : IEnumerable, ISerializable
	{
		//File name
		private string m_strFileName;

		//Service collection
		private ArrayList m_arrJobConfigs = new ArrayList();

		/// <summary>
		/// Constructor
		/// </summary>
		public axSvcConfig()
		{
		}

		/// <summary>
		/// Set the object data
		/// </summary>
		/// <param name="info"></param>
		/// <param name="context"></param>
		protected axSvcConfig(SerializationInfo info, StreamingContext context)
		{
			// The shared counter must start at 0 so the numbered keys match the order they were
			// written in.
			axSvcConfigFile.ResetObjCount();

			// Setting the file version here lets later readers change with the file's version.
			axSvcConfigFile.FileVersion = info.GetString("m_strSvcVersion");
			
			int nLength = info.GetInt32("m_nSvcCount");
			axSvcJobConfig configJob = null;
			for (int ii=0; ii<nLength; ii++)
			{
				// Counting from 1; each job's keys carry its number, for example
				// "m_enJobTypeRoot1".
				axSvcConfigFile.IncObjCount();

				axJobType enJobTypeRoot 
					= (axJobType)info.GetInt32("m_enJobTypeRoot" + axSvcConfigFile.GetObjCount());
				
				//Create instance of axJobConfig
				if (enJobTypeRoot == axJobType.Translator)
					configJob = new axSvcTransJobConfig(info, context);
				else if (enJobTypeRoot == axJobType.Schedule)
					configJob = new axSvcScheduleConfig(info, context);
				
				m_arrJobConfigs.Add(configJob);
			}
		}

		/// <summary>
		/// Get the object data
		/// </summary>
		/// <param name="info"></param>
		/// <param name="context"></param>
		public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			// Both writing and reading step the same static counter, so the job order and the
			// number of steps must match on both sides.
			axSvcConfigFile.ResetObjCount();

			int nLength = m_arrJobConfigs.Count;
			info.AddValue("m_strSvcVersion", axSvcConfigFile.CurrentVersion);
			info.AddValue("m_nSvcCount", nLength);
			for (int ii=0; ii<nLength; ii++)
			{
				axSvcConfigFile.IncObjCount();
				axSvcJobConfig configJob = (axSvcJobConfig)m_arrJobConfigs[ii];
				info.AddValue("m_enJobTypeRoot" + axSvcConfigFile.GetObjCount(), (int)configJob.JobType);
				configJob.GetObjectData(info, context);
			}
		}

		/// <summary>
		/// File Name property
		/// </summary>
		public string FileName
		{
			get
			{
				return m_strFileName;
			}
			set
			{
				m_strFileName = value;
			}
		}

		/// <summary>
		/// Get enumerator
		/// </summary>
		/// <returns></returns>
		public IEnumerator GetEnumerator()
		{
			return m_arrJobConfigs.GetEnumerator();
		}

		/// <summary>
		/// Copy to converter
		/// </summary>
		public void CopyToConverter()
		{
			// Keeps the trigger-job drop-down in step with the job list; every change below calls
			// this.
			axJobNameConverter.m_arrJobNames.Clear();
			foreach (axSvcJobConfig configJob in m_arrJobConfigs)
			{
				axJobNameConverter.m_arrJobNames.Add(configJob.ToString());
			}
		}

		/// <summary>
		/// Add job config
		/// </summary>
		/// <param name="configJob"></param>
		public void Add(axSvcJobConfig configJob)
		{
			m_arrJobConfigs.Add(configJob);
			CopyToConverter();
		}

		/// <summary>
		/// Remove config job
		/// </summary>
		/// <param name="configJob"></param>
		public void Remove(axSvcJobConfig configJob)
		{
			m_arrJobConfigs.Remove(configJob);
			CopyToConverter();
		}

		/// <summary>
		/// Clear the job configs
		/// </summary>
		public void Clear()
		{
			m_arrJobConfigs.Clear();
			CopyToConverter();
		}

	}
}
