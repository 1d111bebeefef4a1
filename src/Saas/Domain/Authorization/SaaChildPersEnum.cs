/*
 * Names the child permissions of a job and gives the suffix for each. The permission tests expect
 * checked names such as "Orders.Close" and "Customers.Disable", which are a prefix followed by one
 * of these suffixes.
 */
namespace Saas.Domain.Authorization
{
    /// <summary>
    /// 子权限
    /// </summary>
    public enum SaaChildPersEnum
    {
        Query,
        Create,
        Update,
        Delete,
        Approve,
        UpApprove,
        BatchSetClosedState,
        BatchSetDisabledState
    }

    /// <summary>
    /// 子权限帮助
    /// </summary>
    public static class SaaChildPersHelp
    {
        /// <summary>
        /// The suffix of a child permission, separator included, e.g. ".Close".
        /// </summary>
        public static string GetChildPer_(SaaChildPersEnum persEnum)
        {
            switch (persEnum)
            {
                case SaaChildPersEnum.Query: return ".Query";
                case SaaChildPersEnum.Create: return ".Create";
                case SaaChildPersEnum.Update: return ".Update";
                case SaaChildPersEnum.Delete: return ".Delete";
                case SaaChildPersEnum.Approve: return ".Approve";
                // UpApprove gives ".UnApprove", not ".UpApprove", and the permission tests expect
                // "Orders.UnApprove".
                case SaaChildPersEnum.UpApprove: return ".UnApprove";
                case SaaChildPersEnum.BatchSetClosedState: return ".Close";
                case SaaChildPersEnum.BatchSetDisabledState: return ".Disable";
                // A value outside the eight named members, such as a cast integer, gets an empty
                // suffix and no exception.
                default: return string.Empty;
            }
        }
    }
}
