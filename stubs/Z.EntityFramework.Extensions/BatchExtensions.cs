// Stand-in for Z.EntityFramework.Extensions (not served here): its set-based DeleteFromQuery and
// UpdateFromQuery, handed on to linq2db's Delete and Update. Nothing is loaded into memory.
using System;
using System.Linq;
using System.Linq.Expressions;
using LinqToDB;

namespace System.Data.Entity
{
    public static class BatchExtensions
    {
        /// <summary>
        /// Deletes the rows of the query in one statement
        /// </summary>
        public static int DeleteFromQuery<T>(this IQueryable<T> query)
        {
            return LinqExtensions.Delete(query);
        }

        /// <summary>
        /// Sets the members that the expression names on the rows of the query, in one statement
        /// </summary>
        public static int UpdateFromQuery<T>(this IQueryable<T> query, Expression<Func<T, T>> updateFactory)
        {
            return LinqExtensions.Update(query, updateFactory);
        }
    }
}
