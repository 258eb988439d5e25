/*
 * Stores a factory from which derived business objects create their data access objects.
 */
using Northwind.Business.DataInterfaces;

namespace Northwind.Business
{
    public abstract class BaseBO
    {
        protected IDaoFactory daoFactory;

        public BaseBO(IDaoFactory factory)
        {
            daoFactory = factory;
        }
    }
}
