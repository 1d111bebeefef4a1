/*
 * Adds batch disable and enable to approval application services. There are two variants: one for
 * entities with a single key type, and one that also carries line entities with their own key
 * type. Both check the BatchSetDisabledState child permission, then handle the ids in order. Each
 * id is loaded through the Dapper select repository, passed through the overridable
 * CheckBeforeSetDisableAsync hook, and handed to the domain service's SetDisabledAsync. Unlike
 * closing, no approval-state or repeated-state check is made. Errors are tagged with the failing
 * id and rewrapped as an ABP UserFriendlyException.
 */
using Abp.Application.Services.Dto;
using Abp.Domain.Entities;
using Saas.Auditing;
using Saas.Dapper.Entities;
using Saas.Dapper.Repositories;
using Saas.Domain.Authorization;
using Saas.Domain.Services;
using Saas.Entities;
using System;
using System.Threading.Tasks;
using Mirero.Saas.Application.Dtos;

namespace Saas.Application.Services
{
    /// <summary>
    /// 有审核禁\启操作的功能
    /// </summary>
    /// <typeparam name="TEntity"></typeparam>
    /// <typeparam name="TEntityDo"></typeparam>
    /// <typeparam name="TEntityDto"></typeparam>
    /// <typeparam name="TPrimaryKey"></typeparam>
    /// <typeparam name="TCreateInputDto"></typeparam>
    /// <typeparam name="TUpdateInputDto"></typeparam>
    public abstract class ApproveWithDisabledAppService<TEntity, TEntityDo, TEntityDto, TPrimaryKey, TCreateInputDto, TUpdateInputDto, TGetAllInput> : ApproveAppService<TEntity, TEntityDo, TEntityDto, TPrimaryKey, TCreateInputDto, TUpdateInputDto, TGetAllInput>,
        IApproveWithDisabledAppService<TEntity, TEntityDo, TEntityDto, TPrimaryKey, TCreateInputDto, TUpdateInputDto, TGetAllInput>,
        IApproveWithDisabledAppService<TPrimaryKey>
        where TEntity : class, IEntity<TPrimaryKey>, ISetCreateApproveState, IApproved, IHasDisabled
        where TEntityDo : class, IEntity<TPrimaryKey>
        where TEntityDto : class, IEntityDto<TPrimaryKey>
        where TCreateInputDto : class
        where TUpdateInputDto : class, IEntityDto<TPrimaryKey>
    {
        /// <summary>
        /// Narrow select repository, used here only to load each entity before its disabled state
        /// changes; the base receives the same instance.
        /// </summary>
        private readonly IDapperBaseSelect<TEntity, TPrimaryKey> _dapperRepository;
        /// <summary>
        /// Typed as the disable-capable domain service so SetDisabledAsync can be called.
        /// </summary>
        private readonly IDomainServiceApproveWithDisabled<TEntity, TEntityDo, TPrimaryKey> _managerment;

        public ApproveWithDisabledAppService(IDomainServiceApproveWithDisabled<TEntity, TEntityDo, TPrimaryKey> managerment, IDapperBaseSelect<TEntity, TPrimaryKey> dapperRepository) : base(managerment, dapperRepository)
        {
            _managerment = managerment;
            _dapperRepository = dapperRepository;
        }

        /// <summary>
        /// 禁\启用
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        public virtual async Task BatchSetDisabledAsync(DisabedListKeyDto<TPrimaryKey> input)
        {
            // Authorization comes before any lookup and sits outside the try, so a denial
            // propagates without being rewrapped.
            CheckChildPermission(SaaChildPersEnum.BatchSetDisabledState);
            try
            {
                // The first failing id ends the batch and later ids are not attempted; an empty
                // list does nothing.
                foreach (var id in input.Ids)
                {
                    try
                    {
                        var entity = await _dapperRepository.GetAsync(id);
                        if (entity == null)
                        {
                            // Although this is already user-friendly, the catch below wraps it in
                            // a plain Exception, and the outer catch wraps it again.
                            throw new Abp.UI.UserFriendlyException($"找不到该对象Id:{id}");
                        }
                        // The hook is synchronous; returning false skips this entity without
                        // error, and the loop continues.
                        if (CheckBeforeSetDisableAsync(entity))
                        {
                            await _managerment.SetDisabledAsync(id, input.IsDisabled);
                        }
                    }
                    catch (Exception ex)
                    {
                        // For example, a missing id 7 becomes "[Id:7]" plus the not-found message,
                        // and the outer catch then adds its own prefix.
                        throw new Exception($"[Id:{id}]{ex.Message}", ex);
                    }
                }
            }
            catch (Exception ex)
            {
                // Rewrapping turns every per-id failure into a UserFriendlyException, so ABP
                // returns the message to the client.
                throw new Abp.UI.UserFriendlyException($"禁\\启用失败!{ex.Message}", ex);
            }
        }

        /// <summary>
        /// By default every entity is allowed; an override can return false to leave a particular
        /// entity unchanged.
        /// </summary>
        protected virtual bool CheckBeforeSetDisableAsync(TEntity entity)
        {
            return true;
        }
    }

