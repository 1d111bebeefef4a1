using System.Threading.Tasks;

namespace Saas.Domain.Services
{
    /// <summary>
    /// 增删改领域服务
    /// </summary>
    public interface ICudDomainService<TEntityDo, TPrimaryKey>
    {
        Task CreateAsync(TEntityDo entityDo);

        Task UpdateAsync(TEntityDo entityDo);

        Task DeleteAsync(TPrimaryKey id);
    }

    /// <summary>
    /// 禁\启用领域服务
    /// </summary>
    public interface IDomainServiceDisabled<TEntity, TEntityDo, TPrimaryKey> : ICudDomainService<TEntityDo, TPrimaryKey>
    {
        Task SetDisabledAsync(TPrimaryKey id, bool isDisabled);
    }

    /// <summary>
    /// 审核领域服务
    /// </summary>
    public interface IDomainServiceApprove<TEntity, TEntityDo, TPrimaryKey> : ICudDomainService<TEntityDo, TPrimaryKey>
    {
        /// <summary>
        /// Approves the record and returns it changed; isLocked tells that the caller holds its lock.
        /// </summary>
        Task<TEntityDo> ApprovedAsync(TPrimaryKey id, bool isLocked);

        /// <summary>
        /// Unapproves the record and returns it changed.
        /// </summary>
        Task<TEntityDo> UnApprovedAsync(TPrimaryKey id, bool isLocked);
    }

    /// <summary>
    /// 审核领域服务[带明细]
    /// </summary>
    public interface IDomainServiceApprove<TEntity, TEntityDo, TPrimaryKey, TEntities, TEntitiesDo, TEntitiesKey> : IDomainServiceApprove<TEntity, TEntityDo, TPrimaryKey>
    {
    }

    /// <summary>
    /// 审核禁\启用领域服务
    /// </summary>
    public interface IDomainServiceApproveWithDisabled<TEntity, TEntityDo, TPrimaryKey> : IDomainServiceApprove<TEntity, TEntityDo, TPrimaryKey>, IDomainServiceDisabled<TEntity, TEntityDo, TPrimaryKey>
    {
    }

    /// <summary>
    /// 审核禁\启用领域服务[带明细]
    /// </summary>
    public interface IDomainServiceApproveWithDisabled<TEntity, TEntityDo, TPrimaryKey, TEntities, TEntitiesDo, TEntitiesKey> : IDomainServiceApprove<TEntity, TEntityDo, TPrimaryKey, TEntities, TEntitiesDo, TEntitiesKey>, IDomainServiceApproveWithDisabled<TEntity, TEntityDo, TPrimaryKey>
    {
    }

    /// <summary>
    /// 审核关\启领域服务[带明细]
    /// </summary>
    public interface IDomainServiceApproveWithClosed<TEntity, TEntityDo, TPrimaryKey, TEntities, TEntitiesDo, TEntitiesKey> : IDomainServiceApprove<TEntity, TEntityDo, TPrimaryKey, TEntities, TEntitiesDo, TEntitiesKey>
    {
        Task SetClosedAsync(TPrimaryKey id, bool isClosed);
    }
}
