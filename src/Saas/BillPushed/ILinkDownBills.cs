using System.Collections.Generic;
using System.Threading.Tasks;

namespace Saas.BillPushed
{
    /// <summary>
    /// 下游单据
    /// </summary>
    public interface ILinkDownBills
    {
        /// <summary>
        /// The downstream documents linked to entity.
        /// </summary>
        Task<List<object>> GetDownAssociatedAsync(object entity);
    }

    /// <summary>
    /// Reports no downstream documents.
    /// </summary>
    public class NullLinkDownBills : ILinkDownBills
    {
        public static NullLinkDownBills Instance { get; } = new NullLinkDownBills();

        public Task<List<object>> GetDownAssociatedAsync(object entity)
        {
            return Task.FromResult(new List<object>());
        }
    }
}
