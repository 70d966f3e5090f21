/*
 * Describes a translator job for the service: it carries a license key, input, output and map file
 * path, persists them alongside the base job settings, and runs the translation when executed.
 * Serialised keys carry the shared axSvcConfigFile object counter as a suffix, and both the
 * constructor and GetObjectData bump it after their own fields, so objects must be read back in
 * the order they were written.
 */
using System;
using System.Runtime.Serialization;
using System.ComponentModel;

using axTrans.Core;
using axTrans.Map;

namespace axTrans.Service 
{
	/// <summary>
	/// Summary description for axSvcTransJobConfig
	/// </summary>
	[Serializable]
	public class axSvcTransJobConfig: axSvcJobConfig, ISerializable
	{
		private string						m_strLicenseKey;
		private string						m_strInput;
		private string						m_strOutput;
		private string						m_strMapFile;
		
		public axSvcTransJobConfig() : base()
		{
			// Sets the inherited job type to Translator.
			m_enJobType = axJobType.Translator;
		}

		public axSvcTransJobConfig(SerializationInfo info,StreamingContext context): base(info, context)
		{
			// Uses the counter's current value as the key suffix; it must equal the value
			// GetObjectData saw when writing this object.
			m_strLicenseKey = info.GetString("m_strLicenseKey" + axSvcConfigFile.GetObjCount());
			m_strInput = info.GetString("m_strInput" + axSvcConfigFile.GetObjCount());
			m_strOutput = info.GetString("m_strOutput" + axSvcConfigFile.GetObjCount());
			m_strMapFile = info.GetString("m_strMapFile" + axSvcConfigFile.GetObjCount());
			axSvcConfigFile.IncObjCount();
		}

		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			base.GetObjectData(info, context);
			info.AddValue("m_strLicenseKey" + axSvcConfigFile.GetObjCount(), m_strLicenseKey);
			info.AddValue("m_strInput" + axSvcConfigFile.GetObjCount(), m_strInput);
			info.AddValue("m_strOutput" + axSvcConfigFile.GetObjCount(), m_strOutput);
			info.AddValue("m_strMapFile" + axSvcConfigFile.GetObjCount(), m_strMapFile);
			axSvcConfigFile.IncObjCount();
		}

		[Category("Processing"),
		Description("License key to run the map"),
		ReadOnly(false)]
		public string LicenseKey 
		{
			get 
			{
				return m_strLicenseKey;
			}
			set 
			{
				m_strLicenseKey = value;
			}
		}

		[Category("Processing"),
		Description("Input for the map"),
		ReadOnly(false)]
		public string Input 
		{
			get 
			{
				return m_strInput;
			}
			set 
			{
				m_strInput = value;
			}
		}
		
		[Category("Processing"),
		Description("Output of the map"),
		ReadOnly(false)]
		public string Output 
		{
			get 
			{
				return m_strOutput;
			}
			set 
			{
				m_strOutput = value;
			}
		}
		
		[Category("Processing"),
		Description("Map file to run processing"),
		ReadOnly(false)]
		public string MapFile 
		{
			get 
			{
				return m_strMapFile;
			}
			set 
			{
				m_strMapFile = value;
			}
		}

		public override void Execute()
		{
			axInputParams	InParams = new axInputParams();
			InParams.RuntimeMode = axRuntimeMode.Batch;

			// Null or empty settings are left out of the parameters rather than passed as empty
			// strings.
			if((m_strInput != null) && (m_strInput.Length > 0))
				InParams.Add(axTranslatorJob.InputName, m_strInput);
			if((m_strOutput != null) && (m_strOutput.Length > 0))
				InParams.Add(axTranslatorJob.OutputName, m_strOutput);
			if((m_strLicenseKey != null) && (m_strLicenseKey.Length > 0))
				InParams.Add(axTranslatorJob.LicenseName, m_strLicenseKey);

			axMap Map = null;
			try
			{
				// The map is loaded first; the input step then fills an axIDFTable that the output
				// step consumes, so the two Run calls must stay in this order.
				Map = axMapFile.Load(m_strMapFile, true);
				axTranslatorJob TheJob = new axTranslatorJob();
				axIDFTable Source = TheJob.RunInput(InParams, Map);
				TheJob.RunOutput(InParams, Map, Source);
			}
			catch(Exception ex)
			{
				throw ex;
			}
		}
	}
}
