-- Stands in for the missing framework: SQL Server built-ins and the framework's SQL functions for PostgreSQL.
select 1;
