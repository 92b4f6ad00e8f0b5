/*
 * Picks the implementation behind each repository interface. Every method builds a new
 * web-service-backed instance, so each call returns a fresh object.
 */
using EvnoTor.Routes.Mobile.WebServiceClient;

namespace EvnoTor.Routes.Mobile.Repositories
{
    public static class RepositoryFactory
    {
        public static Pickings.IRepositoryPickings GetRepositoryPickings() => new Pickings.WebServiceRepositoryPickings();
        public static PlannedRoutes.IRepositoryPlannedRoutes GetRepositoryPlannedRoutes() => new PlannedRoutes.WebServiceRepositoryPlannedRoutes();
        public static Procedures.IRepositoryProcedures GetRepositoryProcedures() => new Procedures.WebServiceRepositoryProcedures();
        public static User.IRepositoryUser GetRepositoryUser() => new User.WebServiceRepositoryUser();
        public static Clients.IRepositoryClients GetRepositoryClients() => new Clients.WebServiceRepositoryClients();
        public static Delivers.IRepositoryDelivers GetRepositoryDelivers() => new Delivers.WebServiceRepositoryDelivers();
        /// <summary>
        /// These two are internal, so only code within this assembly can obtain configs and offers
        /// repositories this way.
        /// </summary>
        internal static Configs.IRepositoryConfigs getRepositoryConfigs() => new Configs.WebServiceRepositoryConfigs();
        internal static PlannedRoutes.IRepositoryOffers getRepositoryOffers() => new PlannedRoutes.WebServiceRepositoryOffers();
    }
}
