using Abp.Application.Services.Dto;
using Abp.Domain.Entities;
using Abp.Domain.Uow;
using Abp.UI;
using Saas.Application.Services.Dto;
using Saas.Dapper.Entities;
using Saas.Dapper.Repositories;
using Saas.Domain.Authorization;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;

namespace Saas.Application.Services
{
    /// <summary>
    ///     Base class for applicaton services that can use CRUD dapper repositroy and map.
    /// </summary>
    /// <typeparam name="TEntity">Main entity type</typeparam>
    /// <typeparam name="TEntityDo">domain entity type</typeparam>
    /// <typeparam name="TEntityDto">Type of the main entity used by <see cref="IDapperBaseSelect{TEntity}" /></typeparam>
    /// <typeparam name="TPrimaryKey">Primary key type of the main entity</typeparam>
    /// <typeparam name="TCreateInputDto">The input type for creating a new entity</typeparam>
    /// <typeparam name="TUpdateInputDto">The input type for updating an existing entity</typeparam>
    /// <typeparam name="TEntities">detail entity type</typeparam>
    /// <typeparam name="TEntitiesDo">domain detail entity type</typeparam>
    /// <typeparam name="TEntitiesDto">Type of the detail entity used by <see cref="IDapperBaseSelect{TEntity}" /></typeparam>
    /// <typeparam name="TEntitiesKey">Primary key type of the detail entity</typeparam>
    /// <typeparam name="TGetAllInput"></typeparam>
    public abstract class AppServiceBaseSelect<TEntity, TEntityDo, TEntityDto, TPrimaryKey, TCreateInputDto, TUpdateInputDto, TEntities, TEntitiesDo, TEntitiesDto, TEntitiesKey, TGetAllInput> :
        AppServiceBaseMapper<TEntityDo, TEntityDto, TPrimaryKey, TCreateInputDto, TUpdateInputDto, TEntitiesDo, TEntitiesDto, TEntitiesKey>, IAppServiceBaseSelect<TEntity, TEntityDo, TEntityDto, TPrimaryKey, TCreateInputDto, TUpdateInputDto, TEntities, TEntitiesDo, TEntitiesDto, TEntitiesKey, TGetAllInput>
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
        /// Repository that reads both the document and its detail lines keyed by the document id.
        /// </summary>
        private readonly IDapperBaseSelect<TEntity, TPrimaryKey, TEntities, TEntitiesKey> _dapperRepository;
        public AppServiceBaseSelect(
            IDapperBaseSelect<TEntity, TPrimaryKey, TEntities, TEntitiesKey> dapperRepository)
        {
            _dapperRepository = dapperRepository;
        }
        /// <summary>
        /// 获取指定DTO模型的单据实体
        /// </summary>
        /// <param name="input">传输对象</param>
        /// <returns></returns>
        public virtual async Task<TEntityDto> GetAsync(EntityDto<TPrimaryKey> input)
        {
            // Query permission is checked before any database access, so an unauthorised caller
            // never learns whether the id exists.
            CheckChildPermission(SaaChildPersEnum.Query);

            var entity = await _dapperRepository.GetAsync(input.Id);
            if (entity == null)
            {
                // A missing document is reported as a user-facing error rather than returning
                // null.
                throw new UserFriendlyException("单据不存在!");
            }
            var dto = MapToEntityDto(entity);
            // Detail lines are loaded in a second query by the document id and replace whatever
            // the mapper put in Entities.
            dto.Entities = await GetEntitiesDtoAsync(entity.Id);
            return dto;
        }

        /// <summary>
        /// 获取指定传入特定数据查询DTO模型的分部表数据
        /// </summary>
        /// <param name="input">请求分页对象</param>
        /// <returns></returns>
        public virtual async Task<PagedResultDto<TEntityDto>> GetPagedAsync(TGetAllInput input)
        {
            // Same permission rule as the single-document read; the protected paging method itself
            // does no check, so overrides calling it directly must check on their own.
            CheckChildPermission(SaaChildPersEnum.Query);

            return await GetAllPagedAsync(input);
        }

        /// <summary>
        /// 获取所有指定DTO模型的分部表数据
        /// </summary>
        /// <param name="fid">主表Id</param>
        /// <returns></returns>
        protected virtual async Task<List<TEntitiesDto>> GetEntitiesDtoAsync(TPrimaryKey fid)
        {
            var items = await _dapperRepository.GetEntitiesAsync(fid);
            return MapToEntitiesDtos(items);
        }

        /// <summary>
        /// 获取指定传入特定数据查询DTO模型的分部表数据
        /// </summary>
        /// <param name="predicate">谓语</param>
        /// <param name="input">请求分页对象</param>
        /// <returns></returns>
        protected virtual async Task<PagedResultDto<TEntityDto>> GetAllPagedAsync(TGetAllInput input, Expression<Func<TEntity, bool>> predicate = null)
        {
            var pagedRequestDto = ConvertToPageRequestDto(input);
            // Count and page are two separate queries with the same predicate; a null predicate
            // counts and pages all rows, and changes between the queries can make the total
            // disagree with the page.
            var recordCount = await _dapperRepository.CountAsync(predicate);
            var entityList = await _dapperRepository.GetAllPagedAsync(predicate, pagedRequestDto.PageNumber, pagedRequestDto.ItemsPerPage, pagedRequestDto.SortingProperty, pagedRequestDto.Ascending);
            // The result carries the total count, not the page size, so the client can work out
            // the number of pages.
            return new PagedResultDto<TEntityDto>(recordCount, MapToEntityDtos(entityList.ToList()));
        }

        /// <summary>
        /// 将输入的模型数据转换为Dapper分页对象
        /// </summary>
        /// <param name="input">需求转换的模型数据</param>
        /// <returns></returns>
        protected virtual PagedSortingResultRequestDto ConvertToPageRequestDto(TGetAllInput input)
        {
            var result = new PagedSortingResultRequestDto();
           
            // Input types that lack the paging interface leave page number and size at the
            // defaults of PagedSortingResultRequestDto.
            if (input is IPageResultRequest pageItem)
            {
                result.PageNumber = pageItem.PageNumber;
                result.ItemsPerPage = pageItem.ItemsPerPage;
            }

            // Sorting is likewise optional; without the sorting interface the default sort
            // property and direction are used.
            if (input is ISortingResultRequest sortingItem)
            {
                result.SortingProperty = sortingItem.SortingProperty;
                result.Ascending = sortingItem.Ascending;
            }
            return result;
        }
        /// <summary>
        /// 实体对象列表转换为TEntityDto列表
        /// </summary>
        /// <param name="entityList"></param>
        /// <returns></returns>
        protected virtual List<TEntityDto> MapToEntityDtos(List<TEntity> entityList)
        {
            return ObjectMapper.Map<List<TEntityDto>>(entityList);
        }        
        /// <summary>
        /// 实体模型转换为TEntityDto
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        protected virtual TEntityDto MapToEntityDto(TEntity entity)
        {
            return ObjectMapper.Map<TEntityDto>(entity);
        }
        /// <summary>
        /// 实体对象列表转换为TEntitiesDto列表
        /// </summary>
        /// <param name="entities"></param>
        /// <returns></returns>
        protected virtual List<TEntitiesDto> MapToEntitiesDtos(List<TEntities> entities)
        {
            // Detail records are mapped straight to transfer objects here, skipping the domain
            // detail type used by the base mappers.
            return ObjectMapper.Map<List<TEntitiesDto>>(entities);
        }
    }
}
