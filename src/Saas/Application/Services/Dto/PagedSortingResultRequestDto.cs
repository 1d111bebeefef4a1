namespace Saas.Application.Services.Dto
{
    /// <summary>
    /// 分页请求
    /// </summary>
    public interface IPageResultRequest
    {
        /// <summary>
        /// The page, from 1.
        /// </summary>
        int PageNumber { get; set; }

        int ItemsPerPage { get; set; }
    }

    /// <summary>
    /// 排序请求
    /// </summary>
    public interface ISortingResultRequest
    {
        string SortingProperty { get; set; }

        bool Ascending { get; set; }
    }

    /// <summary>
    /// 分页排序请求: the first page of 20, by Id ascending, unless the input says otherwise.
    /// </summary>
    public class PagedSortingResultRequestDto : IPageResultRequest, ISortingResultRequest
    {
        public int PageNumber { get; set; } = 1;

        public int ItemsPerPage { get; set; } = 20;

        public string SortingProperty { get; set; } = "Id";

        public bool Ascending { get; set; } = true;
    }
}
