using Abp.Application.Services;
using Abp.Application.Services.Dto;
using Abp.Domain.Entities;
using Saas.Application.Dtos;
using Saas.Dapper.Entities;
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
    /// <typeparam name="TEntities"></typeparam>
    /// <typeparam name="TEntitiesDo"></typeparam>
    /// <typeparam name="TEntitiesDto"></typeparam>
    /// <typeparam name="TEntitiesKey"></typeparam>
    /// <typeparam name="TGetAllInput"></typeparam>
    public interface ICrudAppService<TEntity, TEntityDo, TEntityDto, TPrimaryKey, TCreateInputDto, TUpdateInputDto, TEntities, TEntitiesDo, TEntitiesDto, TEntitiesKey, TGetAllInput> :
        IAppServiceBaseSelect<TEntity, TEntityDo, TEntityDto, TPrimaryKey, TCreateInputDto, TUpdateInputDto, TEntities, TEntitiesDo, TEntitiesDto, TEntitiesKey, TGetAllInput>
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
        /// 新增实体
        /// </summary>
        /// <param name="inputDto">需要新增的实体</param>
        /// <returns></returns>
        Task<TEntityDto> CreateAsync(TCreateInputDto inputDto);

        /// <summary>
        /// 修改实体记录
        /// </summary>
        /// <param name="inputDto">需要修改的参数</param>
        /// <returns></returns>
        Task<TEntityDto> UpdateAsync(TUpdateInputDto inputDto);

        /// <summary>
        /// 批量删除数据
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        Task BatchDeleteAsync(ListKeyDto<TPrimaryKey> input);
    }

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
    public interface ICrudAppService<TEntity,TEntityDo, TEntityDto, TPrimaryKey, TCreateInputDto, TUpdateInputDto, TGetAllInput> :
        IAppServiceBaseSelect<TEntity, TEntityDo, TEntityDto, TPrimaryKey, TCreateInputDto, TUpdateInputDto, TGetAllInput>
        where TEntity : class, Abp.Domain.Entities.IEntity<TPrimaryKey>
        where TEntityDo : class, Abp.Domain.Entities.IEntity<TPrimaryKey>
        where TEntityDto : IEntityDto<TPrimaryKey>
        where TCreateInputDto : class
        where TUpdateInputDto : IEntityDto<TPrimaryKey>

    {
        /// <summary>
        /// 新增实体
        /// </summary>
        /// <param name="inputDto">需要新增的实体</param>
        /// <returns></returns>
        Task<TEntityDto> CreateAsync(TCreateInputDto inputDto);

        /// <summary>
        /// 修改实体记录
        /// </summary>
        /// <param name="inputDto">需要修改的参数</param>
        /// <returns></returns>
        Task<TEntityDto> UpdateAsync(TUpdateInputDto inputDto);

        /// <summary>
        /// 批量删除数据
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        Task BatchDeleteAsync(ListKeyDto<TPrimaryKey> input);
    }

    /// <summary>
    /// 基础应用层服务[int主键]
    /// </summary>
    public interface ICrudAppService<TEntity, TEntityDo, TEntityDto, TCreateInputDto, TUpdateInputDto, TEntities, TEntitiesDo, TEntitiesDto, TGetAllInput> :
        ICrudAppService<TEntity, TEntityDo, TEntityDto, int, TCreateInputDto, TUpdateInputDto, TEntities, TEntitiesDo, TEntitiesDto, int, TGetAllInput>
        where TEntity : class, IEntity<int>
        where TEntityDo : class, IEntity<int>
        where TEntityDto : class, IEntityDto<int>, IHasEntities<TEntitiesDto>
        where TCreateInputDto : class
        where TUpdateInputDto : class, IEntityDto<int>
        where TEntities : class, IEntity<int>
        where TEntitiesDo : class, IEntity<int>
        where TEntitiesDto : class, IEntityDto<int>
    {
    }
}
