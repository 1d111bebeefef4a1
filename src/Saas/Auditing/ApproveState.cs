namespace Saas.Auditing
{
    /// <summary>
    /// 审核状态
    /// </summary>
    public enum ApproveState
    {
        未审核,
        已审核
    }

    /// <summary>
    /// An entity with an approval state.
    /// </summary>
    public interface IApproved
    {
        ApproveState State { get; set; }
    }

    /// <summary>
    /// An entity whose approval state is set when it is created.
    /// </summary>
    public interface ISetCreateApproveState
    {
    }
}
