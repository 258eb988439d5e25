using System;
using System.Data.Objects;
using System.Linq;
using Northwind.Data.Entity;

namespace Northwind.Data
{
	/// <summary>
	/// Wraps one EntityDataContext per instance; callers must dispose it to release the underlying
	/// context.
	/// </summary>
	public class DataContext : IDisposable
	{
		private EntityDataContext _DataContext;
		private bool _Disposed = false;

		public DataContext()
			: base()
		{
			_DataContext = EntityDataContext.Create();
		}

		#region Query Methods
		/// <summary>
		/// Exposes the live object set, so queries run against the wrapped context and fail once it
		/// is disposed.
		/// </summary>
		public IQueryable<Employee> Employees
		{
			get
			{
				if (Disposed)
					ThrowObjectDisposedException();
				return _DataContext.Employees;
			}
		}

		#endregion

		#region Insert Methods
		public void AddEmployee(Employee entity)
		{
			if (Disposed)
				ThrowObjectDisposedException();
			// The entity is only tracked here; the insert reaches the database on SaveChanges.
			_DataContext.Employees.AddObject(entity);
		}

		#endregion

		#region Delete Methods

		/// <summary>
		/// Marks the entity for deletion; nothing is removed until SaveChanges is called.
		/// </summary>
		public void DeleteObject(Object entity)
		{
			if (Disposed)
				ThrowObjectDisposedException();
			_DataContext.DeleteObject(entity);
		}

		#endregion

		#region Disposal


		private static void ThrowObjectDisposedException()
		{
			throw new ObjectDisposedException("The data context has been disposed.");
		}

		public void SaveChanges()
		{
			if (Disposed)
				ThrowObjectDisposedException();
			_DataContext.SaveChanges();
		}





		public bool Disposed
		{
			get { return _Disposed; }
		}

		/// <summary>
		/// Disposes the current object by calling the Dispose(bool) method.
		/// </summary>
		public void Dispose()
		{
			//Calls the Dispose(bool) method and passes true indicating that it is
			//safe to touch other objects - because this object has not been finalized
			//and is still in scope
			Dispose(true);

			//Removes this object from the finalizer queue
			//because the Dispose(bool) method was called manually
			//and the object has already been cleaned up.
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Cleans up resources, including disposing the underlying data context.
		/// </summary>
		/// <param name="disposing">True if called from the Dispose() method and
		/// false if called from the finalizer. When true, it indicates an explicit
		/// cleanup and it is safe to reference other, non-finalized objects.</param>
		protected virtual void Dispose(bool disposing)
		{
			// Repeated calls do nothing after the first, so Dispose can be called more than once.
			if (!Disposed)
			{
				//Check to see if data context is still being referrenced
				if (_DataContext != null)
					_DataContext.Dispose();

				//Indicate that resources have been cleaned up
				_Disposed = true;
			}
		} 
		#endregion
	}
}
