namespace EvnoTor.Routes.Mobile.Repositories
{
    using System.Threading.Tasks;

    /// <summary>
    /// Saves a model on the service with the session token; the result reports success.
    /// </summary>
    public interface IRepository<T>
    {
        Task<bool> AddOrUpdate(T model, string token);
    }
}
