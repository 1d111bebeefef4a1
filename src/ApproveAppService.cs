using Abp.Application.Services.Dto;
using Saas.Auditing;
using Saas.Dapper.Entities;
using Saas.Dapper.Repositories;
using Saas.Domain.Services;
using Saas.Entities;

namespace Saas.Application.Services
{
    /// <summary>
    ///     泛型仓储应用
    /// </summary>
    public abstract class ApproveAppService<
        TEntity, TEntityDo, TEntityDto,
        TCreateInputDto, TUpdateInputDto, TEntities, TEntitiesDo, TEntitiesDto, TGetAllInput>
        : ApproveAppService<TEntity, TEntityDo, TEntityDto, int,
        TCreateInputDto, TUpdateInputDto, TEntities, TEntitiesDo, TEntitiesDto, int, TGetAllInput>
        , IApproveAppService<TEntity, TEntityDo, TEntityDto,
            TCreateInputDto, TUpdateInputDto, TEntities, TEntitiesDo, TEntitiesDto, TGetAllInput>
        where TEntity : class, Abp.Domain.Entities.IEntity<int>, ISetCreateApproveState, IApproved
        where TEntityDo : class, Abp.Domain.Entities.IEntity<int>, IHasEntities<TEntitiesDo>
        where TEntityDto : class, IEntityDto<int>, IHasEntities<TEntitiesDto>
        where TCreateInputDto : class
        where TUpdateInputDto : class, IEntityDto<int>
        where TEntities : class, Abp.Domain.Entities.IEntity<int>, IIsEntities<int>
        where TEntitiesDo : class, Abp.Domain.Entities.IEntity<int>, IIsEntities<int>
        where TEntitiesDto : class, IEntityDto<int>
    {
        /// <summary>
        /// The base class receives the same instances; these fields keep typed references in this
        /// class as well.
        /// </summary>
        private readonly IDapperBaseSelect<TEntity, int, TEntities, int> _dapperRepository;
        private readonly IDomainServiceApprove<TEntity, TEntityDo, int, TEntities, TEntitiesDo, int> _managerment;

        /// <summary>
        ///     初始化 ApproveAppService 类的新实例。
        /// </summary>
        protected ApproveAppService(
            IDomainServiceApprove<TEntity, TEntityDo, int, TEntities, TEntitiesDo, int> managerment
            , IDapperBaseSelect<TEntity, int, TEntities, int> dapperRepository)
            : base(managerment, dapperRepository)
        {
            // Same approval domain service that was passed to the base constructor.
            _managerment = managerment;
            // Same Dapper repository that was passed to the base constructor.
            _dapperRepository = dapperRepository;
        }
    }
}
