/*
 * Extends the approval application service with batch close and reopen, and blocks un-approval of
 * closed documents. BatchSetClosedAsync first checks the BatchSetClosedState child permission,
 * then handles the ids one at a time. Each id is loaded through the Dapper select repository and
 * validated: it must exist, must not already be in the requested state, and must be approved. It
 * then goes through the overridable CheckBeforeSetClosedAsync hook and is handed to the domain
 * service's SetClosedAsync. Errors are tagged with the failing id and rewrapped as an ABP
 * UserFriendlyException. The second class fixes both key types to int.
 */
using Abp.Application.Services.Dto;
using Abp.Domain.Entities;
using Saas.Application.Dtos;
using Saas.Auditing;
using Saas.Dapper.Entities;
using Saas.Dapper.Repositories;
using Saas.Domain.Authorization;
using Saas.Domain.Services;
using Saas.Entities;
using System;
using System.Threading.Tasks;

namespace Saas.Application.Services
{
    /// <summary>
    /// 可业务关闭,可审核的应用服务
    /// 不受管控所以没有创建业务方法
    /// </summary>
    /// <typeparam name="TEntity"></typeparam>
    /// <typeparam name="TPrimaryKey"></typeparam>
    /// <typeparam name="TCreateInputDto"></typeparam>
    /// <typeparam name="TUpdateInputDto"></typeparam>
    public abstract class ApproveWithClosedAppService<TEntity, TEntityDo, TEntityDto, TPrimaryKey, TCreateInputDto, TUpdateInputDto, TEntities, TEntitiesDo, TEntitiesDto, TEntitiesKey, TGetAllInput> : ApproveAppService<TEntity, TEntityDo, TEntityDto, TPrimaryKey, TCreateInputDto, TUpdateInputDto, TEntities, TEntitiesDo, TEntitiesDto, TEntitiesKey, TGetAllInput>,
        IApproveWithClosedAppService<TEntity, TEntityDo, TEntityDto, TPrimaryKey, TCreateInputDto, TUpdateInputDto, TEntities, TEntitiesDo, TEntitiesDto, TEntitiesKey, TGetAllInput>,
        IApproveWithClosedAppService<TPrimaryKey>
        where TEntity : class, IEntity<TPrimaryKey>, ISetCreateApproveState, IApproved, IHasClosed
        where TEntityDo : class, IEntity<TPrimaryKey>, IHasEntities<TEntitiesDo>
        where TEntityDto : class, IEntityDto<TPrimaryKey>, IHasEntities<TEntitiesDto>
        where TCreateInputDto : class
        where TUpdateInputDto : class, IEntityDto<TPrimaryKey>
        where TEntities : class, IEntity<TEntitiesKey>, IIsEntities<TPrimaryKey>
        where TEntitiesDo : class, IEntity<TEntitiesKey>, IIsEntities<TPrimaryKey>
        where TEntitiesDto : class, IEntityDto<TEntitiesKey>
    {
        /// <summary>
        /// Typed as the close-capable domain service so SetClosedAsync can be called; the same
        /// instance is also passed to the base constructor.
        /// </summary>
        private readonly IDomainServiceApproveWithClosed<TEntity, TEntityDo, TPrimaryKey, TEntities, TEntitiesDo, TEntitiesKey> _managerment;
        /// <summary>
        /// This is the same repository the base receives; here it loads each entity before its
        /// closed state changes.
        /// </summary>
        private readonly IDapperBaseSelect<TEntity, TPrimaryKey, TEntities, TEntitiesKey> _dapperRepository;

        protected ApproveWithClosedAppService(
            IDomainServiceApproveWithClosed<TEntity, TEntityDo, TPrimaryKey, TEntities, TEntitiesDo, TEntitiesKey> managerment, IDapperBaseSelect<TEntity, TPrimaryKey, TEntities, TEntitiesKey> dapperRepository) : base(managerment, dapperRepository)

        {
            _managerment = managerment;
            _dapperRepository = dapperRepository;
        }

        /// <summary>
        /// Refuses un-approval of any closed document before the base rules run. Such a document
        /// must be reopened through BatchSetClosedAsync first, which is allowed because it is still
        /// approved.
        /// </summary>
        protected override Task<bool> CheckBeforeUnApprovedAsync(TEntity entity)
        {
            if (entity.IsClosed)
            {
                throw new Exception($"单据已经关闭,不允许反审核.");
            }
            return base.CheckBeforeUnApprovedAsync(entity);
        }

        /// <summary>
        /// 单据关\启
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        public virtual async Task BatchSetClosedAsync(ClosedListKeyDto<TPrimaryKey> input)
        {
            // Runs before any id is read and outside the try, so a denied user changes nothing and
            // the authorization exception is not rewrapped.
            CheckChildPermission(SaaChildPersEnum.BatchSetClosedState);
            try
            {
                // Ids are handled in order, and the first failure ends the loop, so later ids are
                // not attempted. An empty list does nothing.
                foreach (var id in input.Ids)
                {
                    try
                    {
                        var entity = await _dapperRepository.GetAsync(id);
                        if (entity == null)
                        {
                            throw new Exception($"找不到该对象Id:{id}");
                        }
                        // Asking for the state the entity already has is an error, not a silent
                        // no-op; for example, IsClosed true for a document that is already closed.
                        if (entity.IsClosed == input.IsClosed)
                        {
                            throw new Exception($"请勿重复操作！");
                        }
                        // Only approved documents may be closed or reopened.
                        if (entity.State != ApproveState.已审核)
                        {
                            throw new Exception($"单据[{entity.Id}]未审核!");
                        }
                        // Returning false from the hook skips this entity without error, and the
                        // loop moves on to the next id.
                        if (await CheckBeforeSetClosedAsync(entity))
                        {
                            await _managerment.SetClosedAsync(id, input.IsClosed);
                        }
                    }
                    catch (Exception ex)
                    {
                        // Prefixes the id so the caller sees which entry failed. For example, id 5
                        // that is not approved yields "[Id:5]" followed by the inner message.
                        throw new Exception($"[Id:{id}]{ex.Message}", ex);
                    }
                }
            }
            catch (Exception ex)
            {
                // Every per-id failure is rewrapped as a UserFriendlyException, whose message ABP
                // passes to the client, with the id-tagged text appended.
                throw new Abp.UI.UserFriendlyException($"单据业务关\\启失败!{ex.Message}", ex);
            }
        }

        /// <summary>
        /// By default every entity is allowed; an override can add business checks and return false
        /// to skip one.
        /// </summary>
        protected virtual async Task<bool> CheckBeforeSetClosedAsync(TEntity entity)
        {
            return true;
        }
    }

