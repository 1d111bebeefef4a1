namespace Saas.Entities
{
    /// <summary>
    /// An entity that can be closed and reopened.
    /// </summary>
    public interface IHasClosed
    {
        bool IsClosed { get; set; }
    }

    /// <summary>
    /// An entity that can be disabled and enabled.
    /// </summary>
    public interface IHasDisabled
    {
    }
}
