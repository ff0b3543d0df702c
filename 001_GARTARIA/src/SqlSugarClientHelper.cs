/*
 * Each method creates a new SQL Server SqlSugarClient on every call. One uses App.ConnectionString
 * and the other uses the constant below; both pass the string through AES128.Decryption first. The
 * caller owns each client and should dispose it.
 */
using syralix;

using SqlSugar;

namespace GARTARIA
{
    public class SqlSugarClientHelper
    {
        /// <summary>
        /// Used only by NewUsersSqlSugarClient, and always passed through AES128.Decryption before
        /// use.
        /// </summary>
        private const string _connectionString = 
            "<encrypted-users-connection-string>";
        public static SqlSugarClient NewSqlSugarClient()
        {
            return new SqlSugarClient(new ConnectionConfig()
            {
                ConnectionString = AES128.Decryption(App.ConnectionString),
                DbType = SqlSugar.DbType.SqlServer
            });
        }

        public static SqlSugarClient NewUsersSqlSugarClient()
        {
            return new SqlSugarClient(new ConnectionConfig()
            {
                ConnectionString = AES128.Decryption(_connectionString),
                DbType = SqlSugar.DbType.SqlServer
            });
        }
    }
}
