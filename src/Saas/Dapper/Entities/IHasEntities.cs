using System.Collections.Generic;

namespace Saas.Dapper.Entities
{
    /// <summary>
    /// A document with detail lines.
    /// </summary>
    public interface IHasEntities<T>
    {
        List<T> Entities { get; set; }
    }

    /// <summary>
    /// A detail line of a document whose key is TPrimaryKey.
    /// </summary>
    public interface IIsEntities<TPrimaryKey>
    {
    }
}
