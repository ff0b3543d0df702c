/*
 * Stand-in for SqlSugarCore, a package this build does without: only the members GARTARIA calls. It does the
 * real work by handing the LINQ expressions on to linq2db, which turns them into SQL, with
 * Microsoft.Data.SqlClient behind DbType.SqlServer. Tables and columns are named as the classes and
 * properties; SugarColumn is linq2db's column attribute, so IsPrimaryKey and IsIdentity map as they
 * read. A failed connection or command surfaces as SqlSugarException.
 */
using System.Data.Common;
using System.Linq.Expressions;
using System.Reflection;
using LinqToDB;
using LinqToDB.Async;
using LinqToDB.Data;
using LinqToDB.DataProvider.SqlServer;
using LinqToDB.Mapping;

namespace SqlSugar;

public enum DbType { SqlServer }

public enum OrderByType { Asc, Desc }

public class ConnectionConfig
{
    public string ConnectionString { get; set; } = "";
    public DbType DbType { get; set; }
}

public class SqlSugarException : Exception
{
    public SqlSugarException(string message, Exception innerException) : base(message, innerException) { }
}

[AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
public class SugarColumnAttribute : ColumnAttribute { }

/// <summary>
/// AggregateSum and AggregateCount stand for the sum and count of a group inside GroupBy(...).Select(...).
/// </summary>
public static class SqlFunc
{
    public static TResult AggregateSum<TResult>(TResult value) => throw new NotSupportedException("AggregateSum 只能用于分组查询");

    public static int AggregateCount<T>(T value) => throw new NotSupportedException("AggregateCount 只能用于分组查询");
}

public class SqlSugarClient : IDisposable
{
    private readonly DataConnection db;

    public SqlSugarClient(ConnectionConfig config)
    {
        db = new DataConnection(new DataOptions().UseSqlServer(config.ConnectionString, SqlServerVersion.v2012, SqlServerProvider.MicrosoftDataSqlClient));
        Ado = new AdoProvider(this);
    }

    public AdoProvider Ado { get; }

    public SugarQueryable<T> Queryable<T>() where T : class, new() => new(this, db.GetTable<T>());

    public SugarQueryable<T> UnionAll<T>(params SugarQueryable<T>[] queries) =>
        new(this, queries.Select(q => q.Query).Aggregate((all, next) => all.Concat(next)));

    public SugarCommand Insertable<T>(T entity) where T : class, new() => new(this, () => db.InsertAsync(entity));

    public SugarCommand Updateable<T>(T entity) where T : class, new() => new(this, () => db.UpdateAsync(entity));

    public SugarCommand Updateable<T>(List<T> entities) where T : class, new() => new(this, async () =>
    {
        var count = 0;
        foreach (var entity in entities) count += await db.UpdateAsync(entity);
        return count;
    });

    public SugarCommand Deleteable<T>(object primaryKey) where T : class, new()
    {
        var key = typeof(T).GetProperties().First(p => p.GetCustomAttribute<SugarColumnAttribute>()?.IsPrimaryKey == true);
        var d = Expression.Parameter(typeof(T), "d");
        var predicate = Expression.Lambda<Func<T, bool>>(Expression.Equal(Expression.Property(d, key), Expression.Constant(primaryKey, key.PropertyType)), d);
        return new(this, () => db.GetTable<T>().Where(predicate).DeleteAsync());
    }

    public SugarCommand Deleteable<T>(List<T> entities) where T : class, new() => new(this, async () =>
    {
        var count = 0;
        foreach (var entity in entities) count += await db.DeleteAsync(entity);
        return count;
    });

    public void BeginTran() => Run(() => db.BeginTransaction());

    public void CommitTran() => Run(db.CommitTransaction);

    public void RollbackTran() => Run(db.RollbackTransaction);

    public void Dispose() => db.Dispose();

    internal ITable<T> Table<T>() where T : class => db.GetTable<T>();

    internal List<T> Query<T>(string sql)
    {
        List<T> result = null!;
        Run(() => result = db.Query<T>(sql).ToList());
        return result;
    }

    internal Task<TResult> SumAsync<TResult>(IQueryable<TResult> values)
    {
        var sum = typeof(AsyncExtensions).GetMethod(nameof(AsyncExtensions.SumAsync), new[] { typeof(IQueryable<TResult>), typeof(CancellationToken) })!;
        return RunAsync(() => (Task<TResult>)sum.Invoke(null, new object[] { values, CancellationToken.None })!);
    }

    internal async Task<T> RunAsync<T>(Func<Task<T>> action)
    {
        try
        {
            return await action();
        }
        catch (DbException ex)
        {
            throw new SqlSugarException(ex.Message, ex);
        }
    }

    private static void Run(Action action)
    {
        try
        {
            action();
        }
        catch (DbException ex)
        {
            throw new SqlSugarException(ex.Message, ex);
        }
    }
}

public class AdoProvider
{
    private readonly SqlSugarClient client;

    internal AdoProvider(SqlSugarClient client) => this.client = client;

    public List<T> SqlQuery<T>(string sql) => client.Query<T>(sql);
}

public class SugarCommand
{
    private readonly SqlSugarClient client;
    private readonly Func<Task<int>> command;

    internal SugarCommand(SqlSugarClient client, Func<Task<int>> command)
    {
        this.client = client;
        this.command = command;
    }

    public Task<int> ExecuteCommandAsync() => client.RunAsync(command);
}

public class SugarQueryable<T>
{
    private readonly SqlSugarClient client;
    private LambdaExpression? groupKey;
    private readonly List<(LambdaExpression Key, OrderByType Type)> groupOrders = new();
    private bool distinct;

    internal SugarQueryable(SqlSugarClient client, IQueryable<T> query)
    {
        this.client = client;
        Query = query;
    }

    internal IQueryable<T> Query { get; private set; }

    public SugarQueryable<T> Where(Expression<Func<T, bool>> predicate)
    {
        Query = Query.Where(predicate);
        return this;
    }

    public SugarQueryable<T> WhereIF(bool condition, Expression<Func<T, bool>> predicate) => condition ? Where(predicate) : this;

    /// <summary>
    /// Distinct only sets a flag that Select reads, so in this stub it has no effect unless a
    /// Select follows on the same query, and ToListAsync or CountAsync straight after it keep
    /// duplicate rows; SqlSugar itself puts DISTINCT into the query however it ends.
    /// </summary>
    public SugarQueryable<T> Distinct()
    {
        distinct = true;
        return this;
    }

    /// <summary>
    /// The key is used only by a later Select, so a query ended by ToListAsync or CountAsync
    /// without a Select runs ungrouped in this stub, unlike SqlSugar, which adds GROUP BY to the
    /// query itself.
    /// </summary>
    public SugarQueryable<T> GroupBy<TKey>(Expression<Func<T, TKey>> key)
    {
        groupKey = key;
        return this;
    }

    public SugarQueryable<T> OrderBy<TKey>(Expression<Func<T, TKey>> key, OrderByType type = OrderByType.Asc)
    {
        if (groupKey != null)
        {
            groupOrders.Add((key, type));
        }
        else
        {
            Query = type == OrderByType.Desc ? Query.OrderByDescending(key) : Query.OrderBy(key);
        }
        return this;
    }

    public SugarQueryable<TResult> Select<TResult>(Expression<Func<T, TResult>> selector)
    {
        var result = groupKey == null ? Query.Select(selector) : SelectGroups<TResult>(groupKey, selector);
        return new(client, distinct ? result.Distinct() : result);
    }

    public SugarQueryable<T, T2> LeftJoin<T2>(Expression<Func<T, T2, bool>> on) where T2 : class =>
        new(client, LinqExtensions.LeftJoin(Query, client.Table<T2>(), on, (a, b) => new JoinRow<T, T2> { Item1 = a, Item2 = b }));

    public async Task<T> FirstAsync() => (await client.RunAsync(() => Query.FirstOrDefaultAsync()))!;

    public async Task<T> FirstAsync(Expression<Func<T, bool>> predicate) => (await client.RunAsync(() => Query.FirstOrDefaultAsync(predicate)))!;

    public Task<List<T>> ToListAsync() => client.RunAsync(() => Query.ToListAsync());

    public Task<List<T>> ToPageListAsync(int pageIndex, int pageSize) =>
        client.RunAsync(() => Query.Skip((Math.Max(pageIndex, 1) - 1) * pageSize).Take(pageSize).ToListAsync());

    public Task<int> CountAsync() => client.RunAsync(() => Query.CountAsync());

    public Task<TResult> SumAsync<TResult>(Expression<Func<T, TResult>> selector) => client.SumAsync(Query.Select(selector));

    public Task<bool> AnyAsync() => client.RunAsync(() => Query.AnyAsync());

    public Task<bool> AnyAsync(Expression<Func<T, bool>> predicate) => client.RunAsync(() => Query.AnyAsync(predicate));

    public string ToSqlString() => Query.ToSqlQuery().Sql;

    /// <summary>
    /// Groups by the key, orders the groups and projects each one: in the order and the selector an
    /// expression equal to the key stands for the group's key, AggregateSum(x) for the sum of x over
    /// the group and AggregateCount(x) for the group's count.
    /// </summary>
    private IQueryable<TResult> SelectGroups<TResult>(LambdaExpression key, LambdaExpression selector)
    {
        var grouping = typeof(IGrouping<,>).MakeGenericType(key.ReturnType, typeof(T));
        var g = Expression.Parameter(grouping, "g");
        var groups = Query.Provider.CreateQuery(Expression.Call(typeof(Queryable), nameof(Queryable.GroupBy), new[] { typeof(T), key.ReturnType }, Query.Expression, Expression.Quote(key)));
        foreach (var (order, type) in groupOrders)
        {
            var byGroup = Expression.Lambda(new GroupRewriter(key, order, g).Visit(order.Body)!, g);
            groups = groups.Provider.CreateQuery(Expression.Call(typeof(Queryable), type == OrderByType.Desc ? nameof(Queryable.OrderByDescending) : nameof(Queryable.OrderBy),
                new[] { grouping, byGroup.ReturnType }, groups.Expression, Expression.Quote(byGroup)));
        }
        var project = Expression.Lambda(new GroupRewriter(key, selector, g).Visit(selector.Body)!, g);
        return groups.Provider.CreateQuery<TResult>(Expression.Call(typeof(Queryable), nameof(Queryable.Select), new[] { grouping, typeof(TResult) }, groups.Expression, Expression.Quote(project)));
    }

    private class GroupRewriter : ExpressionVisitor
    {
        private readonly ParameterExpression item;
        private readonly string key;
        private readonly ParameterExpression group;

        public GroupRewriter(LambdaExpression groupKey, LambdaExpression lambda, ParameterExpression group)
        {
            item = lambda.Parameters[0];
            key = new ParameterReplacer(groupKey.Parameters.Zip(new Expression[] { item })).Visit(groupKey.Body).ToString();
            this.group = group;
        }

        public override Expression? Visit(Expression? node) =>
            node != null && node.NodeType != ExpressionType.Parameter && node.ToString() == key ? Expression.Property(group, "Key") : base.Visit(node);

        protected override Expression VisitMethodCall(MethodCallExpression node) => node.Method.Name switch
        {
            nameof(SqlFunc.AggregateSum) when node.Method.DeclaringType == typeof(SqlFunc) =>
                Expression.Call(typeof(Enumerable), nameof(Enumerable.Sum), new[] { item.Type }, group, Expression.Lambda(node.Arguments[0], item)),
            nameof(SqlFunc.AggregateCount) when node.Method.DeclaringType == typeof(SqlFunc) =>
                Expression.Call(typeof(Enumerable), nameof(Enumerable.Count), new[] { item.Type }, group),
            _ => base.VisitMethodCall(node)
        };
    }
}

public class JoinRow<T1, T2>
{
    public T1 Item1 { get; set; } = default!;
    public T2 Item2 { get; set; } = default!;
}

public class JoinRow<T1, T2, T3> : JoinRow<T1, T2>
{
    public T3 Item3 { get; set; } = default!;
}

public class JoinRow<T1, T2, T3, T4> : JoinRow<T1, T2, T3>
{
    public T4 Item4 { get; set; } = default!;
}

/// <summary>
/// A left-joined query: each lambda of the joined tables' parameters is read against one row that
/// holds them as Item1, Item2, ...
/// </summary>
public abstract class JoinedQueryable<TRow>
{
    internal JoinedQueryable(SqlSugarClient client, IQueryable<TRow> rows)
    {
        Client = client;
        Rows = rows;
    }

    internal SqlSugarClient Client { get; }

    internal IQueryable<TRow> Rows { get; private set; }

    public Task<int> CountAsync() => Client.RunAsync(() => Rows.CountAsync());

    protected void AddWhere(LambdaExpression predicate) => Rows = Rows.Where(OnRow<bool>(predicate));

    protected SugarQueryable<TResult> SelectRows<TResult>(LambdaExpression selector) => new(Client, Rows.Select(OnRow<TResult>(selector)));

    protected Task<TResult> SumRows<TResult>(LambdaExpression selector) => Client.SumAsync(Rows.Select(OnRow<TResult>(selector)));

    protected IQueryable<TNextRow> Join<TNext, TNextRow>(LambdaExpression on) where TNext : class
    {
        var row = Expression.Parameter(typeof(TRow), "row");
        var next = Expression.Parameter(typeof(TNext), "next");
        var items = on.Parameters.SkipLast(1).Select((p, i) => (Expression)Expression.Property(row, "Item" + (i + 1))).Append(next).ToList();
        var predicate = Expression.Lambda<Func<TRow, TNext, bool>>(new ParameterReplacer(on.Parameters.Zip(items)).Visit(on.Body), row, next);
        var result = Expression.Lambda<Func<TRow, TNext, TNextRow>>(
            Expression.MemberInit(Expression.New(typeof(TNextRow)), items.Select((item, i) => Expression.Bind(typeof(TNextRow).GetProperty("Item" + (i + 1))!, item))), row, next);
        return LinqExtensions.LeftJoin(Rows, Client.Table<TNext>(), predicate, result);
    }

    private static Expression<Func<TRow, TResult>> OnRow<TResult>(LambdaExpression lambda)
    {
        var row = Expression.Parameter(typeof(TRow), "row");
        var items = lambda.Parameters.Select((p, i) => (Expression)Expression.Property(row, "Item" + (i + 1)));
        return Expression.Lambda<Func<TRow, TResult>>(new ParameterReplacer(lambda.Parameters.Zip(items)).Visit(lambda.Body), row);
    }
}

public class SugarQueryable<T, T2> : JoinedQueryable<JoinRow<T, T2>>
{
    internal SugarQueryable(SqlSugarClient client, IQueryable<JoinRow<T, T2>> rows) : base(client, rows) { }

    public SugarQueryable<T, T2> Where(Expression<Func<T, T2, bool>> predicate)
    {
        AddWhere(predicate);
        return this;
    }

    public SugarQueryable<TResult> Select<TResult>(Expression<Func<T, T2, TResult>> selector) => SelectRows<TResult>(selector);

    public Task<TResult> SumAsync<TResult>(Expression<Func<T, T2, TResult>> selector) => SumRows<TResult>(selector);

    public SugarQueryable<T, T2, T3> LeftJoin<T3>(Expression<Func<T, T2, T3, bool>> on) where T3 : class => new(Client, Join<T3, JoinRow<T, T2, T3>>(on));
}

public class SugarQueryable<T, T2, T3> : JoinedQueryable<JoinRow<T, T2, T3>>
{
    internal SugarQueryable(SqlSugarClient client, IQueryable<JoinRow<T, T2, T3>> rows) : base(client, rows) { }

    public SugarQueryable<T, T2, T3> Where(Expression<Func<T, T2, T3, bool>> predicate)
    {
        AddWhere(predicate);
        return this;
    }

    public SugarQueryable<T, T2, T3> WhereIF(bool condition, Expression<Func<T, T2, T3, bool>> predicate) => condition ? Where(predicate) : this;

    public SugarQueryable<TResult> Select<TResult>(Expression<Func<T, T2, T3, TResult>> selector) => SelectRows<TResult>(selector);

    public SugarQueryable<T, T2, T3, T4> LeftJoin<T4>(Expression<Func<T, T2, T3, T4, bool>> on) where T4 : class => new(Client, Join<T4, JoinRow<T, T2, T3, T4>>(on));
}

public class SugarQueryable<T, T2, T3, T4> : JoinedQueryable<JoinRow<T, T2, T3, T4>>
{
    internal SugarQueryable(SqlSugarClient client, IQueryable<JoinRow<T, T2, T3, T4>> rows) : base(client, rows) { }

    public SugarQueryable<T, T2, T3, T4> Where(Expression<Func<T, T2, T3, T4, bool>> predicate)
    {
        AddWhere(predicate);
        return this;
    }

    public SugarQueryable<T, T2, T3, T4> WhereIF(bool condition, Expression<Func<T, T2, T3, T4, bool>> predicate) => condition ? Where(predicate) : this;

    public SugarQueryable<TResult> Select<TResult>(Expression<Func<T, T2, T3, T4, TResult>> selector) => SelectRows<TResult>(selector);
}

internal class ParameterReplacer : ExpressionVisitor
{
    private readonly Dictionary<ParameterExpression, Expression> map;

    public ParameterReplacer(IEnumerable<(ParameterExpression Parameter, Expression With)> pairs) => map = pairs.ToDictionary(p => p.Parameter, p => p.With);

    protected override Expression VisitParameter(ParameterExpression node) => map.TryGetValue(node, out var with) ? with : node;
}
