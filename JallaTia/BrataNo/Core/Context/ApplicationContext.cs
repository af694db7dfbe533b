/*
 * Holds a service registry and a session given at construction; outside code can read but not
 * replace them.
 */
using BrataNo.Core.Session;
using BrataNo.Core.Services;


namespace BrataNo.Core.Context 
{
	public class ApplicationContext 
	{
		/// <summary>
		/// Arguments are stored as given, without null checks.
		/// </summary>
		public ApplicationContext(ServiceRegistry serviceRegistry, Session.Session session)
		{
			Services = serviceRegistry;
		    Session = session;

		}

		public ServiceRegistry Services { get; private set; }
	
		public Session.Session Session { get; private set; }
	}
}
