using System;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;
using BrataNo.Core.Common.Wrapper.DataRequest;
using BrataNo.Core.Configuration;
using BrataNo.Core.Logger;
using StreamingCore;
using Utilities.Http;

namespace BrataNo.Core.Services.ComService
{
	/// <summary>
	/// Streaming launch through the Cloudpaging Player's StreamingCore COM objects: device info,
	/// dependencies, the main token, then the main application added and started.
	/// </summary>
	public class JukeboxComService : BaseService, IComService
	{
		#region Fields

		/// <summary>
		/// How long the client is given to reach ApplicationsInitialized.
		/// </summary>
		private static readonly TimeSpan InitialisationTimeout = TimeSpan.FromSeconds(60);

		private HubHttpClient m_hubClient;

		#endregion Fields

		#region Events

		public event EventHandler MainApplicationAdded;
		public event EventHandler MachineInfoGathered;
		public event EventHandler DependenciesLaunched;
		public event EventHandler TokenFileDownloaded;
		public event EventHandler LaunchError;

		#endregion Events

		#region Constructor

		public JukeboxComService(ConfigurationBuilder configuration, ILogger logger)
		{
			Configuration = configuration;
			Logger = logger;
			m_hubClient = new HubHttpClient(configuration, logger);
		}

		#endregion Constructor

		#region Properties

		protected ConfigurationBuilder Configuration { get; private set; }

		protected ILogger Logger { get; private set; }

		#endregion Properties

		#region Methods

		public void InitialiseService()
		{
		}

		public void DisposeService()
		{
		}

		/// <summary>
		/// Runs off the caller's thread; every step is reported through its event and any failure
		/// through LaunchError.
		/// </summary>
		public void ExecuteCloudpagingLaunchRequest(JsonVirtualLaunchRequest request)
		{
			Task.Run(async () =>
			{
				try
				{
					Logger.LogInformation(this, "Executing Cloudpaging launch request.");
					var deviceInfo = new Utilities.MachineInfo.MachineInfo(Logger).GatherMachineInfo();
					AlertSimpleEvent(MachineInfoGathered);

					var client = (IStreamingClient)Microsoft.VisualBasic.Interaction.CreateObject(ProgIds.StreamingClient);
					var application = (IStreamingApplication)Microsoft.VisualBasic.Interaction.CreateObject(ProgIds.StreamingApplication);
					InitialiseClient(client, application);

					var parameters = request.RequestBody.Parameters;
					if (parameters.Dependencies != null)
					{
						foreach (var dependency in parameters.Dependencies)
						{
							Logger.LogInformation(this, "Launching dependency " + dependency.ApplicationGuid);
							var dependencyToken = await DownloadToken(dependency.LaunchUrl, dependency.LaunchData, deviceInfo);
							AddAndStart(application, dependencyToken);
						}
					}
					AlertSimpleEvent(DependenciesLaunched);

					var token = await DownloadToken(parameters.LaunchUrl, parameters.LaunchData, deviceInfo);
					AlertSimpleEvent(TokenFileDownloaded);

					AddAndStart(application, token);
					Logger.LogInformation(this, "Main application added and started.");
					AlertSimpleEvent(MainApplicationAdded);
				}
				catch (Exception ex)
				{
					Logger.LogException(this, "Exception caught while executing Cloudpaging launch request.", ex);
					AlertSimpleEvent(LaunchError);
				}
			});
		}

		/// <summary>
		/// Initialises the client for this process and waits until its applications are initialised.
		/// </summary>
		private void InitialiseClient(IStreamingClient client, IStreamingApplication application)
		{
			var processId = Process.GetCurrentProcess().Id;
			client.Initialize(processId);
			application.Initialize(processId);

			var watch = Stopwatch.StartNew();
			while (client.GetStatus() != StreamingCoreStatus.ApplicationsInitialized)
			{
				if (watch.Elapsed > InitialisationTimeout)
				{
					throw new TimeoutException("StreamingCore client did not initialise its applications.");
				}

				switch (client.GetStatus())
				{
					case StreamingCoreStatus.ClientNotInitialized:
						client.InitClient();
						break;
					case StreamingCoreStatus.ClientInitialized:
						client.InitApplications();
						break;
					default:
						Thread.Sleep(100);
						break;
				}
			}
		}

		private async Task<string> DownloadToken(string launchUrl, JsonLaunchData launchData, JsonDeviceInfo deviceInfo)
		{
			var response = await m_hubClient.DownloadTokenFile(launchUrl, launchData, deviceInfo);
			if (response == null || string.IsNullOrEmpty(response.TokenFilePath))
			{
				throw new InvalidOperationException("Failed to download token file from " + launchUrl);
			}
			return response.TokenFilePath;
		}

		private void AddAndStart(IStreamingApplication application, string tokenFilePath)
		{
			string applicationName;
			var applicationId = application.AddApplication(tokenFilePath, false, out applicationName);
			Logger.LogInformation(this, "Added application " + applicationName + " (" + applicationId + ").");
			application.StartApplication(applicationId);
		}

		protected void AlertSimpleEvent(EventHandler handler)
		{
			if (handler != null)
			{
				handler(this, EventArgs.Empty);
			}
		}

		#endregion Methods
	}
}
