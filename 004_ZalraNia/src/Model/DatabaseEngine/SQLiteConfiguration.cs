using System.Data.Common;
using System.Data.Entity;
using System.Data.Entity.Core.Common;
using System.Data.Entity.Infrastructure;
using System.Data.SQLite;
using System.Data.SQLite.EF6;

namespace ZalraNia.Model.DatabaseEngine
{
    /// <summary>
    /// EF6 over System.Data.SQLite, set in code (there is no app.config). The contexts name it
    /// with DbConfigurationType, so EF doesn't search the assembly for a configuration.
    /// </summary>
    public class SQLiteConfiguration : DbConfiguration
    {
        public SQLiteConfiguration()
        {
            SetProviderFactory("System.Data.SQLite", SQLiteFactory.Instance);
            SetProviderFactory("System.Data.SQLite.EF6", SQLiteProviderFactory.Instance);
            SetProviderServices("System.Data.SQLite", (DbProviderServices)SQLiteProviderFactory.Instance.GetService(typeof(DbProviderServices)));
            SetProviderFactoryResolver(new SQLiteProviderFactoryResolver());
        }

        /// <summary>
        /// The provider's connection doesn't tell EF its factory: give SQLiteFactory for it.
        /// </summary>
        private class SQLiteProviderFactoryResolver : IDbProviderFactoryResolver
        {
            public DbProviderFactory ResolveProviderFactory(DbConnection connection)
            {
                if (connection is SQLiteConnection)
                    return SQLiteFactory.Instance;
                return DbProviderFactories.GetFactory(connection);
            }
        }
    }
}
