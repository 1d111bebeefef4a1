/*
 * Adds CRUD base services for master entities that own a list of detail entities, with one class
 * that fixes both key types to int and forwards to the general one. The general class follows the
 * same write path as the single-entity version: permission check, map input to the domain object,
 * replenish, save through the domain service, map back to a DTO. It reads through a repository
 * typed on both the master and the detail entity, which is also handed to the base query class.
 * Batch deletion loads each master entity so a hook can veto it before deletion by key.
 */
using Abp.Application.Services.Dto;
using Abp.Domain.Entities;
using Saas.Application.Dtos;
using Saas.Dapper.Entities;
using Saas.Domain.Services;
using System;
using System.Threading.Tasks;
using Saas.Dapper.Repositories;
using Saas.Domain.Authorization;
using Saas.Replenishment.Services;
using Abp.UI;

namespace Saas.Application.Services
{
    /// <summary>
    /// Shortcut for int-keyed masters and details; TEntities must implement IIsEntities&lt;int&gt;,
    /// matching the master key type.
    /// </summary>
    public abstract class CrudAppService<TEntity, TEntityDo, TEntityDto, TCreateInputDto, TUpdateInputDto, TEntities, TEntitiesDo, TEntitiesDto, TGetAllInput> :
        CrudAppService<TEntity, TEntityDo, TEntityDto, int, TCreateInputDto, TUpdateInputDto, TEntities, TEntitiesDo, TEntitiesDto, int, TGetAllInput>,
        ICrudAppService<TEntity, TEntityDo, TEntityDto, TCreateInputDto, TUpdateInputDto, TEntities, TEntitiesDo, TEntitiesDto, TGetAllInput>
        where TEntity : class, IEntity<int>
        where TEntityDo : class, IEntity<int>
        where TEntityDto : class, IEntityDto<int>, IHasEntities<TEntitiesDto>
        where TCreateInputDto : class
        where TUpdateInputDto : class, IEntityDto<int>
        where TEntities : class, IEntity<int>, IIsEntities<int>
        where TEntitiesDo : class, IEntity<int>
        where TEntitiesDto : class, IEntityDto<int>
    {
        /// <summary>
        /// Only forwards both dependencies to the general class and adds no behavior.
        /// </summary>
        protected CrudAppService(ICudDomainService<TEntityDo, int> managerment, IDapperBaseSelect<TEntity, int, TEntities, int> dapperRepository) : base(managerment, dapperRepository)
        {
        }
    }