    /// <summary>
    /// A shorthand form that fixes the header key and line key to int and leaves the other type
    /// arguments open.
    /// </summary>
    public abstract class ApproveWithClosedAppService<
        TEntity, TEntityDo, TEntityDto,
        TCreateInputDto, TUpdateInputDto,
        TEntities, TEntitiesDo, TEntitiesDto,
        TGetAllInput>
        :
        ApproveWithClosedAppService<
            TEntity, TEntityDo, TEntityDto,
            int, TCreateInputDto, TUpdateInputDto,
            TEntities, TEntitiesDo, TEntitiesDto,
            int, TGetAllInput>,
        IApproveWithClosedAppService<
            TEntity, TEntityDo, TEntityDto,
            TCreateInputDto, TUpdateInputDto,
            TEntities, TEntitiesDo, TEntitiesDto,
            TGetAllInput>,
        IApproveWithClosedAppService<
            TEntity, TEntityDo, TEntityDto,
            int, TCreateInputDto, TUpdateInputDto,
            TEntities, TEntitiesDo, TEntitiesDto,
            int, TGetAllInput>
        where TEntity : class, IEntity<int>, ISetCreateApproveState, IApproved, IHasClosed
        where TEntityDo : class, IEntity<int>, IHasEntities<TEntitiesDo>
        where TEntityDto : class, IEntityDto<int>, IHasEntities<TEntitiesDto>
        where TCreateInputDto : class
        where TUpdateInputDto : class, IEntityDto<int>
        where TEntities : class, IEntity<int>, IIsEntities<int>
        where TEntitiesDo : class, IEntity<int>, IIsEntities<int>
        where TEntitiesDto : class, IEntityDto<int>
    {
        #region 基础设施
        /// <summary>
        /// Only forwards both dependencies to the general base with int keys.
        /// </summary>
        public ApproveWithClosedAppService(IDomainServiceApproveWithClosed<TEntity, TEntityDo, int
            , TEntities, TEntitiesDo, int> managerment,
            IDapperBaseSelect<TEntity, int, TEntities, int> dapperRepository)
            : base(managerment, dapperRepository)
        {
        }
        #endregion
    }
}
