/*
 * Adds an approval workflow on top of the generic CRUD service for header records that own child
 * rows. Batch approve, unapprove and delete each check a child permission first. They then walk
 * the Ids in order, reading and locking each record through the Dapper repository before checking
 * its state and letting the domain service change it. Each step has a virtual hook that subclasses
 * can override to veto or extend it. The CheckEntityDoWithValueAsync override refuses changes to
 * approved records, then runs the base checks, then passes each child row through SaasReplenish.
 * The second class fixes both key types to int.
 */
using Abp.Application.Services.Dto;
using Abp.UI;
using Saas.Application.Dtos;
using Saas.Auditing;
using Saas.BillPushed;
using Saas.Dapper.Entities;
using Saas.Domain.Authorization;
using Saas.Domain.Services;
using Saas.Dapper.Repositories;
using Saas.Entities;
using System;
using System.Collections.Generic;
using Abp.Domain.Entities;
using System.Threading.Tasks;

namespace Saas.Application.Services
{
    public abstract class ApproveAppService<TEntity, TEntityDo, TEntityDto, TPrimaryKey, TCreateInputDto, TUpdateInputDto, TEntities, TEntitiesDo, TEntitiesDto, TEntitiesKey, TGetAllInput>
        : CrudAppService<TEntity, TEntityDo, TEntityDto, TPrimaryKey
            , TCreateInputDto, TUpdateInputDto
            , TEntities, TEntitiesDo, TEntitiesDto
            , TEntitiesKey, TGetAllInput>, IApproveAppService<TEntity, TEntityDo, TEntityDto, TPrimaryKey
            , TCreateInputDto, TUpdateInputDto
            , TEntities, TEntitiesDo, TEntitiesDto
            , TEntitiesKey, TGetAllInput>
        where TEntity : class, IEntity<TPrimaryKey>, ISetCreateApproveState, IApproved
        where TEntityDo : class, IEntity<TPrimaryKey>, IHasEntities<TEntitiesDo>
        where TEntityDto : class, IEntityDto<TPrimaryKey>, IHasEntities<TEntitiesDto>
        where TCreateInputDto : class
        where TUpdateInputDto : class, IEntityDto<TPrimaryKey>
        where TEntities : class, IEntity<TEntitiesKey>, IIsEntities<TPrimaryKey>
        where TEntitiesDo : class, IEntity<TEntitiesKey>, IIsEntities<TPrimaryKey>
        where TEntitiesDto : class, IEntityDto<TEntitiesKey>
    {
        /// <summary>
        /// Kept alongside the copy passed to the base class; used here to read and lock headers, to
        /// read them without a lock, and to load child rows by parent Id.
        /// </summary>
        private readonly IDapperBaseSelect<TEntity, TPrimaryKey, TEntities, TEntitiesKey> _dapperRepository;
        /// <summary>
        /// Domain service that approves, unapproves and deletes by Id once the checks in this class
        /// pass.
        /// </summary>
        private readonly IDomainServiceApprove<TEntity, TEntityDo, TPrimaryKey, TEntities, TEntitiesDo, TEntitiesKey> _managerment;

        /// <summary>
        /// Asked before unapproval for downstream records linked to a header; finding any blocks
        /// the unapprove.
        /// </summary>
        public ILinkDownBills LinkDownBills { get; set; }
        /// <summary>
        /// When true, as by default, CheckEntityDoWithValueAsync rejects edits to an approved
        /// record; a subclass overrides it with false to allow such edits.
        /// </summary>
        protected virtual bool CannotUpOfApproveAfter => true;

        protected ApproveAppService(IDomainServiceApprove<TEntity, TEntityDo, TPrimaryKey, TEntities, TEntitiesDo, TEntitiesKey> managerment, IDapperBaseSelect<TEntity, TPrimaryKey, TEntities, TEntitiesKey> dapperRepository) : base(managerment, dapperRepository)
        {
            // Starts as the null implementation so the property has a value before anything is
            // assigned; another implementation can be set later through the public setter.
            LinkDownBills = NullLinkDownBills.Instance;
            _managerment = managerment;
            _dapperRepository = dapperRepository;
        }

        #region Approved

        /// <summary>
        /// 批量审核
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        public virtual async Task<List<TEntityDto>> BatchApprovereAsync(ListKeyDto<TPrimaryKey> input)
        {
            // Permission is checked once for the whole batch, before any record is read or locked.
            CheckChildPermission(SaaChildPersEnum.Approve);
            var result = new List<TEntityDto>();
            try
            {
                // The first failure aborts the remaining Ids; records already approved earlier in
                // this loop are not reverted by this method.
                foreach (var id in input.Ids)
                {
                    try
                    {
                        var entity = await _dapperRepository.GetAndLockAsync(id);
                        if (entity == null)
                            throw new Exception(string.Format("找不到该对象Id:{0}", id));
                        // Already approved records are skipped and left out of the result. For Ids
                        // [1,2,3] with 2 already approved, the list holds the DTOs for 1 and 3.
                        if (entity.State == ApproveState.已审核)
                            continue;
                        if (!await CheckBeforeApprovedAsync(entity))
                            throw new Exception(string.Format("Id:{0}审核前校验失败", id));
                        // The record is approved by Id through the domain service, and the domain
                        // object it returns is mapped for the result.
                        var entityDo = await _managerment.ApprovedAsync(id, true);
                        result.Add(MapToEntityDto(entityDo));
                    }
                    catch (Exception ex)
                    {
                        // Prefixes the failing Id so the caller can tell which record stopped the
                        // batch. Exceptions thrown by the checks are rewrapped as a plain
                        // Exception here, and the outer catch turns them back into a single
                        // user-facing error.
                        throw new Exception(string.Format("[Id:{0}]{1}", id, ex.Message), ex);
                    }
                }
            }
            catch (Exception ex)
            {
                // The final message is the operation prefix, then "[Id:x]", then the inner
                // message. For a missing Id 7 it reads 审核失败![Id:7]找不到该对象Id:7.
                throw new UserFriendlyException("审核失败!" + ex.Message, ex);
            }
            return result;
        }

        /// <summary>
        /// 审核前检查
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        protected virtual async Task<bool> CheckBeforeApprovedAsync(TEntity entity)
        {
            // The default hook accepts every record. An override returning false fails the batch
            // at that Id.
            return true;
        }

        #endregion

        #region UnApproved
        /// <summary>
        /// 批量反审核
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        public virtual async Task<List<TEntityDto>> BatchUnApprovereAsync(ListKeyDto<TPrimaryKey> input)
        {
            // Unapproval needs its own permission, separate from the one for approval.
            CheckChildPermission(SaaChildPersEnum.UpApprove);
            var result = new List<TEntityDto>();
            try
            {
                foreach (var id in input.Ids)
                {
                    try
                    {
                        var entity = await _dapperRepository.GetAndLockAsync(id);
                        if (entity == null)
                            throw new Exception(string.Format("找不到该对象Id:{0}", id));
                        // Mirrors approval: records already unapproved are skipped and are not
                        // returned.
                        if (entity.State == ApproveState.未审核)
                            continue;
                        // The default hook throws instead of returning false, so this branch is
                        // reached only through overrides that return false.
                        if (!await CheckBeforeUnApprovedAsync(entity))
                            throw new Exception(string.Format("Id:{0}反审核前校验失败", id));
                        var entityDo = await _managerment.UnApprovedAsync(id, true);
                        result.Add(MapToEntityDto(entityDo));
                    }
                    catch (Exception ex)
                    {
                        throw new Exception(string.Format("[Id:{0}]{1}", id, ex.Message), ex);
                    }
                }
            }
            catch (Exception ex)
            {
                throw new UserFriendlyException("反审核失败!" + ex.Message, ex);
            }
            return result;
        }
        #endregion

        /// <summary>
        /// Loads the child rows belonging to header Id fid through the repository and maps them to
        /// DTOs.
        /// </summary>
        protected override async Task<List<TEntitiesDto>> GetEntitiesDtoAsync(TPrimaryKey fid)
        {
            var items = await _dapperRepository.GetEntitiesAsync(fid);
            return MapToEntitiesDtos(items);
        }
        /// <summary>
        /// 批量删除
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        public override async Task BatchDeleteAsync(ListKeyDto<TPrimaryKey> input)
        {
            CheckChildPermission(SaaChildPersEnum.Delete);
            try
            {
                foreach (var id in input.Ids)
                {
                    try
                    {
                        // Like approve and unapprove, delete reads and locks the record, so the
                        // state check and the delete act on the same locked row.
                        var entity = await _dapperRepository.GetAndLockAsync(id);
                        if (entity == null)
                            throw new UserFriendlyException("单据已被删除,请刷新!");
                        // Only records in the unapproved state can be deleted. Any other state
                        // stops the batch at this Id.
                        if (entity.State != ApproveState.未审核)
                            throw new Exception("单据已审核,不可删除!");
                        // A false result skips this Id without an error, and the loop moves on to
                        // the next one.
                        if (await CheckBeforeDeletingAsync(entity))
                        {
                            await _managerment.DeleteAsync(id);
                        }
                    }
                    catch (Exception ex)
                    {
                        throw new Exception(string.Format("[Id:{0}]{1}", id, ex.Message), ex);
                    }
                }
            }
            catch (Exception ex)
            {
                throw new UserFriendlyException("删除失败!" + ex.Message, ex);
            }
        }

        protected virtual async Task<bool> CheckBeforeUnApprovedAsync(TEntity entity)
        {
            // A null or empty list means nothing is linked downstream. Any linked downstream
            // record blocks unapproval by throwing, which the batch loop then wraps with the Id.
            var downs = await LinkDownBills.GetDownAssociatedAsync(entity);
            if (downs != null && downs.Count > 0)
                throw new Exception("已有下游段单据,不允许反审核.");
            return true;
        }
        protected override async Task<TEntityDo> CheckEntityDoWithValueAsync(TEntityDo entityDo)
        {
            // The approved-state check runs first, so an edit to an approved record fails before
            // the base checks or child replenishment run.
            if (CannotUpOfApproveAfter)
                await CheckNotUpOfApprovedAsync(entityDo);

            await base.CheckEntityDoWithValueAsync(entityDo);
            // Child rows are handled only after the base checks have passed.
            await CheckEntitiesDoWithValueAsync(entityDo);
            return entityDo;
        }

        protected virtual async Task CheckEntitiesDoWithValueAsync(TEntityDo entityDo)
        {
            // Each child row is passed to SaasReplenish in turn, in the order the Entities
            // collection yields them.
            foreach (var entitiesDo in entityDo.Entities)
            {
                SaasReplenish.Replenish(entitiesDo);
            }
        }

        /// <summary>
        /// 检查是否更改审核后的数据
        /// </summary>
        /// <param name="entityDo"></param>
        /// <returns></returns>
        protected virtual async Task<TEntityDo> CheckNotUpOfApprovedAsync(TEntityDo entityDo)
        {
            // Only an entity whose Id is set is checked, so a new record with the default Id skips
            // the lookup.
            if (!EqualityComparer<TPrimaryKey>.Default.Equals(entityDo.Id, default))
            {
                // This is a plain read without a lock, unlike the batch operations. A record that
                // cannot be found is reported as deleted.
                var entity = await _dapperRepository.GetAsync(entityDo.Id);
                if (entity == null)
                    throw new UserFriendlyException("单据已被删除,请刷新!");
                // Only the approved state blocks the edit. Any other state passes, and the same
                // object is returned unchanged.
                if (entity.State == ApproveState.已审核)
                    throw new UserFriendlyException("单据已经审核,不可更改!");
            }
            return entityDo;
        }

    }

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
        /// Int-keyed copies of the two services that this constructor also hands to the generic
        /// base constructor.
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
            _managerment = managerment;
            _dapperRepository = dapperRepository;
        }
    }
}
