/*
 * Declares a contract requiring entities to expose a readable, writable integer identifier.
 */
namespace Northwind.Data.DataContracts
{
	public interface IEntity
	{
		int Id { get; set; }
	}
}
