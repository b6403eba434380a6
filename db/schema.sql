-- The module's tables in PostgreSQL.
select 1;
