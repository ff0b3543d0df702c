/*
 * Store row keyed by Guid: name, address, phone, a TimePrice and a RentPrice, and a Print flag.
 * Index is an identity column that the database assigns on insert.
 */
using SqlSugar;

namespace GARTARIA.DatabaseModels
{
    /// <summary>
    /// 门店
    /// </summary>
    public class Stores
    {
        [SugarColumn(IsPrimaryKey = true)]
        public Guid Id { get; set; }

        public string Name { get; set; } = null!;

        public string Address { get; set; } = null!;

        public string TelPhone { get; set; } = null!;

        public decimal TimePrice { get; set; }

        public decimal RentPrice { get; set; }

        public bool Print { get; set; }

        [SugarColumn(IsIdentity = true)]
        public int Index { get; set; }
    }
}
