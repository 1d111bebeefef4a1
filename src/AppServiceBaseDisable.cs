/*
 * Adds batch enabling and disabling to the CRUD service for entities that implement IHasDisabled.
 * BatchSetDisabledAsync checks the caller's batch-disable permission and then walks the requested
 * ids in order. For each id it loads the entity through the Dapper repository, lets the
 * overridable CheckBeforeSetDisableAsync hook veto it, and hands the change to the domain service.
 * Errors are wrapped twice: once with the failing id, then once as a user-facing message.
 */
using Abp.Application.Services.Dto;
using Abp.Domain.Entities;
using Abp.Domain.Uow;
using Abp.UI;
using Mirero.Saas.Application.Dtos;
using Saas.Dapper.Repositories;
using Saas.Entities;
using Saas.Domain.Authorization;
using Saas.Domain.Services;
using System;
using System.Threading.Tasks;

namespace Saas.Application.Services
{
    public abstract class AppServiceBaseDisable<TEntity, TEntityDo, TEntityDto, TPrimaryKey, TCreateInputDto, TUpdateInputDto, TGetAllInput> : CrudAppService<TEntity, TEntityDo, TEntityDto, TPrimaryKey, TCreateInputDto, TUpdateInputDto, TGetAllInput>, IAppServiceBaseDisable<TEntity, TEntityDo, TEntityDto, TPrimaryKey, TCreateInputDto, TUpdateInputDto, TGetAllInput>
        where TEntity : class, IEntity<TPrimaryKey>, IHasDisabled
        where TEntityDo : class, IEntity<TPrimaryKey>
        where TEntityDto : class, IEntityDto<TPrimaryKey>
        where TCreateInputDto : class
        where TUpdateInputDto : class, IEntityDto<TPrimaryKey>
    {
        /// <summary>
        /// Both dependencies are also passed to the base constructor; this class keeps its own
        /// references so the batch method can read through the repository and write through the
        /// domain service.
        /// </summary>
        private readonly IDapperBaseSelect<TEntity, TPrimaryKey> _dapperRepository;
        private readonly IDomainServiceDisabled<TEntity, TEntityDo, TPrimaryKey> _managerment;

        protected AppServiceBaseDisable(
            IDomainServiceDisabled<TEntity, TEntityDo, TPrimaryKey> managerment,
            IDapperBaseSelect<TEntity, TPrimaryKey> dapperRepository)
            : base(managerment, dapperRepository)
        {
            _dapperRepository = dapperRepository;
            _managerment = managerment;
        }
        /// <summary>
        /// 批量禁用\启用
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        public virtual async Task BatchSetDisabledAsync(DisabedListKeyDto<TPrimaryKey> input)
        {
            // The permission check runs before any id is read, so a caller without this right
            // changes nothing.
            CheckChildPermission(SaaChildPersEnum.BatchSetDisabledState);
            try
            {
                // The loop stops at the first failing id; ids handled earlier have already been
                // sent to SetDisabledAsync and are not reverted by this method.
                foreach (var id in input.Ids) {
                    try
                    {
                        var entity = await _dapperRepository.GetAsync(id);
                        if (entity == null)
                            throw new UserFriendlyException(string.Format("找不到该对象Id:{0}", id));
                        // When the hook returns false, the id is skipped silently and the loop
                        // moves on to the next one.
                        if (CheckBeforeSetDisableAsync(entity))
                            await _managerment.SetDisabledAsync(id, input.IsDisabled);
                    }
                    catch (Exception e)
                    {
                        // Prefixes the failing id, so a missing id 7 reads "[Id:7]找不到该对象Id:7", and
                        // keeps the original exception as the inner exception.
                        throw new Exception(string.Format("[Id:{0}]{1}", id, e.Message), e);
                    }
                }
            }
            catch (Exception e) {
                // This outer wrapper turns any per-id failure into a UserFriendlyException
                // prefixed with "禁\启用失败!".
                throw new UserFriendlyException("禁\\启用失败!" + e.Message, e);
            }
        }
        /// <summary>
        /// 禁用\启用前检查最终实体是否禁止禁用\启用
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        protected virtual bool CheckBeforeSetDisableAsync(TEntity entity)

        {

            // By default nothing is vetoed; derived services override this to refuse particular
            // entities.
            return true;

        }

    }
}
