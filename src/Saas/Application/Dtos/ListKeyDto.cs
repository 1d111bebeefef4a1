/*
 * Carries the list of ids that a batch job works on, and for closing also the IsClosed state to
 * set on them.
 */
using System.Collections.Generic;

namespace Saas.Application.Dtos
{
    /// <summary>
    /// 主键列表
    /// </summary>
    public class ListKeyDto<TPrimaryKey>
    {
        public List<TPrimaryKey> Ids { get; set; }
    }

    /// <summary>
    /// 主键列表和关闭状态
    /// </summary>
    public class ClosedListKeyDto<TPrimaryKey> : ListKeyDto<TPrimaryKey>
    {
        public bool IsClosed { get; set; }
    }
}
