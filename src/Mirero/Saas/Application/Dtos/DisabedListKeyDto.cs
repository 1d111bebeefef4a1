/*
 * Carries the keys and the single IsDisabled value that a batch disable or enable call applies.
 */
using System.Collections.Generic;

namespace Mirero.Saas.Application.Dtos
{
    /// <summary>
    /// 主键列表和禁用状态
    /// </summary>
    public class DisabedListKeyDto<TPrimaryKey>
    {
        public List<TPrimaryKey> Ids { get; set; }

        public bool IsDisabled { get; set; }
    }
}
