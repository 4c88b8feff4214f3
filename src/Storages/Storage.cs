/*
 * Gives the plugin access to a local SQL Server Compact file, OrderStorage.sdf, kept in a
 * subfolder named after this assembly under the front's data storage directory. The constructor
 * builds the path and connection string, creates the folders, and creates an empty database when
 * the file is missing. Each public method opens a new DataContext on a new connection, runs one
 * operation and disposes the context, so no connection is held between calls.
 */
using System;
using System.Data.SqlServerCe;
using System.IO;
using Brarovo.Front.Api.DatecsCashRegisterPlugin.Extensions;
using Brarovo.Front.Api.DatecsCashRegisterPlugin.Interface;

namespace Brarovo.Front.Api.DatecsCashRegisterPlugin.Storages
{
    public class Storage : IStorage
    {
        /// <summary>
        /// {0} becomes the database file path. The lock timeout of 300000 ms lets a call wait up to
        /// five minutes for a lock, and a flush interval of 1 writes committed changes to disk
        /// every second.
        /// </summary>
        private const string _connectionStringFormat = "Persist Security Info = False; Data Source = {0}; File Mode = 'Read Write'; Max Database Size = 2048; SSCE:Default Lock Timeout=300000; Flush interval = 1";
        private const string _dbExtension = ".sdf";

        private static readonly ILog _log = PluginContext.Log;

        private string _connectionString;
        private string _storageFolderPath;

        private string DbFileName
        {
            get { return DbName + _dbExtension; }
        }

        private string DatabaseFileFullPath { get; set; }

        private string StorageFolderPath
        {
            get
            {
                // The path is combined once on first read and then reused.
                if (string.IsNullOrEmpty(_storageFolderPath))
                {
                    _storageFolderPath = Path.Combine(RootFolderName, SubFolderName);
                }
                return _storageFolderPath;
            }
        }

        public Storage()
        {
            PrepareEnvironment();
        }

        private void PrepareEnvironment()
        {
            // The result takes the form data storage directory, then assembly name, then
            // OrderStorage.sdf.
            DatabaseFileFullPath = Path.Combine(StorageFolderPath, DbFileName);
            _log.InfoFormat("Path to db: {0}", DatabaseFileFullPath);

            _connectionString = String.Format(
                _connectionStringFormat,
                DatabaseFileFullPath);
            _log.InfoFormat("Connection string: {0}", _connectionString);

            _log.Info("Check and open db..");
            // This must run after _connectionString is set, because creating a missing database
            // opens a context with it.
            CheckStorageFolder();
            _log.Info("Db opened");
        }

        private static string DbName
        {
            get { return "OrderStorage"; }
        }

        private static string RootFolderName
        {
            get { return PluginContext.Integration.GetDataStorageDirectoryPath(); }
        }

        private string SubFolderName
        {
            get { return GetType().Assembly.GetName().Name; }
        }

        // метод вернет контекст для работы с БД
        private DataContext GetDataContext()
        {
            return new DataContext(new SqlCeConnection(_connectionString));
        }


        private DataContext GetDataContext(SqlCeConnection connection)
        {
            if (connection == null)
            {
                throw new ArgumentNullException("connection");
            }
            return new DataContext(connection);
        }


        public void InsertOrReplace(OrderEntity orderState)
        {
            using (var dataContext = GetDataContext())
            {
                // An existing row with the same OrderId is replaced by this one.
                dataContext.InsertOrReplace(orderState);
            }
        }

        public void InsertPaymentEntity(PaymentEntity paymentEntity)
        {
            _log.StartMethod();
            using (var dataContext = GetDataContext())
            {
                // Nothing is inserted when a payment with the same PaymentId is already stored.
                dataContext.AddPaymentEntity(paymentEntity);
                _log.FinishMethod();
            }
        }

        /// <summary>
        /// Обновляет производный идентификатор заказа в базе данных.
        /// </summary>
        /// <param name="orderId">Идентификатор заказа.</param>
        /// <param name="pastOrderId">Идентификатор прошлого заказа.</param>
        public void UpdateGuid(Guid orderId, Guid pastOrderId)
        {
            _log.StartMethod();
            using (var dataContext = GetDataContext(new SqlCeConnection(_connectionString)))
            {
                dataContext.UpdateGuid(orderId, pastOrderId);
            }
            _log.FinishMethod();
        }

        /// <summary>
        /// Попытка получения объекта OrderEntity по orderId из базы данных.
        /// </summary>
        /// <param name="orderId">Идентификатор заказа</param>
        /// <returns>Объект OrderEntity или null, если объект не найден</returns>
        public OrderEntity TryGetOrderEntityByOrderId(Guid? orderId)
        {

            _log.StartMethod("orderId is", orderId);
            OrderEntity result;
            using (var dataContext = GetDataContext(new SqlCeConnection(_connectionString)))
            {
                // This matches OrderId or Id first. When nothing matches, it looks up the front
                // order and searches again by its StornedOrderId.
                result = dataContext.TryGetOrderEntity(orderId);
            }
            _log.FinishMethod("result is", result);

            return result;
        }

        private void CheckStorageFolder()
        {
            Directory.CreateDirectory(RootFolderName);
            Directory.CreateDirectory(StorageFolderPath);

            // An existing file is left as it is, so stored orders survive restarts.
            if (!File.Exists(DatabaseFileFullPath))
            {
                RecreateDatabaseAndTryRestoreDatabaseData();
            }
        }

        private void RecreateDatabaseAndTryRestoreDatabaseData()
        {
            _log.Info("Started restoring DB");
            using (var dataContext = GetDataContext(new SqlCeConnection(_connectionString)))
            {
                _log.Info("Creating clean DB");
                dataContext.Connection.Close();
                dataContext.DeleteDatabase();
                // This builds the file with the tables mapped by the context, Orders and
                // PaymentEntity.
                dataContext.CreateDatabase();
            }
        }
    }
}
