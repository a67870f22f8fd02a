namespace Lanlavik.Data.SqlClient
{
    using System;
    using System.Diagnostics.CodeAnalysis;

    /// <summary>
    /// Classe utilitaire liée aux versions de SqlServer.
    /// </summary>
    public static class SqlServerVersionHelper
    {
        #region Constantes

        /// <summary>
        /// Version 10.0.1600.22 de SqlServer 2008 RTM.
        /// </summary>
        public static readonly Version Sql2008 = new Version("10.0.1600.22");

        /// <summary>
        /// Version 10.0.2531.0 de SqlServer 2008 Service pack 1.
        /// </summary>
        public static readonly Version Sql2008SP1 = new Version("10.0.2531.0");

        /// <summary>
        /// Version 10.0.4000.0 de SqlServer 2008 Service pack 2.
        /// </summary>
        public static readonly Version Sql2008SP2 = new Version("10.0.4000.0");

        /// <summary>
        /// Version 10.0.5500.0 de SqlServer 2008 Service pack 3.
        /// </summary>
        public static readonly Version Sql2008SP3 = new Version("10.00.5500.0");

        /// <summary>
        /// Version 10.50.1600.1 de SqlServer 2008 R2 RTM.
        /// </summary>
        public static readonly Version Sql2008R2 = new Version("10.50.1600.1");

        /// <summary>
        /// Version 10.50.2500.0 de SqlServer 2008 R2 Service pack 1.
        /// </summary>
        public static readonly Version Sql2008R2SP1 = new Version("10.50.2500.0");

        /// <summary>
        /// Version 10.50.4000.0 de SqlServer 2008 R2 Service pack 2.
        /// </summary>
        public static readonly Version Sql2008R2SP2 = new Version("10.50.4000.0");

        /// <summary>
        /// Version 10.50.6000.34 de SqlServer 2008 R2 Service pack 3.
        /// </summary>
        public static readonly Version Sql2008R2SP3 = new Version("10.50.6000.34");

        /// <summary>
        /// Version 10.0.6000.29 de SqlServer 2008 Service pack 4.
        /// </summary>
        public static readonly Version Sql2008SP4 = new Version("10.0.6000.29");

        /// <summary>
        /// Version 11.0.2100.60 de SqlServer 2012 RTM.
        /// </summary>
        public static readonly Version Sql2012 = new Version("11.0.2100.60");

        /// <summary>
        /// Version 11.0.3000.0 de SqlServer 2012 Service pack 1.
        /// </summary>
        public static readonly Version Sql2012SP1 = new Version("11.0.3000.0");

        /// <summary>
        /// Version 11.0.5058.0 de SqlServer 2012 Service pack 2.
        /// </summary>
        public static readonly Version Sql2012SP2 = new Version("11.0.5058.0");

        /// <summary>
        /// Version 11.0.6020.0 de SqlServer 2012 Service pack 3.
        /// </summary>
        public static readonly Version Sql2012SP3 = new Version("11.0.6020.0");

        /// <summary>
        /// Version 12.0.2000.8 de SqlServer 2014 RTM.
        /// </summary>
        public static readonly Version Sql2014 = new Version("12.0.2000.8");

        /// <summary>
        /// Version 12.0.4100.1 de SqlServer 2014 Service pack 1.
        /// </summary>
        public static readonly Version Sql2014SP1 = new Version("12.0.4100.1");

        /// <summary>
        /// Version 12.0.5000.0 de SqlServer 2014 Service pack 2.
        /// </summary>
        public static readonly Version Sql2014SP2 = new Version("12.0.5000.0");

        /// <summary>
        /// Version 13.0.1601.5 de SqlServer 2016 RTM.
        /// </summary>
        public static readonly Version Sql2016 = new Version("13.0.1601.5");

        /// <summary>
        /// Version 13.0.4001.0 de SqlServer 2016 Service pack 1.
        /// </summary>
        public static readonly Version Sql2016SP1 = new Version("13.0.4001.0");

        /// <summary>
        /// Label lié à la version 13.0.1601.5 de SqlServer 2016.
        /// </summary>
        public static readonly String Sql2016Label = "SQL Server 2016";

        /// <summary>
        /// Label lié à la version 13.0.4001.0 de SqlServer 2016 Service Pack 1.
        /// </summary>
        public static readonly String Sql2016SP1Label = "SQL Server 2016 Service Pack 1";

        /// <summary>
        /// Label lié à la version 12.0.2000.8 de SqlServer 2014.
        /// </summary>
        public static readonly String Sql2014Label = "SQL Server 2014";

        /// <summary>
        /// Label lié à la version 12.0.4100.1 de SqlServer 2014 Service Pack 1.
        /// </summary>
        public static readonly String Sql2014SP1Label = "SQL Server 2014 Service Pack 1";

        /// <summary>
        /// Label lié à la version 12.0.5000.0 de SqlServer 2014 Service Pack 2.
        /// </summary>
        public static readonly String Sql2014SP2Label = "SQL Server 2014 Service Pack 2";

        /// <summary>
        /// Label lié à la version 11.0.2100.60 de SqlServer 2012.
        /// </summary>
        public static readonly String Sql2012Label = "SQL Server 2012";

        /// <summary>
        /// Label lié à la version 11.0.3000.0 de SqlServer 2012 Service Pack 1.
        /// </summary>
        public static readonly String Sql2012SP1Label = "SQL Server 2012 Service Pack 1";

        /// <summary>
        /// Label lié à la version 11.0.5058.0 de SqlServer 2012 Service Pack 2.
        /// </summary>
        public static readonly String Sql2012SP2Label = "SQL Server 2012 Service Pack 2";

        /// <summary>
        /// Label lié à la version 11.0.6020.0 de SqlServer 2012 Service Pack 3.
        /// </summary>
        public static readonly String Sql2012SP3Label = "SQL Server 2012 Service Pack 3";

        /// <summary>
        /// Label lié à la version 10.50.1600.1 de SqlServer 2008 R2.
        /// </summary>
        public static readonly String Sql2008R2Label = "SQL Server 2008 R2";

        /// <summary>
        /// Label lié à la version 10.50.2500.0 de SqlServer 2008 R2 Service Pack 1.
        /// </summary>
        public const String Sql2008R2SP1Label = "SQL Server 2008 R2 Service Pack 1";

        /// <summary>
        /// Label lié à la version 10.50.4000.0 de SqlServer 2008 R2 Service Pack 2.
        /// </summary>
        public static readonly String Sql2008R2SP2Label = "SQL Server 2008 R2 Service Pack 2";

        /// <summary>
        /// Label lié à la version 10.50.6000.34 de SqlServer 2008 R2 Service Pack 3.
        /// </summary>
        public static readonly String Sql2008R2SP3Label = "SQL Server 2008 R2 Service Pack 3";

        /// <summary>
        /// Label lié à la version 10.0.1600.22 de SqlServer 2008.
        /// </summary>
        public static readonly String Sql2008Label = "SQL Server 2008";

        /// <summary>
        /// Label lié à la version 10.0.2531.0 de SqlServer 2008 Service Pack 1.
        /// </summary>
        public static readonly String Sql2008SP1Label = "SQL Server 2008 Service Pack 1";

        /// <summary>
        /// Label lié à la version 10.0.4000.0 de SqlServer 2008 Service Pack 2.
        /// </summary>
        public static readonly String Sql2008SP2Label = "SQL Server 2008 Service Pack 2";

        /// <summary>
        /// Label lié à la version 10.0.5500.0 de SqlServer 2008 Service Pack 3.
        /// </summary>
        public static readonly String Sql2008SP3Label = "SQL Server 2008 Service Pack 3";

        /// <summary>
        /// Label lié à la version 10.0.6000.29 de SqlServer 2008 Service Pack 4.
        /// </summary>
        public static readonly String Sql2008SP4Label = "SQL Server 2008 Service Pack 4";

        /// <summary>
        /// Version 9.0.1399.06 de SQL Server 2005 RTM.
        /// </summary>
        public static readonly Version Sql2005 = new Version("9.0.1399.06");

        /// <summary>
        /// Version 9.0.2047.0 de SQL Server 2005 Service Pack 1.
        /// </summary>
        public static readonly Version Sql2005SP1 = new Version("9.0.2047.0");

        /// <summary>
        /// Version 9.0.3042.0 de SQL Server 2005 Service Pack 2.
        /// </summary>
        public static readonly Version Sql2005SP2 = new Version("9.0.3042.0");

        /// <summary>
        /// Version 9.0.4035.0 de SQL Server 2005 Service Pack 3.
        /// </summary>
        public static readonly Version Sql2005SP3 = new Version("9.0.4035.0");

        /// <summary>
        /// Version 9.0.5000.0 de SQL Server 2005 Service Pack 4.
        /// </summary>
        public static readonly Version Sql2005SP4 = new Version("9.0.5000.0");

        /// <summary>
        /// Label lié à la version de la version 9.0.1399.06 de Microsoft SQL Server 2005.
        /// </summary>
        public static readonly String Sql2005Label = "SQL Server 2005";

        /// <summary>
        /// Label lié à la version de la version 9.0.2047.0 de Microsoft SQL Server 2005 Service Pack 1.
        /// </summary>
        public static readonly String Sql2005SP1Label = "SQL Server 2005 Service Pack 1";

        /// <summary>
        /// Label lié à la version de la version 9.0.3042.0 de Microsoft SQL Server 2005 Service Pack 2.
        /// </summary>
        public static readonly String Sql2005SP2Label = "SQL Server 2005 Service Pack 2";

        /// <summary>
        /// Label lié à la version de la version 9.0.4035.0 de Microsoft SQL Server 2005 Service Pack 3.
        /// </summary>
        public static readonly String Sql2005SP3Label = "SQL Server 2005 Service Pack 3";

        /// <summary>
        /// Label lié à la version de la version 9.0.5000.0 de Microsoft SQL Server 2005 Service Pack 4.
        /// </summary>
        public static readonly String Sql2005SP4Label = "SQL Server 2005 Service Pack 4";

        /// <summary>
        /// Version 8.00.0194.0 de SQL Server 2000 RTM.
        /// </summary>
        public static readonly Version Sql2000 = new Version("8.00.0194.0");

        /// <summary>
        /// Version 8.00.0384.0 de SQL Server 2000 Service Pack 1.
        /// </summary>
        public static readonly Version Sql2000SP1 = new Version("8.00.0384.0");

        /// <summary>
        /// Version 8.00.0534.0 de SQL Server 2000 Service Pack 2.
        /// </summary>
        public static readonly Version Sql2000SP2 = new Version("8.00.0534.0");

        /// <summary>
        /// Version 8.00.0760.0 de SQL Server 2000 Service Pack 3.
        /// </summary>
        public static readonly Version Sql2000SP3 = new Version("8.00.0760.0");

        /// <summary>
        /// Version 8.00.2039.0 de SQL Server 2000 Service Pack 4.
        /// </summary>
        public static readonly Version Sql2000SP4 = new Version("8.00.2039.0");

        /// <summary>
        /// Label lié à la version de la version 8.00.0194.0 de Microsoft SQL Server 2000.
        /// </summary>
        public static readonly String Sql2000Label = "SQL Server 2000";

        /// <summary>
        /// Label lié à la version de la version 8.00.0384.0 de Microsoft SQL Server 2000 Service Pack 1.
        /// </summary>
        public static readonly String Sql2000SP1Label = "Service Pack 1 SQL Server 2000";

        /// <summary>
        /// Label lié à la version de la version 8.00.0534.0 de Microsoft SQL Server 2000 Service Pack 2.
        /// </summary>
        public static readonly String Sql2000SP2Label = "Service Pack 2 SQL Server 2000";

        /// <summary>
        /// Label lié à la version de la version 8.00.0760.0 de Microsoft SQL Server 2000 Service Pack 3.
        /// </summary>
        public static readonly String Sql2000SP3Label = "Service Pack 3 SQL Server 2000";

        /// <summary>
        /// Label lié à la version de la version 8.00.2039.0 de Microsoft SQL Server 2000 Service Pack 4.
        /// </summary>
        public static readonly String Sql2000SP4Label = "SQL Server 2000 SP4";
        #endregion

        #region Méthodes

        /// <summary>
        /// Retourne le label en français lié à la version de Microsoft SQL Server.
        /// </summary>
        /// <param name="dataBaseVersion">
        /// Le numéro de version de la base de données, soit un objet de type <see cref="System.Version"/>.
        /// </param>
        /// <returns>Le label lié au numéro de version.</returns>
        /// <exception cref="ArgumentNullException"><paramref name="dataBaseVersion"/> est null.</exception>
        [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")]
        public static String GetSqlServerVersionLabel(Version dataBaseVersion)
        {
            // The later null check is redundant after this guard, but it keeps the method
            // null-safe.
            Requires.NotNull(dataBaseVersion, "dataBaseVersion");

            // Empty is returned for any version that none of the branches below match.
            String sqlVersionLabel = String.Empty;

            if (dataBaseVersion != null)
            {
                // Nouvelles versions (greater or equal To Sql 2016)
                if (dataBaseVersion.Major >= Sql2016.Major)
                {
                    // A minor version above 0 (for example 13.1) is treated as at least SP1.
                    // Otherwise the build decides: 13.0.4001 or later gives SP1, and 13.0.1601
                    // gives RTM. Major versions of 14 and above also land in this branch.
                    if (dataBaseVersion.Minor > Sql2016SP1.Minor)
                    {
                        sqlVersionLabel = Sql2016SP1Label;
                    }
                    else if (dataBaseVersion.Build >= Sql2016SP1.Build)
                    {
                        sqlVersionLabel = Sql2016SP1Label;
                    }
                    else
                    {
                        sqlVersionLabel = Sql2016Label;
                    }
                }
                else if (dataBaseVersion.Major >= Sql2014.Major)
                {
                    // The same pattern for major version 12. For example, 12.0.4100 gives SP1,
                    // 12.0.5000 gives SP2, and 12.0.2000 gives RTM.
                    if (dataBaseVersion.Minor > Sql2014SP2.Minor)
                    {
                        sqlVersionLabel = Sql2014SP2Label;
                    }
                    else if (dataBaseVersion.Build >= Sql2014SP2.Build)
                    {
                        sqlVersionLabel = Sql2014SP2Label;
                    }
                    else if (dataBaseVersion.Build >= Sql2014SP1.Build)
                    {
                        sqlVersionLabel = Sql2014SP1Label;
                    }
                    else
                    {
                        sqlVersionLabel = Sql2014Label;
                    }
                }
                else if (dataBaseVersion.Major >= Sql2012.Major)
                {
                    // Builds are checked from highest to lowest, so the first threshold reached
                    // wins. For example, 11.0.5058 gives SP2 because it is below 6020 but at least
                    // 5058.
                    if (dataBaseVersion.Minor > Sql2012SP3.Minor)
                    {
                        sqlVersionLabel = Sql2012SP3Label;
                    }
                    else if (dataBaseVersion.Build >= Sql2012SP3.Build)
                    {
                        sqlVersionLabel = Sql2012SP3Label;
                    }
                    else if (dataBaseVersion.Build >= Sql2012SP2.Build)
                    {
                        sqlVersionLabel = Sql2012SP2Label;
                    }
                    else if (dataBaseVersion.Build >= Sql2012SP1.Build)
                    {
                        sqlVersionLabel = Sql2012SP1Label;
                    }
                    else
                    {
                        sqlVersionLabel = Sql2012Label;
                    }
                }
                else if (dataBaseVersion.Major >= Sql2008R2.Major)
                {
                    // Versions Sql 2008 avec version Majeur à 10
                    if (dataBaseVersion.Minor >= Sql2008R2.Minor)
                    {
                        // Major version 10 with a minor version of 50 or more is R2. For example,
                        // 10.50.4000 gives R2 SP2.
                        if (dataBaseVersion.Minor > Sql2008R2SP3.Minor)
                        {
                            sqlVersionLabel = Sql2008R2SP3Label;
                        }
                        else if (dataBaseVersion.Build >= Sql2008R2SP3.Build)
                        {
                            sqlVersionLabel = Sql2008R2SP3Label;
                        }
                        else if (dataBaseVersion.Build >= Sql2008R2SP2.Build)
                        {
                            sqlVersionLabel = Sql2008R2SP2Label;
                        }
                        else if (dataBaseVersion.Build >= Sql2008R2SP1.Build)
                        {
                            sqlVersionLabel = Sql2008R2SP1Label;
                        }
                        else
                        {
                            sqlVersionLabel = Sql2008R2Label;
                        }
                    }
                    else
                    {
                        // Major version 10 with minor version 0 is 2008. For example, 10.0.2531
                        // gives SP1, and 10.0.5500 or later gives SP3.
                        if (dataBaseVersion.Minor > Sql2008.Minor)
                        {
                            sqlVersionLabel = Sql2008SP3Label;
                        }
                        else if (dataBaseVersion.Build >= Sql2008SP3.Build)
                        {
                            sqlVersionLabel = Sql2008SP3Label;
                        }
                        else if (dataBaseVersion.Build >= Sql2008SP2.Build)
                        {
                            sqlVersionLabel = Sql2008SP2Label;
                        }
                        else if (dataBaseVersion.Build >= Sql2008SP1.Build)
                        {
                            sqlVersionLabel = Sql2008SP1Label;
                        }
                        else
                        {
                            sqlVersionLabel = Sql2008Label;
                        }
                    }
                }

                // Versions below 10 are matched only on the exact four-part Version. Any other
                // build of 2005 or 2000 returns empty.
                if (String.IsNullOrEmpty(sqlVersionLabel))
                {
                    // Versions Sql 2005
                    if (dataBaseVersion.Equals(Sql2005SP3))
                    {
                        sqlVersionLabel = Sql2005SP3Label;
                    }
                    else if (dataBaseVersion.Equals(Sql2005SP2))
                    {
                        sqlVersionLabel = Sql2005SP2Label;
                    }
                    else if (dataBaseVersion.Equals(Sql2005SP1))
                    {
                        sqlVersionLabel = Sql2005SP1Label;
                    }
                    else if (dataBaseVersion.Equals(Sql2005))
                    {
                        sqlVersionLabel = Sql2005Label;
                    }

                    // Version Sql 2000
                    if (dataBaseVersion.Equals(Sql2000SP4))
                    {
                        sqlVersionLabel = Sql2000SP4Label;
                    }
                    else if (dataBaseVersion.Equals(Sql2000SP3))
                    {
                        sqlVersionLabel = Sql2000SP3Label;
                    }
                    else if (dataBaseVersion.Equals(Sql2000SP2))
                    {
                        sqlVersionLabel = Sql2000SP2Label;
                    }
                    else if (dataBaseVersion.Equals(Sql2000SP1))
                    {
                        sqlVersionLabel = Sql2000SP1Label;
                    }
                    else if (dataBaseVersion.Equals(Sql2000))
                    {
                        sqlVersionLabel = Sql2000Label;
                    }
                }
            }

            return sqlVersionLabel;
        }
        #endregion
    }
}
