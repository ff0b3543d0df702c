/*
 * Generic date-and-amount pair whose two types the caller chooses.
 */
namespace GARTARIA.Models
{
    /// <summary>
    /// 按日期分组的金额
    /// </summary>
    public class group_date_amount<TDate, TAmount>
    {
        public TDate Date { get; set; } = default!;

        public TAmount Amount { get; set; } = default!;
    }
}
