/*
 * Static factory behind the DbManager.Interfaces types: each interface type maps to a lambda that
 * builds a new implementation, so every call hands out a fresh object and nothing is shared
 * between callers.
 */
using System;
using System.Collections.Generic;
using DbManager.DbOperatons;
using DbManager.Interfaces;

namespace DbManager
{
    /// <summary>
    /// Hands out the implementation of each interface in DbManager.Interfaces.
    /// </summary>
    public static class DbManager
    {
        private static readonly Dictionary<Type, Func<object>> _implementations = new Dictionary<Type, Func<object>>
        {
            { typeof(IDbDocuments), () => new DbDocuments() },
            { typeof(IDbAdvancedStatistics), () => new DbAdvancedStatistics() },
            { typeof(IDbDepartment), () => new DbDepartment() },
            { typeof(IDbWarehouse), () => new DbWarehouse() },
            { typeof(IDbSuppliers), () => new DbSuppliers() },
            { typeof(IDbVat), () => new DbVat() },
            { typeof(IDbCashBarrier), () => new DbCashBarrier() },
        };

        /// <summary>
        /// Looks the requested type up in the map; a type with no entry makes the dictionary
        /// indexer throw KeyNotFoundException, and the wider overloads simply chain this one,
        /// filling their outputs left to right.
        /// </summary>
        public static void Instance<A>(out A a)
        {
            a = (A)_implementations[typeof(A)]();
        }

        public static void Instance<A, B>(out A a, out B b)
        {
            Instance(out a);
            Instance(out b);
        }

        public static void Instance<A, B, C>(out A a, out B b, out C c)
        {
            Instance(out a, out b);
            Instance(out c);
        }
    }
}
