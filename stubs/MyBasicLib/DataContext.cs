// 代替品：厂商自有库 MyBasicLib 的 ORMLiteV2.DataContext（无包源提供），转交给 linq2db 与 SQLite。
using LinqToDB;
using LinqToDB.Data;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.Linq.Expressions;
using System.Transactions;

namespace MyBasicLib.Data.ORMLiteV2
{
    /// <summary>
    /// 数据上下文：查询立即执行，增改在 SubmitChanges 时于一个事务中执行
    /// </summary>
    public class DataContext
    {
        private readonly DataConnection connection;
        private readonly List<Action<DataConnection>> changes = new List<Action<DataConnection>>();

        public DataContext()
            : this(ConfigurationManager.ConnectionStrings["DefaultConnectionString"].ConnectionString)
        {
        }

        public DataContext(string connectionString)
        {
            connection = new DataConnection(new DataOptions().UseSQLite(connectionString));
        }

        public ITable<T> GetTable<T>() where T : class
        {
            return connection.GetTable<T>();
        }

        public void Insert<T>(T entity) where T : class
        {
            changes.Add(db => db.Insert(entity));
        }

        public void Update<T>(T entity) where T : class
        {
            changes.Add(db => db.Update(entity));
        }

        public void Update<T>(Expression<Func<T, T>> setter, Expression<Func<T, bool>> where) where T : class
        {
            changes.Add(db => db.GetTable<T>().Where(where).Update(setter));
        }

        /// <summary>
        /// 在一个事务中提交所有增改；有外围事务（TransactionScope）时，随它提交或回滚
        /// </summary>
        public void SubmitChanges()
        {
            var transaction = connection.BeginTransaction();
            try
            {
                changes.ForEach(change => change(connection));
                if (Transaction.Current == null)
                {
                    transaction.Commit();
                }
                else
                {
                    Transaction.Current.EnlistVolatile(new AmbientEnlistment(transaction), EnlistmentOptions.None);
                    transaction = null;
                }
            }
            finally
            {
                changes.Clear();
                transaction?.Dispose();
            }
        }

        /// <summary>
        /// 外围事务结束时提交或回滚本库的事务
        /// </summary>
        private class AmbientEnlistment : IEnlistmentNotification
        {
            private readonly DataConnectionTransaction transaction;

            public AmbientEnlistment(DataConnectionTransaction transaction)
            {
                this.transaction = transaction;
            }

            public void Prepare(PreparingEnlistment preparingEnlistment)
            {
                preparingEnlistment.Prepared();
            }

            public void Commit(Enlistment enlistment)
            {
                transaction.Commit();
                transaction.Dispose();
                enlistment.Done();
            }

            public void Rollback(Enlistment enlistment)
            {
                transaction.Dispose();
                enlistment.Done();
            }

            public void InDoubt(Enlistment enlistment)
            {
                Rollback(enlistment);
            }
        }
    }
}
