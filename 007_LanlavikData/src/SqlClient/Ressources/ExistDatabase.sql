-- Does the database exist? Parameter: SqlDatabaseName. Returns one bit.
SELECT CAST(CASE WHEN DB_ID(@SqlDatabaseName) IS NULL THEN 0 ELSE 1 END AS bit);
