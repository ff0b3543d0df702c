/*
 * Generic date-and-count pair whose two types the caller chooses.
 */
namespace GARTARIA.Models
{
    /// <summary>
    /// 按日期分组的计数
    /// </summary>
    public class group_date_count<TDate, TCount>
    {
        public TDate Date { get; set; } = default!;

        public TCount Count { get; set; } = default!;
    }
}
