// Stand-in for the Azure Mobile Apps client (not served): the LINQ query over a sync table. Local
// queries run in memory over the table's rows; a pull turns the query's Where clauses into $filter.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;

namespace Microsoft.WindowsAzure.MobileServices
{
    public interface IMobileServiceTableQuery<T>
    {
        IMobileServiceTableQuery<T> Where(Expression<Func<T, bool>> predicate);

        IMobileServiceTableQuery<U> Select<U>(Expression<Func<T, U>> selector);

        IMobileServiceTableQuery<T> Take(int count);

        Task<List<T>> ToListAsync();

        Task<IEnumerable<T>> ToEnumerableAsync();
    }

    /// <summary>
    /// What a query needs from the table it was made from.
    /// </summary>
    internal interface IQuerySource
    {
        MobileServiceClient Client { get; }

        /// <summary>The constant that stands for the rows in every query built on this table.</summary>
        ConstantExpression Root { get; }

        /// <summary>The table's current rows, as a queryable of the same type as Root.</summary>
        Task<IQueryable> ReadRowsAsync();
    }

    internal sealed class MobileServiceTableQuery<T> : IMobileServiceTableQuery<T>
    {
        internal MobileServiceTableQuery(IQuerySource source, IQueryable<T> query)
        {
            Source = source;
            Query = query;
        }

        internal IQuerySource Source { get; }

        internal IQueryable<T> Query { get; }

        public IMobileServiceTableQuery<T> Where(Expression<Func<T, bool>> predicate)
        {
            return new MobileServiceTableQuery<T>(Source, Queryable.Where(Query, predicate));
        }

        public IMobileServiceTableQuery<U> Select<U>(Expression<Func<T, U>> selector)
        {
            return new MobileServiceTableQuery<U>(Source, Queryable.Select(Query, selector));
        }

        public IMobileServiceTableQuery<T> Take(int count)
        {
            return new MobileServiceTableQuery<T>(Source, Queryable.Take(Query, count));
        }

        public async Task<List<T>> ToListAsync()
        {
            var rows = await Source.ReadRowsAsync();
            var expression = new RootReplacer(Source.Root, Expression.Constant(rows, Source.Root.Type)).Visit(Query.Expression);
            return rows.Provider.CreateQuery<T>(expression).ToList();
        }

        public async Task<IEnumerable<T>> ToEnumerableAsync()
        {
            return await ToListAsync();
        }

        /// <summary>
        /// The Where clauses as one OData $filter expression, or null when there are none.
        /// </summary>
        internal string GetODataFilter()
        {
            return ODataFilterWriter.Write(Query.Expression, Source.Client);
        }

        private sealed class RootReplacer : ExpressionVisitor
        {
            private readonly ConstantExpression _root;
            private readonly Expression _rows;

            public RootReplacer(ConstantExpression root, Expression rows)
            {
                _root = root;
                _rows = rows;
            }

            protected override Expression VisitConstant(ConstantExpression node)
            {
                return ReferenceEquals(node.Value, _root.Value) ? _rows : node;
            }
        }
    }
}
