using System.ComponentModel;
using System.Diagnostics;
using System.ServiceProcess;
using System.IO;

namespace xtransvc
{
	public class axTranSvc : System.ServiceProcess.ServiceBase
	{
		private System.Timers.Timer m_Timer;
		private System.Threading.Thread m_thMain;
		private System.ComponentModel.Container components = null;

		public axTranSvc()
		{
			InitializeComponent();
		}

		// The main entry point for the process
		static void Main()
		{
			System.ServiceProcess.ServiceBase[] ServicesToRun;
	
			ServicesToRun = new System.ServiceProcess.ServiceBase[] 
				{ new axTranSvc() };

			System.ServiceProcess.ServiceBase.Run(ServicesToRun);
		}

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			// 
			// axTranSvc
			// 
			m_Timer = new System.Timers.Timer();
			((System.ComponentModel.ISupportInitialize)(m_Timer)).BeginInit();
			
			m_Timer.Enabled = true;
			ServiceName = "Extreme Translator";
			((System.ComponentModel.ISupportInitialize)(m_Timer)).EndInit();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
	

		/// <summary>
		/// Set things in motion so your service can do its work.
		/// </summary>
		protected override void OnStart(string[] args)
		{
			// The service's own folder, not the system folder a service starts in: the install
			// folder, or under mono-service the -d: folder; the jobs' relative paths need it too.
			Directory.SetCurrentDirectory(System.AppDomain.CurrentDomain.BaseDirectory);
			// The configuration file is resolved from the process current directory at start.
			axKernelJob objKernelJob = new axKernelJob();
			objKernelJob.LocalDir = Directory.GetCurrentDirectory();
			objKernelJob.SvcConfigFile = objKernelJob.LocalDir + "\\xtran.xts";
			objKernelJob.EventLog = this.EventLog;

			m_thMain = new System.Threading.Thread(
				new System.Threading.ThreadStart(objKernelJob.Run));
			// Background, so the thread does not keep the process alive once the service stops.
			m_thMain.IsBackground = true;
			m_thMain.Start();
		}

		/// <summary>
		/// Stop this service.
		/// </summary>
		protected override void OnStop()
		{
			// Abort is swallowed by Run's ThreadAbortException catch, after which Run disposes the
			// timers; the sleep gives that a moment to finish.
			m_thMain.Abort();
			System.Threading.Thread.Sleep(1000);
		}
	}
}
