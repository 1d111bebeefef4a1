/*
 * Builds three stacked generic base classes whose only job is to convert between entity, DTO and
 * input models through the inherited ObjectMapper. The first level maps a TEntityDo to its
 * TEntityDto. The second level inherits that and adds conversions from create and update input
 * models back to TEntityDo. The third level inherits both and adds list conversions for a second
 * entity/DTO pair with its own key type, TEntitiesKey. All conversions are protected virtual, so a
 * derived service can replace any one mapping without touching the others.
 */
using Abp.Application.Services;
using Abp.Application.Services.Dto;
using Abp.Domain.Entities;
using System.Collections.Generic;

namespace Saas.Application.Services
{
    /// <summary>
    /// The type constraints require the model and the DTO to share the TPrimaryKey key type, so ids
    /// carry over unchanged.
    /// </summary>
    public abstract class AppServiceBaseMapper<TEntityDo, TEntityDto, TPrimaryKey> : AppServiceBase, IAppServiceBaseMapper<TEntityDo, TEntityDto, TPrimaryKey>
        where TEntityDo : class, IEntity<TPrimaryKey>
        where TEntityDto : class, IEntityDto<TPrimaryKey>
    {
        public AppServiceBaseMapper()
        { }
        /// <summary>
        /// 实体转实体实现了Dto接口的Entity
        /// </summary>
        /// <param name="entityDo"></param>
        /// <returns></returns>
        protected virtual TEntityDto MapToEntityDto(TEntityDo entityDo)
        {
            // The result is a new TEntityDto built by the mapper's configured profile for these
            // two types.
            return ObjectMapper.Map<TEntityDto>(entityDo);
        }
    }

    /// <summary>
    /// The create and update models are separate type parameters; only the update model has to
    /// carry an id, because it targets an existing row.
    /// </summary>
    public abstract class AppServiceBaseMapper<TEntityDo, TEntityDto, TPrimaryKey, TCreateInputDto, TUpdateInputDto> : AppServiceBaseMapper<TEntityDo, TEntityDto, TPrimaryKey>, IAppServiceBaseMapper<TEntityDo, TEntityDto, TPrimaryKey, TCreateInputDto, TUpdateInputDto>
        where TEntityDo : class, IEntity<TPrimaryKey>
        where TEntityDto : class, IEntityDto<TPrimaryKey>
        where TCreateInputDto : class
        where TUpdateInputDto : class, IEntityDto<TPrimaryKey>
    {
        public AppServiceBaseMapper()
        { }
        /// <summary>
        /// 修改模型转Entity实体
        /// </summary>
        /// <param name="updateInputDto"></param>
        /// <returns></returns>
        protected virtual TEntityDo MapToEntityDo(TUpdateInputDto updateInputDto)
        {
            return ObjectMapper.Map<TEntityDo>(updateInputDto);
        }
        /// <summary>
        /// 新增模型转换为Entity实体
        /// </summary>
        /// <param name="createInputDto"></param>
        /// <returns></returns>
        protected virtual TEntityDo MapToEntityDo(TCreateInputDto createInputDto)
        {
            return ObjectMapper.Map<TEntityDo>(createInputDto);
        }
    }
    
    /// <summary>
    /// TEntitiesDo and TEntitiesDto describe a related collection keyed by TEntitiesKey, which can
    /// differ from the main entity's key.
    /// </summary>
    public abstract class AppServiceBaseMapper<TEntityDo, TEntityDto, TPrimaryKey, TCreateInputDto, TUpdateInputDto, TEntitiesDo, TEntitiesDto, TEntitiesKey> : AppServiceBaseMapper<TEntityDo, TEntityDto, TPrimaryKey, TCreateInputDto, TUpdateInputDto>, IAppServiceBaseMapper<TEntityDo, TEntityDto, TPrimaryKey, TCreateInputDto, TUpdateInputDto, TEntitiesDo, TEntitiesDto, TEntitiesKey>
        where TEntityDo : class, IEntity<TPrimaryKey>
        where TEntityDto : class, IEntityDto<TPrimaryKey>
        where TCreateInputDto : class
        where TUpdateInputDto : class, IEntityDto<TPrimaryKey>
        where TEntitiesDo : class, IEntity<TEntitiesKey>
        where TEntitiesDto : class, IEntityDto<TEntitiesKey>
    {
        public AppServiceBaseMapper()
        { }
        /// <summary>
        /// TEntitiesDto转换为TEntitiesDo
        /// </summary>
        /// <param name="entitiesDtos"></param>
        /// <returns></returns>
        protected virtual List<TEntitiesDo> MapToEntitiesDos(List<TEntitiesDto> entitiesDtos)
        {
            return ObjectMapper.Map<List<TEntitiesDo>>(entitiesDtos);
        }
        /// <summary>
        /// TEntitiesDo转换为TEntitiesDto
        /// </summary>
        /// <param name="entitiesDos"></param>
        /// <returns></returns>
        protected virtual List<TEntitiesDto> MapToEntitiesDtos(List<TEntitiesDo> entitiesDos)
        {
            return ObjectMapper.Map<List<TEntitiesDto>>(entitiesDos);
        }
    }
}
