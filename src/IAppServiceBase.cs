using Abp.Application.Services;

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
}
