/*
 * Provides the read side of a service: fetching a single row by id and fetching a filtered, sorted
 * page of rows. Both public entry points first check the Query child permission, then read TEntity
 * rows through the Dapper repository and map them to TEntityDto with the inherited ObjectMapper.
 * GetPagedAsync passes no filter to GetAllPagedAsync, so by default it pages over every row.
 * Derived services can call GetAllPagedAsync with a predicate instead. ConvertToPageRequestDto
 * bridges the generic TGetAllInput to the repository's paging arguments by testing which request
 * interfaces the input implements.
 */
using Abp.Application.Services;
using Abp.Application.Services.Dto;
using Abp.Domain.Entities;
using Saas.Application.Services.Dto;
using Saas.Dapper.Repositories;
using Saas.Domain.Authorization;
using Saas.Domain.Services;
using System;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using System.Collections.Generic;
using Abp.UI;

namespace Saas.Application.Services
{
    /// <summary>
    /// TEntity is what the repository reads, while TEntityDo is what the inherited mappers convert,
    /// so this class adds its own TEntity-to-DTO mappings.
    /// </summary>
    public abstract class AppServiceBaseSelect<TEntity, TEntityDo, TEntityDto, TPrimaryKey, TCreateInputDto, TUpdateInputDto, TGetAllInput> : AppServiceBaseMapper<TEntityDo, TEntityDto, TPrimaryKey, TCreateInputDto, TUpdateInputDto>, IAppServiceBaseSelect<TEntity, TEntityDo, TEntityDto, TPrimaryKey, TCreateInputDto, TUpdateInputDto, TGetAllInput>
        where TEntity : class, IEntity<TPrimaryKey>
        where TEntityDo : class, IEntity<TPrimaryKey>
        where TEntityDto : class, IEntityDto<TPrimaryKey>
        where TCreateInputDto : class
        where TUpdateInputDto : class, IEntityDto<TPrimaryKey>
    {

        private readonly IDapperBaseSelect<TEntity, TPrimaryKey> _dapperRepository;

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="dapperRepository"></param>
        public AppServiceBaseSelect(IDapperBaseSelect<TEntity, TPrimaryKey> dapperRepository)
        {
            _dapperRepository = dapperRepository;
        }

        /// <summary>
        /// 获取单行
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        public virtual async Task<TEntityDto> GetAsync(EntityDto<TPrimaryKey> input)
        {
            CheckChildPermission(SaaChildPersEnum.Query);
            // A missing id comes back as null and is reported as "单据不存在!" instead of a null DTO.
            var item = await _dapperRepository.GetAsync(input.Id);
            if (item == null) throw new UserFriendlyException("单据不存在!");
            // The argument is a TEntity, so this goes to the TEntity overload at the end of the
            // class, not the inherited TEntityDo one.
            return MapToEntityDto(item);
        }

        /// <summary>
        /// 获取分页列表
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        public virtual async Task<PagedResultDto<TEntityDto>> GetPagedAsync(TGetAllInput input)
        {
            CheckChildPermission(SaaChildPersEnum.Query);
            // No predicate is passed, so the count and the page both cover the whole table.
            return await GetAllPagedAsync(input);
        }

        /// <summary>
        /// 获取所有行(分页)
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        protected virtual async Task<PagedResultDto<TEntityDto>> GetAllPagedAsync(TGetAllInput input, Expression<Func<TEntity, bool>> predicate = null)
        {
            var pagedInput = ConvertToPageRequestDto(input);
            // The count uses the same predicate as the page query, so TotalCount reflects the
            // filtered set and not just the rows returned.
            var totalCount = await _dapperRepository.CountAsync(predicate);
            // Paging and sorting values come straight from the converted request; a null predicate
            // means no filter.
            var items = (await _dapperRepository.GetAllPagedAsync(predicate,
                    pagedInput.PageNumber, pagedInput.ItemsPerPage, pagedInput.SortingProperty, pagedInput.Ascending));

            return new PagedResultDto<TEntityDto>
            {
                Items = MapToEntityDtos(items.ToList()),
                TotalCount = totalCount
            };
        }

        /// <summary>
        /// Maps a page of repository rows in one call; the page result built above uses it.
        /// </summary>
        protected virtual List<TEntityDto> MapToEntityDtos(List<TEntity> entityList)
        {
            return ObjectMapper.Map<List<TEntityDto>>(entityList);
        }

        /// <summary>
        /// 获取所有行(分页)转化为请求
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        protected virtual PagedSortingResultRequestDto ConvertToPageRequestDto(TGetAllInput input)
        {
            var pagedInput = new PagedSortingResultRequestDto();
            // An input that implements only IPageResultRequest, such as page 2 with 20 per page,
            // gets page values but leaves the sorting fields at the DTO's defaults.
            if (input is IPageResultRequest pageInput)
            {
                pagedInput.PageNumber = pageInput.PageNumber;
                pagedInput.ItemsPerPage = pageInput.ItemsPerPage;
            }
            // The two checks are independent, so an input that implements both interfaces fills
            // all four fields, and one that implements neither returns an untouched default
            // request.
            if (input is ISortingResultRequest sortingInput)
            {
                pagedInput.SortingProperty = sortingInput.SortingProperty;
                pagedInput.Ascending = sortingInput.Ascending;
            }
            return pagedInput;
        }

        protected virtual TEntityDto MapToEntityDto(TEntity entity)
        {
            // Used for single rows read from the repository; override it to change how one row is
            // shaped.
            return ObjectMapper.Map<TEntityDto>(entity);
        }
    }
}