    /// <summary>
    /// 具有审核禁\启用的功能
    /// </summary>
    /// <typeparam name="TEntity"></typeparam>
    /// <typeparam name="TPrimaryKey"></typeparam>
    public abstract class ApproveWithDisabledAppService<TEntity, TEntityDo, TEntityDto, TPrimaryKey, TCreateInputDto, TUpdateInputDto, TEntities, TEntitiesDo, TEntitiesDto, TEntitiesKey, TGetAllInput> : ApproveAppService<TEntity, TEntityDo, TEntityDto, TPrimaryKey, TCreateInputDto, TUpdateInputDto, TEntities, TEntitiesDo, TEntitiesDto, TEntitiesKey, TGetAllInput>,
        IApproveWithDisabledAppService<TPrimaryKey>
        where TEntity : class, IEntity<TPrimaryKey>, ISetCreateApproveState, IApproved, IHasDisabled
        where TEntityDo : class, IEntity<TPrimaryKey>, IHasEntities<TEntitiesDo>
        where TEntityDto : class, IEntityDto<TPrimaryKey>, IHasEntities<TEntitiesDto>
        where TCreateInputDto : class
        where TUpdateInputDto : class, IEntityDto<TPrimaryKey>
        where TEntities : class, IEntity<TEntitiesKey>, IIsEntities<TPrimaryKey>
        where TEntitiesDo : class, IEntity<TEntitiesKey>, IIsEntities<TPrimaryKey>
        where TEntitiesDto : class, IEntityDto<TEntitiesKey>
    {
        /// <summary>
        /// Repository typed with the line-entity parameters; here it only loads the header entity
        /// by id.
        /// </summary>
        private readonly IDapperBaseSelect<TEntity, TPrimaryKey, TEntities, TEntitiesKey> _dapperRepository;
        /// <summary>
        /// Disable-capable domain service typed with the line-entity parameters, giving access to
        /// SetDisabledAsync.
        /// </summary>
        private readonly IDomainServiceApproveWithDisabled<TEntity, TEntityDo, TPrimaryKey, TEntities, TEntitiesDo, TEntitiesKey> _managerment;

        /// <summary>
        /// Both dependencies go to the base approval service and are also kept in these fields.
        /// </summary>
        public ApproveWithDisabledAppService(IDomainServiceApproveWithDisabled<TEntity, TEntityDo, TPrimaryKey, TEntities, TEntitiesDo, TEntitiesKey> managerment, IDapperBaseSelect<TEntity, TPrimaryKey, TEntities, TEntitiesKey> dapperRepository) : base(managerment, dapperRepository)
        {
            _managerment = managerment;
            _dapperRepository = dapperRepository;
        }

        /// <summary>
        /// 禁\启用
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        public virtual async Task BatchSetDisabledAsync(DisabedListKeyDto<TPrimaryKey> input)
        {
            // Same flow as the single-key variant: the permission check runs first and outside the
            // try.
            CheckChildPermission(SaaChildPersEnum.BatchSetDisabledState);
            try
            {
                // Ids are processed in order; the first failure stops the batch, and an empty list
                // does nothing.
                foreach (var id in input.Ids)
                {
                    try
                    {
                        var entity = await _dapperRepository.GetAsync(id);
                        if (entity == null)
                        {
                            // A missing header is reported with its id and then wrapped twice by
                            // the catches below.
                            throw new Abp.UI.UserFriendlyException($"找不到该对象Id:{id}");
                        }
                        // Returning false skips this id silently; the remaining ids are still
                        // processed.
                        if (CheckBeforeSetDisableAsync(entity))
                        {
                            await _managerment.SetDisabledAsync(id, input.IsDisabled);
                        }
                    }
                    catch (Exception ex)
                    {
                        // Tags the message with the failing id, for example "[Id:7]" followed by
                        // the inner text.
                        throw new Exception($"[Id:{id}]{ex.Message}", ex);
                    }
                }
            }
            catch (Exception ex)
            {
                // Surfaces any per-id failure to the client as a UserFriendlyException with the
                // tagged message appended.
                throw new Abp.UI.UserFriendlyException($"禁\\启用失败!{ex.Message}", ex);
            }
        }

        /// <summary>
        /// By default every entity is allowed; derived services override this to veto disabling or
        /// enabling.
        /// </summary>
        protected virtual bool CheckBeforeSetDisableAsync(TEntity entity)
        {
            return true;
        }
    }
}
