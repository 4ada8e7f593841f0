using System;
using System.Collections.Generic;

namespace Telsarel.Interface.WMC.Infrastructure
{
	/// <summary>
	/// The ServiceProvider contains all services of WMC-UI and the add-on interface.
	/// It is a static class; services are registered and retrieved through its static methods.
	///
	/// Services:
	/// 1. WMC_UI.exe registers the service(s)
	/// 2. other WMC processes register/listen/initialize
	/// 3. Client receives interface to any service registered and can thus communicate.
	/// </summary>
	public static class ServiceProvider
	{
		#region Attributes

		private static readonly object SyncRoot = new object ();

		/// <summary>
		/// Services which are registered currently
		/// </summary>
		private static volatile Dictionary<Type, object> _services;

		#endregion

		#region Properties

		/// <summary>
		/// Gets the lazily created dictionary of registered services
		/// </summary>
		private static Dictionary<Type, object> Services
		{
			// Double-checked creation. The unlocked null test keeps later reads lock-free, and the
			// second test under the lock stops two threads from each creating a dictionary.
			// Volatile makes the new dictionary visible to other threads.
			get
			{
				if ( _services == null )
				{
					lock ( SyncRoot )
					{
						if ( _services == null )
						{
							_services = new Dictionary<Type, object> ();
						}
					}
				}

				return _services;
			}
		}

		#endregion

		#region Methods

		/// <summary>
		/// Registers a service for a certain interface. Usually used by WMC_UI.exe only.
		/// </summary>
		/// <param name="type">Type of the registered service</param>
		/// <param name="service">The service itself</param>
		public static void RegisterService ( Type type, object service )
		{
			lock ( SyncRoot )
			{
				// A second registration for a type already present is silently ignored, so the
				// first registered service stays.
				if ( !Services.ContainsKey ( type ) )
				{
					Services.Add ( type, service );
				}
			}
		}

		/// <summary>
		/// Retrieves the given service
		/// </summary>
		/// <typeparam name="T">Type of the service interface</typeparam>
		/// <returns>Instance to the service provider</returns>
		public static T GetService<T> () where T : IService
		{
			lock ( SyncRoot )
			{
				// Throws KeyNotFoundException when T was never registered, unlike the Type
				// overload, which returns null.
				return ( T ) Services[typeof ( T )];
			}
		}

		/// <summary>
		/// Retrieves the given service
		/// </summary>
		/// <param name="serviceType">Desired interface</param>
		/// <returns>Instance to the service provider</returns>
		public static object GetService ( Type serviceType )
		{
			lock ( SyncRoot )
			{
				if ( !Services.ContainsKey ( serviceType ) )
				{
					return null;
				}

				return Services[serviceType];
			}
		}

		#endregion
	}
}
