using System.Threading.Tasks;

namespace Saas.Replenishment.Services
{
    /// <summary>
    /// 补充值: fills the values an entity lacks and returns it.
    /// </summary>
    public interface ISaasReplenishService
    {
        T Replenish<T>(T entity);
    }

    /// <summary>
    /// 补充值(异步)
    /// </summary>
    public interface IReplenish
    {
        Task<T> ReplenishAsync<T>(T entity);
    }

    /// <summary>
    /// Fills nothing and returns what it was given.
    /// </summary>
    public class NullSaasReplenishService : ISaasReplenishService, IReplenish
    {
        public static NullSaasReplenishService Instance { get; } = new NullSaasReplenishService();

        public T Replenish<T>(T entity)
        {
            return entity;
        }

        public Task<T> ReplenishAsync<T>(T entity)
        {
            return Task.FromResult(entity);
        }
    }
}
