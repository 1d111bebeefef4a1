using Abp.Application.Services;
using Abp.Application.Services.Dto;
using Abp.Domain.Entities;
using Saas.Dapper.Entities;

namespace Saas.Application.Services
{
    /// <summary>
    /// 应用层基础服务
    /// </summary>
    public interface IAppServiceBase : IApplicationService
    {
    }

    /// <summary>
    /// 映射应用层服务
    /// </summary>
    public interface IAppServiceBaseMapper<TEntityDo, TEntityDto, TPrimaryKey> : IAppServiceBase
    {
    }

    /// <summary>
    /// 映射应用层服务[新增、修改模型]
    /// </summary>
    public interface IAppServiceBaseMapper<TEntityDo, TEntityDto, TPrimaryKey, TCreateInputDto, TUpdateInputDto> : IAppServiceBaseMapper<TEntityDo, TEntityDto, TPrimaryKey>
    {
    }

    /// <summary>
    /// 映射应用层服务[带明细]
    /// </summary>
    public interface IAppServiceBaseMapper<TEntityDo, TEntityDto, TPrimaryKey, TCreateInputDto, TUpdateInputDto, TEntitiesDo, TEntitiesDto, TEntitiesKey> : IAppServiceBaseMapper<TEntityDo, TEntityDto, TPrimaryKey, TCreateInputDto, TUpdateInputDto>
    {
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
