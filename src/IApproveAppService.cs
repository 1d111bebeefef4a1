using Abp.Application.Services.Dto;
using Abp.Domain.Entities;
using Saas.Dapper.Entities;

namespace Saas.Application.Services
{
    /// <summary>
    /// 审核应用层服务
    /// </summary>
    public interface IApproveAppService<TEntity, TEntityDo, TEntityDto, TPrimaryKey, TCreateInputDto, TUpdateInputDto, TGetAllInput> :
        ICrudAppService<TEntity, TEntityDo, TEntityDto, TPrimaryKey, TCreateInputDto, TUpdateInputDto, TGetAllInput>,
        IApproveAppService<TEntityDto, TPrimaryKey>
        where TEntity : class, IEntity<TPrimaryKey>
        where TEntityDo : class, IEntity<TPrimaryKey>
        where TEntityDto : class, IEntityDto<TPrimaryKey>
        where TCreateInputDto : class
        where TUpdateInputDto : IEntityDto<TPrimaryKey>
    {
    }

    /// <summary>
    /// 审核应用层服务[带明细]
    /// </summary>
    public interface IApproveAppService<TEntity, TEntityDo, TEntityDto, TPrimaryKey, TCreateInputDto, TUpdateInputDto, TEntities, TEntitiesDo, TEntitiesDto, TEntitiesKey, TGetAllInput> :
        ICrudAppService<TEntity, TEntityDo, TEntityDto, TPrimaryKey, TCreateInputDto, TUpdateInputDto, TEntities, TEntitiesDo, TEntitiesDto, TEntitiesKey, TGetAllInput>,
        IApproveAppService<TEntityDto, TPrimaryKey>
        where TEntity : class, IEntity<TPrimaryKey>
        where TEntityDo : class, IEntity<TPrimaryKey>
        where TEntityDto : class, IEntityDto<TPrimaryKey>, IHasEntities<TEntitiesDto>
        where TCreateInputDto : class
        where TUpdateInputDto : class, IEntityDto<TPrimaryKey>
        where TEntities : class, IEntity<TEntitiesKey>
        where TEntitiesDo : class, IEntity<TEntitiesKey>
        where TEntitiesDto : class, IEntityDto<TEntitiesKey>
    {
    }

    /// <summary>
    /// 审核应用层服务[带明细,int主键]
    /// </summary>
    public interface IApproveAppService<TEntity, TEntityDo, TEntityDto, TCreateInputDto, TUpdateInputDto, TEntities, TEntitiesDo, TEntitiesDto, TGetAllInput> :
        IApproveAppService<TEntity, TEntityDo, TEntityDto, int, TCreateInputDto, TUpdateInputDto, TEntities, TEntitiesDo, TEntitiesDto, int, TGetAllInput>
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

    /// <summary>
    /// 审核关\启应用层服务[带明细]
    /// </summary>
    public interface IApproveWithClosedAppService<TEntity, TEntityDo, TEntityDto, TPrimaryKey, TCreateInputDto, TUpdateInputDto, TEntities, TEntitiesDo, TEntitiesDto, TEntitiesKey, TGetAllInput> :
        IApproveAppService<TEntity, TEntityDo, TEntityDto, TPrimaryKey, TCreateInputDto, TUpdateInputDto, TEntities, TEntitiesDo, TEntitiesDto, TEntitiesKey, TGetAllInput>,
        IApproveWithClosedAppService<TPrimaryKey>
        where TEntity : class, IEntity<TPrimaryKey>
        where TEntityDo : class, IEntity<TPrimaryKey>
        where TEntityDto : class, IEntityDto<TPrimaryKey>, IHasEntities<TEntitiesDto>
        where TCreateInputDto : class
        where TUpdateInputDto : class, IEntityDto<TPrimaryKey>
        where TEntities : class, IEntity<TEntitiesKey>
        where TEntitiesDo : class, IEntity<TEntitiesKey>
        where TEntitiesDto : class, IEntityDto<TEntitiesKey>
    {
    }

    /// <summary>
    /// 审核关\启应用层服务[带明细,int主键]
    /// </summary>
    public interface IApproveWithClosedAppService<TEntity, TEntityDo, TEntityDto, TCreateInputDto, TUpdateInputDto, TEntities, TEntitiesDo, TEntitiesDto, TGetAllInput> :
        IApproveWithClosedAppService<TEntity, TEntityDo, TEntityDto, int, TCreateInputDto, TUpdateInputDto, TEntities, TEntitiesDo, TEntitiesDto, int, TGetAllInput>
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

    /// <summary>
    /// 审核禁\启用应用层服务
    /// </summary>
    public interface IApproveWithDisabledAppService<TEntity, TEntityDo, TEntityDto, TPrimaryKey, TCreateInputDto, TUpdateInputDto, TGetAllInput> :
        IApproveAppService<TEntity, TEntityDo, TEntityDto, TPrimaryKey, TCreateInputDto, TUpdateInputDto, TGetAllInput>,
        IApproveWithDisabledAppService<TPrimaryKey>
        where TEntity : class, IEntity<TPrimaryKey>
        where TEntityDo : class, IEntity<TPrimaryKey>
        where TEntityDto : class, IEntityDto<TPrimaryKey>
        where TCreateInputDto : class
        where TUpdateInputDto : IEntityDto<TPrimaryKey>
    {
    }
}
