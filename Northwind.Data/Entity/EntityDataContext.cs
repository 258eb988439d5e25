using System;
using System.Data.EntityClient;
using System.Data.Objects;

namespace Northwind.Data.Entity
{
	public class EntityDataContext : ObjectContext
	{
		private ObjectSet<Employee> _Employees;

		/// <summary>
		/// Private so that every instance is built through Create, which assembles the entity
		/// connection string.
		/// </summary>
		private EntityDataContext(string connectionString) :
			base(connectionString)
		{
			//Initialaze the Employee table
			_Employees = CreateObjectSet<Employee>();

			//Enable proxy creation bacause this is used to load the
			//changes into the database in the SaveChanges() method
			ContextOptions.ProxyCreationEnabled = true;

			//Enable lazy loading
			ContextOptions.LazyLoadingEnabled = true;
		}

		public ObjectSet<Employee> Employees
		{
			get { return _Employees; }
		}

		/// <summary>
		/// Static method that creates a new data context
		/// </summary>
		/// <returns>The new data context</returns>
		public static EntityDataContext Create()
		{
			//Set the resource locations, this defines where to look for the
			//csdl, ssld and msl files
			string resources = "res://*/Entity.Northwind.csdl|" +
				"res://*/Entity.Northwind.ssdl|" +
				"res://*/Entity.Northwind.msl";

			//Set the provider to use. This will be a SQL connection
			string provider = "System.Data.SqlClient";

			//Get the connection string
			string connection = string.Empty;
			// Fails early with the resource message instead of passing an empty or blank provider
			// connection string on to the provider.
			if (string.IsNullOrWhiteSpace(connection))
				throw new NotImplementedException(Properties.Resources.ConnectionStringNotSet);

			// Combines the metadata locations, provider name and provider connection string into
			// one entity connection string.
			EntityConnectionStringBuilder builder =
				new EntityConnectionStringBuilder();
			builder.Metadata = resources;
			builder.Provider = provider;
			builder.ProviderConnectionString = connection;

			return new EntityDataContext(builder.ToString());
		}
	}
}
