/*
 * One page of a paged query: the total row count across all pages and the rows of this page.
 */
using System.Collections.Generic;

namespace Selvania.Model.Map
{
    /// <summary>
    /// 分页数据：总行数与当前页
    /// </summary>
    public class CommonResultModel<T>
    {
        public int Total { get; set; }

        public List<T> DataList { get; set; }
    }
}
