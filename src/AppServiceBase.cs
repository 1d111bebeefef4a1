/*
 * Gives application services a permission-checking base. A derived service supplies a permission
 * node and a flag. A child check joins the node with a suffix for an enum value and authorizes
 * that name through ABP's permission checker. Nothing is checked when the flag is false or when
 * the joined name is blank. A work session property starts as a null-object instance.
 */
using Abp.Application.Services;
using Abp.Authorization;
using Saas.Domain.Authorization;
using Saas.Runtime.Session;


namespace Saas.Application.Services
{
    /// <summary>
    /// 应用层基础类,添加权限检查,添加工作会话
    /// </summary>
    public abstract class AppServiceBase : ApplicationService, IAppServiceBase
    {
        /// <summary>
        /// 权限节点名称
        /// </summary>
        protected abstract string PermissionNode { get; }

        /// <summary>
        /// 是否必须检查权限
        /// </summary>
        protected abstract bool MustCheckPermission { get; }

        /// <summary>
        /// 工作会话
        /// </summary>
        public IMgWorkSession WorkSession { get; set; }

        public AppServiceBase()
        {
            // Starts with the null-object session, so reading WorkSession needs no null check
            // unless someone assigns null to it.
            WorkSession = NullMgWorkSession.Instance;
        }

        /// <summary>
        /// 检查子权限
        /// </summary>
        /// <param name="persEnum"></param>       
        protected virtual void CheckChildPermission(SaaChildPersEnum persEnum)
        {
            // When the derived service opts out, the child check returns before any name is built,
            // so ABP authorization never runs.
            if (!MustCheckPermission)
            {
                return;
            }
            CheckPermission(GetChildPermission(persEnum));
        }

        /// <summary>
        /// 检查草在权限
        /// </summary>
        /// <param name="permissionName"></param>
        protected virtual void CheckPermission(string permissionName)
        {
            // A blank name means there is nothing to authorize, so the method returns without
            // calling the permission checker.
            if (string.IsNullOrWhiteSpace(permissionName))
            {
                return;
            }
            // ABP's Authorize throws when the current user lacks the permission, which ends the
            // calling operation with that exception.
            PermissionChecker.Authorize(permissionName);
        }

        /// <summary>
        /// 获取子权限节点名称
        /// </summary>
        /// <param name="persEnum"></param>
        /// <returns></returns>
        protected virtual string GetChildPermission(SaaChildPersEnum persEnum)
        {
            // The node comes first and the suffix second, with no separator added here; a null
            // PermissionNode leaves just the suffix.
            return PermissionNode + SaaChildPersHelp.GetChildPer_(persEnum);
        }
    }
}