    public abstract class CrudAppService<TEntity, TEntityDo, TEntityDto, TPrimaryKey, TCreateInputDto, TUpdateInputDto, TEntities, TEntitiesDo, TEntitiesDto, TEntitiesKey, TGetAllInput> :
        AppServiceBaseSelect<TEntity, TEntityDo, TEntityDto, TPrimaryKey, TCreateInputDto, TUpdateInputDto, TEntities, TEntitiesDo, TEntitiesDto, TEntitiesKey, TGetAllInput>,
        ICrudAppService<TEntity, TEntityDo, TEntityDto, TPrimaryKey, TCreateInputDto, TUpdateInputDto, TEntities, TEntitiesDo, TEntitiesDto, TEntitiesKey, TGetAllInput>
        where TEntity : class, IEntity<TPrimaryKey>
        where TEntityDo : class, IEntity<TPrimaryKey>
        where TEntityDto : class, IEntityDto<TPrimaryKey>, IHasEntities<TEntitiesDto>
        where TCreateInputDto : class
        where TUpdateInputDto : class, IEntityDto<TPrimaryKey>
        where TEntities : class, IEntity<TEntitiesKey>, IIsEntities<TPrimaryKey>
        where TEntitiesDo : class, IEntity<TEntitiesKey>
        where TEntitiesDto : class, IEntityDto<TEntitiesKey>
    {
        /// <summary>
        /// Set to the null replenisher in the constructor and can be replaced later through the
        /// public setter.
        /// </summary>
        public ISaasReplenishService SaasReplenish { get; set; }

        /// <summary>
        /// Typed on both master and detail; this class uses it only to load the master before
        /// deletion.
        /// </summary>
        private readonly IDapperBaseSelect<TEntity, TPrimaryKey, TEntities, TEntitiesKey> _dapperRepository;
        private readonly ICudDomainService<TEntityDo, TPrimaryKey> _managerment;


        public CrudAppService(ICudDomainService<TEntityDo, TPrimaryKey> managerment, IDapperBaseSelect<TEntity, TPrimaryKey, TEntities, TEntitiesKey> dapperRepository) : base(dapperRepository)
        {
            SaasReplenish = NullSaasReplenishService.Instance;
            _managerment = managerment;
            _dapperRepository = dapperRepository;
        }

        /// <summary>
        /// 批量删除
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        public virtual async Task BatchDeleteAsync(ListKeyDto<TPrimaryKey> input)
        {
            // Checked before the try, so a denied permission is not replaced by the delete-failed
            // message.
            CheckChildPermission(SaaChildPersEnum.Delete);
            try
            {
                // Keys are processed in order; the first failing key stops the loop, and keys
                // before it were already sent to DeleteAsync.
                foreach (var key in input.Ids)
                {
                    try
                    {
                        var entity = await _dapperRepository.GetAsync(key);
                        if (await CheckBeforeDeletingAsync(entity))
                        {
                            // Deletion is by key only; the loaded entity serves just the hook.
                            await _managerment.DeleteAsync(key);
                        }

                    }
                    catch (Exception ex)
                    {
                        // Tags the message with the failing key, e.g. "[Id:12]" followed by the
                        // original text, and keeps the original as inner exception.
                        throw new Exception($"[Id:{key}]{ex.Message}", ex);
                    }
                }
            }
            catch (Exception exception)
            {
                // Wraps every failure, including the tagged one, into one fixed user-facing
                // message; the cause stays in the inner exception.
                throw new UserFriendlyException("删除失败!数据已删除或不存在", exception);
            }

        }

        /// <summary>
        /// 检查
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        protected virtual async Task<bool> CheckBeforeDeletingAsync(TEntity entity)
        {
            // Contains no await, so it completes synchronously and by default allows every
            // deletion.
            return true;
        }
        /// <summary>
        /// 创建
        /// </summary>
        /// <param name="inputDto"></param>
        /// <returns></returns>
        public virtual async Task<TEntityDto> CreateAsync(TCreateInputDto inputDto)
        {
            CheckChildPermission(SaaChildPersEnum.Create);
            var entityDo = MapToEntityDo(inputDto);
            // The returned object is discarded, so only changes made on entityDo itself reach the
            // saved object and the output.
            await CheckEntityDoWithValueAsync(entityDo);
            await _managerment.CreateAsync(entityDo);
            // Mapped after CreateAsync so changes the domain service makes to this object are
            // included.
            return MapToEntityDto(entityDo);
        }

        /// <summary>
        /// 更新
        /// </summary>
        /// <param name="inputDto"></param>
        /// <returns></returns>
        public virtual async Task<TEntityDto> UpdateAsync(TUpdateInputDto inputDto)
        {
            CheckChildPermission(SaaChildPersEnum.Update);
            var entityDo = MapToEntityDo(inputDto);
            await CheckEntityDoWithValueAsync(entityDo);
            await _managerment.UpdateAsync(entityDo);
            return MapToEntityDto(entityDo);
        }

        /// <summary>
        /// Unlike the single-entity version, this calls the synchronous Replenish directly, with no
        /// IReplenish cast, and returns its result as the task's value.
        /// </summary>
        protected virtual async Task<TEntityDo> CheckEntityDoWithValueAsync(TEntityDo entityDo)
        {
            return SaasReplenish.Replenish(entityDo);
        }
    }
}
