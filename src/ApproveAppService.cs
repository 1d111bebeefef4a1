/*
 * Exposes batch approve, unapprove and delete operations for documents that carry an ApproveState,
 * built on the generic CRUD service. Each batch walks the requested Ids in order and reads and
 * locks each row through the Dapper repository. It then checks the row's state and a virtual
 * pre-check hook before calling the domain manager. Any failure stops the loop and is rethrown
 * with the Id prefixed, then wrapped once more as a UserFriendlyException. Updates are also
 * blocked for approved rows, and unapproval is blocked when downstream bills exist.
 */
using Abp.Application.Services.Dto;
using Abp.Domain.Entities;
using Abp.UI;
using Saas.Application.Dtos;
using Saas.Auditing;
using Saas.BillPushed;
using Saas.Domain.Authorization;
using Saas.Domain.Services;
using Saas.Dapper.Entities;
using Saas.Dapper.Repositories;
using Saas.Entities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Saas.Application.Services
{
    /// <summary>
    /// 单据应用服务
    /// </summary>
    public abstract class ApproveAppService<
        TEntity, TEntityDo, TEntityDto, TPrimaryKey,
        TCreateInputDto, TUpdateInputDto, TGetAllInput
        > :
        CrudAppService<TEntity, TEntityDo, TEntityDto
            , TPrimaryKey, TCreateInputDto, TUpdateInputDto, TGetAllInput>,
        IApproveAppService<TEntity, TEntityDo, TEntityDto
            , TPrimaryKey, TCreateInputDto, TUpdateInputDto, TGetAllInput>
        where TEntity : class, IEntity<TPrimaryKey>, ISetCreateApproveState, IApproved
        where TEntityDo : class, IEntity<TPrimaryKey>
        where TEntityDto : class, IEntityDto<TPrimaryKey>
        where TCreateInputDto : class
        where TUpdateInputDto : class, IEntityDto<TPrimaryKey>
    {
        #region 基础设施
        /// <summary>
        /// Read side of the service: the batch operations use GetAndLockAsync, while the update
        /// check uses plain GetAsync.
        /// </summary>
        readonly IDapperBaseSelect<TEntity, TPrimaryKey> _dapperRepository;
        /// <summary>
        /// 管理器
        /// </summary>
        private readonly IDomainServiceApprove<TEntity, TEntityDo, TPrimaryKey>
            _managerment;

        /// <summary>
        /// Settable so another implementation can be assigned after construction;
        /// CheckBeforeUnApprovedAsync queries it for downstream bills.
        /// </summary>
        public ILinkDownBills LinkDownBills { get; set; }
        #endregion
        #region 构造方法
        public ApproveAppService(IDomainServiceApprove<TEntity, TEntityDo, TPrimaryKey> managerment,
            IDapperBaseSelect<TEntity, TPrimaryKey> dapperRepository)
            : base(managerment, dapperRepository)
        {
            // Default null object, so CheckBeforeUnApprovedAsync can call it without a null check
            // when nothing replaces it.
            LinkDownBills = NullLinkDownBills.Instance;
            _dapperRepository = dapperRepository;
            _managerment = managerment;
        }
        #endregion
        #region 审核
        /// <summary>
        /// Returns DTOs only for the Ids approved in this call, so rows already in ApproveState.已审核
        /// are skipped and left out of the result. The first failing Id aborts the rest of the
        /// loop.
        /// </summary>
        public virtual async Task<List<TEntityDto>> BatchApprovereAsync(ListKeyDto<TPrimaryKey> input)
        {
            CheckChildPermission(SaaChildPersEnum.Approve);
            var result = new List<TEntityDto>();
            try
            {
                foreach (TPrimaryKey id in input.Ids)
                {
                    try
                    {
                        var entity = await _dapperRepository.GetAndLockAsync(id);
                        if (entity == null)
                            throw new Exception(string.Format("找不到该对象Id:{0}", id));

                        if (entity.State == ApproveState.已审核)
                            continue;

                        //审核前校验的接口
                        if (!await CheckBeforeApprovedAsync(entity))
                            throw new Exception(string.Format("Id:{0}审核前校验失败", id));

                        // The state and hook checks above run against the locked row before the
                        // manager changes its state.
                        var entityDo = await _managerment.ApprovedAsync(id, true);
                        result.Add(MapToEntityDto(entityDo));
                    }
                    catch (Exception ex)
                    {
                        // Adds the Id in front of the inner message, e.g. a failed check on Id 5
                        // becomes "[Id:5]Id:5审核前校验失败" and keeps the original as InnerException.
                        throw new Exception(string.Format("[Id:{0}]{1}", id, ex.Message), ex);
                    }
                }

            }
            catch (Exception ex)
            {
                // The outer catch turns every per-Id failure into a single UserFriendlyException,
                // with the prefix placed before the Id-tagged message.
                throw new UserFriendlyException("审核失败!" + ex.Message, ex);
            }
            return result;
        }

        /// <summary>
        /// 审核前校验,默认返回true
        /// </summary>
        protected virtual async Task<bool> CheckBeforeApprovedAsync(TEntity entity)
        {
            // Hook for derived services; returning false makes BatchApprovereAsync fail for that
            // Id.
            return await Task.FromResult(true);
        }
        #endregion
        #region 反审核
        /// <summary>
        /// Mirrors BatchApprovereAsync: it skips rows already in ApproveState.未审核, runs
        /// CheckBeforeUnApprovedAsync and wraps errors the same way.
        /// </summary>
        public virtual async Task<List<TEntityDto>> BatchUnApprovereAsync(ListKeyDto<TPrimaryKey> input)
        {
            CheckChildPermission(SaaChildPersEnum.UpApprove);
            var result = new List<TEntityDto>();
            try
            {
                foreach (TPrimaryKey id in input.Ids)
                {
                    try
                    {
                        var entity = await _dapperRepository.GetAndLockAsync(id);
                        if (entity == null)
                            throw new Exception(string.Format("找不到该对象Id:{0}", id));

                        if (entity.State == ApproveState.未审核)
                            continue;

                        //反审核前校验的接口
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

        /// <summary>
        /// 反审核前校验,默认返回true.如存在下级单据退出反审失败
        /// </summary>
        protected virtual async Task<bool> CheckBeforeUnApprovedAsync(TEntity entity)
        {
            // A non-empty downstream list throws here instead of returning false, so the caller
            // reports this message rather than its generic check-failed text.
            var downs = await LinkDownBills.GetDownAssociatedAsync(entity);
            if (downs != null && downs.Count > 0)
                throw new Exception("已有下游段单据,不允许反审核.");

            return await Task.FromResult(true);
        }
        /// <summary>
        /// 更新/添加主体对象前若已审核是否可操作
        /// <para>建议:若必要由select change去处理</para>
        /// </summary>
        protected virtual bool CannotUpOfApproveAfter => true;

        /// <summary>
        /// A non-default Id means an update, so the stored row must exist and must not be approved;
        /// a default Id (create) skips these checks. The same instance passed in is returned after
        /// the base checks.
        /// </summary>
        protected override async Task<TEntityDo> CheckEntityDoWithValueAsync(TEntityDo entityDo)
        {
            //更新 
            if (!EqualityComparer<TPrimaryKey>.Default.Equals(entityDo.Id, default))
            {
                var entity = await _dapperRepository.GetAsync(entityDo.Id);
                if (entity == null)
                    throw new UserFriendlyException("单据已被删除,请刷新!");

                if (entity.State == ApproveState.已审核 && CannotUpOfApproveAfter)
                    throw new UserFriendlyException("单据已经审核,不可更改!");
            }

            await base.CheckEntityDoWithValueAsync(entityDo);
            return entityDo;
        }
        #endregion
        #region 批量删除
        /// <summary>
        /// Deletes only rows still in ApproveState.未审核. A false from CheckBeforeDeletingAsync skips
        /// that Id without error and moves on.
        /// </summary>
        public override async Task BatchDeleteAsync(ListKeyDto<TPrimaryKey> input)
        {

            CheckChildPermission(SaaChildPersEnum.Delete);
            try
            {
                foreach (TPrimaryKey id in input.Ids)
                {
                    try
                    {
                        // Like approve and unapprove, deletion reads and locks the row first.
                        var entity = await _dapperRepository.GetAndLockAsync(id);
                        if (entity == null)
                            throw new UserFriendlyException("单据已被删除,请刷新!");

                        if (entity.State != ApproveState.未审核)
                            throw new Exception("单据已审核,不可删除!");

                        if (!await CheckBeforeDeletingAsync(entity))
                            continue;

                        await _managerment.DeleteAsync(id);

                    }
                    catch (Exception ex)
                    {
                        // Replaces this "no such entity" message with a localized one, keeping the
                        // caught exception as the inner exception.
                        if (ex.Message.Contains("There is no such an entity"))
                            ex = new Exception("单据已删除或不存在!", ex);
                        throw new Exception(string.Format("[Id:{0}]{1}", id, ex.Message), ex);
                    }
                }

            }
            catch (Exception ex)
            {
                throw new UserFriendlyException("删除失败!" + ex.Message, ex);
            }
        }
        #endregion
    }
}
