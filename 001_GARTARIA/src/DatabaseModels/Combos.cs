/*
 * Renewal package row keyed by Guid, holding a name, a month count and a decimal price.
 */
using SqlSugar;

namespace GARTARIA.DatabaseModels
{
    /// <summary>
    /// 续期套餐
    /// </summary>
    public class Combos
    {
        [SugarColumn(IsPrimaryKey = true)]
        public Guid Id { get; set; }

        public string Name { get; set; } = null!;

        public int Month { get; set; }

        public decimal Price { get; set; }
    }
}
