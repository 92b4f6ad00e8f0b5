/*
 * Groups one instance of each repository so a page can reach every data area through one object.
 * The constructor fills all of them from RepositoryFactory, and the private setters keep that set
 * fixed for the object's lifetime.
 */
using EvnoTor.Routes.Mobile.Repositories.Pickings;

namespace EvnoTor.Routes.Mobile.Repositories
{
    public class UnitOfWork
    {
        public IRepositoryPickings Pickings { get; private set; }
        public PlannedRoutes.IRepositoryPlannedRoutes PlannedRoutes { get; private set; }
        public Procedures.IRepositoryProcedures Procedures { get; private set; }
        public User.IRepositoryUser User { get; private set; }
        public Clients.IRepositoryClients Clients { get; private set; }
        public Delivers.IRepositoryDelivers Delivers { get; private set; }
        public Configs.IRepositoryConfigs Configs { get; private set; }

        public PlannedRoutes.IRepositoryOffers Offers { get; private set; }

        /// <summary>
        /// Each UnitOfWork builds its own repositories, yet the user repository reads a
        /// process-wide user, so a login made through one unit is visible to all.
        /// </summary>
        public UnitOfWork()
        {
            Pickings = RepositoryFactory.GetRepositoryPickings();
            PlannedRoutes = RepositoryFactory.GetRepositoryPlannedRoutes();
            Procedures = RepositoryFactory.GetRepositoryProcedures();
            User = RepositoryFactory.GetRepositoryUser();
            Clients = RepositoryFactory.GetRepositoryClients();
            Delivers = RepositoryFactory.GetRepositoryDelivers();
            Configs = RepositoryFactory.getRepositoryConfigs();
            Offers = RepositoryFactory.getRepositoryOffers();
        }
    }
}
