/*
 * Provides a generic base for application services that create, update and batch-delete one kind
 * of entity, taking its read side from AppServiceBaseSelect, which receives the same Dapper
 * repository. Create and update follow one path: check the child permission, map the input DTO to
 * the domain object, let the replenishment service check or fill values, hand the object to the
 * domain service, then map that same object back to an output DTO. Batch deletion loads each
 * entity through the repository so a hook can veto it before the domain service deletes by key.
 * The interfaces below declare the single-item and paged reads of the query side.
 */
using Abp.Application.Services;
using Abp.Application.Services.Dto;
using Abp.Authorization;
using Abp.Domain.Entities;
using Abp.UI;
using Saas.Application.Dtos;
using Saas.Domain.Authorization;
using Saas.Domain.Services;
using Saas.Dapper.Entities;
using Saas.Dapper.Repositories;
using Saas.Entities;
using Saas.Replenishment.Services;
using System;
using System.Threading.Tasks;

namespace Saas.Application.Services
{
    /// <summary>
    /// 基础应用层服务
    /// </summary>
    /// <typeparam name="TEntity"></typeparam>
    /// <typeparam name="TEntityDo"></typeparam>
    /// <typeparam name="TEntityDto"></typeparam>
    /// <typeparam name="TPrimaryKey"></typeparam>
    /// <typeparam name="TCreateInputDto"></typeparam>
    /// <typeparam name="TUpdateInputDto"></typeparam>
    /// <typeparam name="TGetAllInput"></typeparam>
    public abstract class CrudAppService<TEntity, TEntityDo, TEntityDto, TPrimaryKey, TCreateInputDto, TUpdateInputDto, TGetAllInput> :
        AppServiceBaseSelect<TEntity, TEntityDo, TEntityDto, TPrimaryKey, TCreateInputDto, TUpdateInputDto, TGetAllInput>,
         ICrudAppService<TEntity, TEntityDo, TEntityDto, TPrimaryKey, TCreateInputDto, TUpdateInputDto, TGetAllInput>
        where TEntity : class, IEntity<TPrimaryKey>
        where TEntityDo : class, IEntity<TPrimaryKey>
        where TEntityDto : class, IEntityDto<TPrimaryKey>
        where TCreateInputDto : class
        where TUpdateInputDto : class, IEntityDto<TPrimaryKey>
    {
        /// <summary>
        /// Read-side repository; the same instance is also passed to the base class, and here it is
        /// only used to load each entity before deletion so CheckBeforeDeletingAsync can inspect
        /// it.
        /// </summary>
        private readonly IDapperBaseSelect<TEntity, TPrimaryKey> _dapperRepository;

        /// <summary>
        /// Domain service that carries out every create, update and delete issued by this class.
        /// </summary>
        private readonly ICudDomainService<TEntityDo, TPrimaryKey> _managerment;

        /// <summary>
        /// 补货管理接口
        /// </summary>
        public ISaasReplenishService SaasReplenish { get; set; }

        /// <summary>
        /// SaasReplenish starts as the null replenisher; because the property has a public setter,
        /// a different service can replace it after construction.
        /// </summary>
        public CrudAppService(ICudDomainService<TEntityDo, TPrimaryKey> managerment, IDapperBaseSelect<TEntity, TPrimaryKey> dapperRepository)
            : base(dapperRepository)
        {
            SaasReplenish = NullSaasReplenishService.Instance;
            _managerment = managerment;
            _dapperRepository = dapperRepository;
        }

        /// <summary>
        /// 批量删除数据
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        public virtual async Task BatchDeleteAsync(ListKeyDto<TPrimaryKey> input)
        {
            // Runs outside both try blocks, so a permission failure reaches the caller as is
            // instead of being turned into the generic delete-failed message.
            CheckChildPermission(SaaChildPersEnum.Delete);
            try
            {
                // Ids are handled one at a time in order; an empty list does nothing, and the
                // first failing id ends the loop while ids before it have already been passed to
                // DeleteAsync.
                foreach (var id in input.Ids)
                {
                    try
                    {
                        var entity = await _dapperRepository.GetAsync(id);
                        // When the hook returns false the id is skipped without error and the loop
                        // moves on to the next one.
                        if (await CheckBeforeDeletingAsync(entity))
                        {
                            await _managerment.DeleteAsync(id);
                        }
                    }
                    catch (Exception ex)
                    {
                        // Prefixes the key to the message, e.g. a failure for id 7 with message
                        // "not found" becomes "[Id:7]not found", keeping the original as inner
                        // exception.
                        throw new Exception($"[Id:{id}]{ex.Message}", ex);
                    }
                }
            }
            catch (Exception ex)
            {
                // Every exception from the loop ends up here, including the id-tagged one above
                // and the one thrown when input itself is null, and is shown to the user with one
                // fixed text; the details stay only in the inner exception chain.
                throw new UserFriendlyException("删除失败!数据已删除或不存在", ex);
            }
        }

        /// <summary>
        /// Override point to refuse deletion of a single entity; the default allows every deletion.
        /// </summary>
        protected virtual async Task<bool> CheckBeforeDeletingAsync(TEntity entity)
        {
            // Awaits an already completed task only so the method contains an await; it adds no
            // delay.
            await Task.CompletedTask;
            return true;
        }

        /// <summary>
        /// 创建实体
        /// </summary>
        /// <param name="inputDto"></param>
        /// <returns></returns>
        public virtual async Task<TEntityDto> CreateAsync(TCreateInputDto inputDto)
        {
            //验证权限创建新增功能
            CheckChildPermission(SaaChildPersEnum.Create);
            // MapToEntityDo comes from the base mapper chain and produces the domain object that
            // is checked, saved and mapped back.
            var entityDo = MapToEntityDo(inputDto);
            // The task's result is not assigned, so the output DTO is built from entityDo itself;
            // values added by replenishment appear there only if they are set on that same object.
            await CheckEntityDoWithValueAsync(entityDo);
            await _managerment.CreateAsync(entityDo);

            // Mapped after CreateAsync, so any changes the domain service makes to this object are
            // included in the returned DTO.
            return MapToEntityDto(entityDo);
        }

        /// <summary>
        /// 修改数据
        /// </summary>
        /// <param name="inputDto"></param>
        /// <returns></returns>
        public virtual async Task<TEntityDto> UpdateAsync(TUpdateInputDto inputDto)
        {
            //修改权限
            CheckChildPermission(SaaChildPersEnum.Update);
            // The update input carries its key through IEntityDto, and the same map, check, save
            // and map-back order as in CreateAsync is kept.
            var entityDo = MapToEntityDo(inputDto);
            await CheckEntityDoWithValueAsync(entityDo);

            await _managerment.UpdateAsync(entityDo);

            return MapToEntityDto(entityDo);
        }

        /// <summary>
        /// 检查值或补充值
        /// </summary>
        /// <param name="entityDo"></param>
        /// <returns></returns>
        protected virtual async Task<TEntityDo> CheckEntityDoWithValueAsync(TEntityDo entityDo)
        {
            // Casts the service to IReplenish before calling ReplenishAsync; if the assigned
            // service does not implement IReplenish the cast throws InvalidCastException, so
            // create or update fails before anything reaches the domain service.
            return await ((IReplenish)this.SaasReplenish).ReplenishAsync(entityDo);
        }
    }
    /// <summary>
    /// 查询应用层服务
    /// </summary>
    /// <typeparam name="TEntityDto"></typeparam>
    /// <typeparam name="TPrimaryKey"></typeparam>
    /// <typeparam name="TGetAllInput"></typeparam>
    public interface IAppServiceBaseSelectT<TEntity, TEntityDo, TEntityDto, TPrimaryKey, TGetAllInput> : IAppServiceBaseMapper<TEntityDo, TEntityDto, TPrimaryKey>
    where TEntity : class, IEntity<TPrimaryKey>
    where TEntityDo : class, IEntity<TPrimaryKey>
    where TEntityDto : IEntityDto<TPrimaryKey>
    {
        /// <summary>
        /// Returns one DTO for the key held in the EntityDto wrapper.
        /// </summary>
        Task<TEntityDto> GetAsync(EntityDto<TPrimaryKey> input);
        /// <summary>
        /// Returns one page of DTOs with its total count, as selected by the TGetAllInput object.
        /// </summary>
        Task<PagedResultDto<TEntityDto>> GetPagedAsync(TGetAllInput input);
    }
    /// <summary>
    /// 查询应用层服务
    /// </summary>
    /// <typeparam name="TEntity"></typeparam>
    /// <typeparam name="TEntityDo"></typeparam>
    /// <typeparam name="TEntityDto"></typeparam>
    /// <typeparam name="TPrimaryKey"></typeparam>
    /// <typeparam name="TCreateInputDto"></typeparam>
    /// <typeparam name="TUpdateInputDto"></typeparam>
    /// <typeparam name="TEntities"></typeparam>
    /// <typeparam name="TEntitiesDo"></typeparam>
    /// <typeparam name="TEntitiesDto"></typeparam>
    /// <typeparam name="TEntitiesKey"></typeparam>
    /// <typeparam name="TGetAllInput"></typeparam>
    public interface IAppServiceBaseSelect<TEntity, TEntityDo, TEntityDto, TPrimaryKey, TCreateInputDto, TUpdateInputDto, TEntities, TEntitiesDo, TEntitiesDto, TEntitiesKey, TGetAllInput> : IAppServiceBaseMapper<TEntityDo, TEntityDto, TPrimaryKey, TCreateInputDto, TUpdateInputDto, TEntitiesDo, TEntitiesDto, TEntitiesKey>
        where TEntity : class, IEntity<TPrimaryKey>
        where TEntityDo : class, IEntity<TPrimaryKey>
        where TEntityDto : class, IEntityDto<TPrimaryKey>, IHasEntities<TEntitiesDto>
        where TCreateInputDto : class
        where TUpdateInputDto : class, IEntityDto<TPrimaryKey>
        where TEntities : class, IEntity<TEntitiesKey>
        where TEntitiesDo : class, IEntity<TEntitiesKey>
        where TEntitiesDto : class, IEntityDto<TEntitiesKey>
    {
        /// <summary>
        /// 获取详情实体[带明细实体]
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        Task<TEntityDto> GetAsync(EntityDto<TPrimaryKey> input);

        /// <summary>
        /// 获取分页列表[带前端分页带明细实体]
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        Task<PagedResultDto<TEntityDto>> GetPagedAsync(TGetAllInput input);

    }
    /// <summary>
    /// 查询应用层服务
    /// </summary>
    /// <typeparam name="TEntity"></typeparam>
    /// <typeparam name="TEntityDo"></typeparam>
    /// <typeparam name="TEntityDto"></typeparam>
    /// <typeparam name="TPrimaryKey"></typeparam>
    /// <typeparam name="TCreateInputDto"></typeparam>
    /// <typeparam name="TUpdateInputDto"></typeparam>
    /// <typeparam name="TGetAllInput"></typeparam>
    public interface IAppServiceBaseSelect<TEntity, TEntityDo, TEntityDto, TPrimaryKey, TCreateInputDto, TUpdateInputDto, TGetAllInput> : IAppServiceBaseMapper<TEntityDo, TEntityDto, TPrimaryKey, TCreateInputDto, TUpdateInputDto>
        where TEntity : class, IEntity<TPrimaryKey>
        where TEntityDo : class, IEntity<TPrimaryKey>
        where TEntityDto : IEntityDto<TPrimaryKey>
        where TCreateInputDto : class
        where TUpdateInputDto : IEntityDto<TPrimaryKey>
    {
        /// <summary>
        /// Returns one DTO for the key held in the EntityDto wrapper.
        /// </summary>
        Task<TEntityDto> GetAsync(EntityDto<TPrimaryKey> input);
        /// <summary>
        /// Returns one page of DTOs with its total count, as selected by the TGetAllInput object.
        /// </summary>
        Task<PagedResultDto<TEntityDto>> GetPagedAsync(TGetAllInput input);
    }
}
