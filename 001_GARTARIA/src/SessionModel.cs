/*
 * Plain property holder for the signed-in account and its current store; StoreId and StoreName may
 * be null, and Account must be set before it is read.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace GARTARIA
{
    public class SessionModel
    {
        public Guid AccountId { get; set; }

        public int AccountRole { get; set; }    

        public string Account { get; set; } = null!;

        public Guid? StoreId { get; set; }

        public int StoreIndex { get; set; }

        public string? StoreName { get; set; }

        public bool StorePrint { get; set; }

    }

}
