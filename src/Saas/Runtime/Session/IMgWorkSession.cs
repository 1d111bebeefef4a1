namespace Saas.Runtime.Session
{
    /// <summary>
    /// 工作会话
    /// </summary>
    public interface IMgWorkSession
    {
    }

    /// <summary>
    /// The session used until a real one is injected.
    /// </summary>
    public class NullMgWorkSession : IMgWorkSession
    {
        public static NullMgWorkSession Instance { get; } = new NullMgWorkSession();
    }
}
