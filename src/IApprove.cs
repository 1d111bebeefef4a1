using Abp.Application.Services.Dto;
using Mirero.Saas.Application.Dtos;
using Saas.Application.Dtos;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Saas.Application.Services
{
    /// <summary>
    /// 审核管理
    /// </summary>
    public interface IApproveAppService<TEntityDto, TPrimaryKey> where TEntityDto : class, IEntityDto<TPrimaryKey>
    {
        /// <summary>
        /// 批量审核
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        Task<List<TEntityDto>> BatchApprovereAsync(ListKeyDto<TPrimaryKey> input);

        /// <summary>
        /// 批量弃审
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        Task<List<TEntityDto>> BatchUnApprovereAsync(ListKeyDto<TPrimaryKey> input);
    }

    /// <summary>
    /// 失效/终止
    /// </summary>
    public interface IApproveWithDisabledAppService<TPrimaryKey>
    {
        /// <summary>
        /// 批量失效/终止
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        Task BatchSetDisabledAsync(DisabedListKeyDto<TPrimaryKey> input);
    }

    /// <summary>
    /// 关闭管理接口
    /// </summary>
    public interface IApproveWithClosedAppService<TPrimaryKey>
    {
        /// <summary>
        /// 批量关闭
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        Task BatchSetClosedAsync(ClosedListKeyDto<TPrimaryKey> input);
    }
}
