using Abp.Application.Services.Dto;
using Mirero.Saas.Application.Dtos;

namespace Saas.Application.Services
{
    /// <summary>
    /// 禁用管理接口
    /// </summary>
    public interface IAppServiceBaseDisable<TEntity, TEntityDo, TEntityDto, TPrimaryKey, TCreateInputDto, TUpdateInputDto, TGetAllInput> :
        ICrudAppService<TEntity, TEntityDo, TEntityDto, TPrimaryKey, TCreateInputDto, TUpdateInputDto, TGetAllInput>
         where TEntity : class, Abp.Domain.Entities.IEntity<TPrimaryKey>, Entities.IHasDisabled
         where TEntityDo : class, Abp.Domain.Entities.IEntity<TPrimaryKey>
         where TEntityDto : class, IEntityDto<TPrimaryKey>
         where TCreateInputDto : class
         where TUpdateInputDto : class, IEntityDto<TPrimaryKey>
    {
        /// <summary>
        /// 批量失效/终止
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        System.Threading.Tasks.Task BatchSetDisabledAsync(DisabedListKeyDto<TPrimaryKey> input);
    }
}
