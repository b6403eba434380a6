-- Stands in for the missing framework: SQL Server built-ins and the framework's SQL functions for PostgreSQL.
-- Loaded into a fresh database by scripts/test and scripts/start.

-- isnull(a, b): coalesce, typed as its first argument as on SQL Server. The general form covers
-- isnull(numeric_col, 0), isnull(max(n), 0) and typed parameters. A text first argument (rtrim(...),
-- or an untyped string parameter, which PostgreSQL's resolution sends here as text, as an nvarchar
-- parameter is on SQL Server) gives text: isnull(:p, 0) with 'N' or '12.5' and isnull(rtrim(c), 0.0).
-- A char column keeps char (trailing blanks insignificant): isnull(char_col, ' ').
create or replace function isnull(anycompatible, anycompatible) returns anycompatible
  language sql immutable as $$ select coalesce($1, $2) $$;
create or replace function isnull(text, anycompatible) returns text
  language sql immutable as $$ select coalesce($1, $2::text) $$;
create or replace function isnull(bpchar, anycompatible) returns bpchar
  language sql immutable as $$ select coalesce($1, $2::bpchar) $$;

-- A string stored into a number or date column converts, as SQL Server converts it on insert/update
-- (insert ... values (isnull(:p, 0)) into a numeric column). Assignment casts apply only to stored
-- values, not to operator or function resolution, so they add no ambiguity.
do $$
declare s text; t text;
begin
  foreach s in array array['text', 'varchar', 'bpchar'] loop
    foreach t in array array['numeric', 'integer', 'bigint', 'timestamp'] loop
      if not exists (select 1 from pg_cast where castsource = s::regtype and casttarget = t::regtype) then
        execute format('create cast (%s as %s) with inout as assignment', s, t);
      end if;
    end loop;
  end loop;
end $$;

-- len(s): length without trailing blanks, as on SQL Server.
create or replace function len(text) returns integer
  language sql immutable as $$ select char_length(rtrim($1)) $$;

-- charindex(find, s): 1-based position, 0 when absent.
create or replace function charindex(text, text) returns integer
  language sql immutable as $$ select strpos($2, $1) $$;

create or replace function getdate() returns timestamp
  language sql stable as $$ select localtimestamp $$;

-- RoundFix(x, n): rounds half away from zero; a float is first taken to its 15 significant
-- digits (float8 -> numeric), so binary noise such as 12.339999999999 does not decide the result.
create or replace function RoundFix(numeric, integer) returns numeric
  language sql immutable as $$ select round($1, $2) $$;
create or replace function RoundFix(double precision, integer) returns double precision
  language sql immutable as $$ select round($1::numeric, $2)::double precision $$;

-- round(float, n): PostgreSQL has it only for numeric.
create or replace function round(double precision, integer) returns double precision
  language sql immutable as $$ select round($1::numeric, $2)::double precision $$;

-- GE(a, b): a >= b, used as a predicate.
create or replace function GE(numeric, numeric) returns boolean
  language sql immutable as $$ select $1 >= $2 $$;
create or replace function GE(double precision, double precision) returns boolean
  language sql immutable as $$ select $1 >= $2 $$;

-- dateadd('month', n, d): the data layer quotes the datepart word before the command runs.
create or replace function dateadd(text, double precision, timestamp) returns timestamp
  language sql immutable as $$
  select $3 + case lower($1)
      when 'year' then make_interval(years => trunc($2)::int)
      when 'yy' then make_interval(years => trunc($2)::int)
      when 'yyyy' then make_interval(years => trunc($2)::int)
      when 'quarter' then make_interval(months => 3 * trunc($2)::int)
      when 'qq' then make_interval(months => 3 * trunc($2)::int)
      when 'q' then make_interval(months => 3 * trunc($2)::int)
      when 'month' then make_interval(months => trunc($2)::int)
      when 'mm' then make_interval(months => trunc($2)::int)
      when 'm' then make_interval(months => trunc($2)::int)
      when 'week' then make_interval(weeks => trunc($2)::int)
      when 'wk' then make_interval(weeks => trunc($2)::int)
      when 'ww' then make_interval(weeks => trunc($2)::int)
      when 'day' then make_interval(days => trunc($2)::int)
      when 'dd' then make_interval(days => trunc($2)::int)
      when 'd' then make_interval(days => trunc($2)::int)
      when 'hour' then make_interval(hours => trunc($2)::int)
      when 'hh' then make_interval(hours => trunc($2)::int)
      when 'minute' then make_interval(mins => trunc($2)::int)
      when 'mi' then make_interval(mins => trunc($2)::int)
      when 'n' then make_interval(mins => trunc($2)::int)
      when 'second' then make_interval(secs => trunc($2))
      when 'ss' then make_interval(secs => trunc($2))
      when 's' then make_interval(secs => trunc($2))
    end $$;

-- datediff('year', a, b): the number of datepart boundaries crossed from a to b, as on SQL Server.
create or replace function datediff(text, timestamp, timestamp) returns integer
  language sql immutable as $$
  select case
      when lower($1) in ('year', 'yy', 'yyyy') then (extract(year from $3) - extract(year from $2))::int
      when lower($1) in ('quarter', 'qq', 'q') then ((extract(year from $3) - extract(year from $2)) * 4
          + extract(quarter from $3) - extract(quarter from $2))::int
      when lower($1) in ('month', 'mm', 'm') then ((extract(year from $3) - extract(year from $2)) * 12
          + extract(month from $3) - extract(month from $2))::int
      when lower($1) in ('day', 'dd', 'd') then ($3::date - $2::date)
      when lower($1) in ('hour', 'hh') then (extract(epoch from date_trunc('hour', $3) - date_trunc('hour', $2)) / 3600)::int
      when lower($1) in ('minute', 'mi', 'n') then (extract(epoch from date_trunc('minute', $3) - date_trunc('minute', $2)) / 60)::int
      when lower($1) in ('second', 'ss', 's') then extract(epoch from date_trunc('second', $3) - date_trunc('second', $2))::int
    end $$;

-- s + t on text concatenates, as on SQL Server.
do $$
begin
  if not exists (select 1 from pg_operator
                 where oprname = '+' and oprleft = 'text'::regtype and oprright = 'text'::regtype) then
    create operator + (leftarg = text, rightarg = text, function = textcat);
  end if;
end $$;

-- Numbering counters (NewID, NewDH, GetYWBHByN/NY, attachment group ids): one row per name and
-- period. sq_next_counter runs in the caller's transaction, so a rolled-back document gives its
-- number back; p_floor lifts the counter above numbers already in use.
create table if not exists sq_counter (
  counter_name   varchar(200) not null,
  counter_period varchar(100) not null default '',
  counter_value  bigint not null default 0,
  primary key (counter_name, counter_period)
);

create or replace function sq_next_counter(p_name text, p_period text, p_floor bigint) returns bigint
  language sql as $$
  insert into sq_counter (counter_name, counter_period, counter_value)
  values (p_name, p_period, greatest(p_floor, 0) + 1)
  on conflict (counter_name, counter_period)
  do update set counter_value = greatest(sq_counter.counter_value, excluded.counter_value - 1) + 1
  returning counter_value $$;

-- Runs one statement and returns its row count (the data layer sends MERGE through it).
create or replace function sq_exec_rowcount(p_sql text) returns bigint
  language plpgsql as $$
declare n bigint;
begin
  execute p_sql;
  get diagnostics n = row_count;
  return n;
end $$;

-- Attachment files, grouped by document group id (XLXSBJD_DOCGRPID ...).
create table if not exists sq_docfile (
  docgrpid numeric(18, 0) not null,
  docno    integer not null,
  filename varchar(260) not null,
  filedata bytea,
  primary key (docgrpid, docno)
);

-- end of data stand-in

-- Framework tables of the session and rights stand-in (stubs/App).

-- Rights: the user (CMISproSession.UserId) may open module URMDID (OpRightUtils.GetUserRight(...).Open).
create table USERRIGHT (
  URUSERID varchar(20) not null,
  URMDID   int not null,
  primary key (URUSERID, URMDID)
);

-- Module options (CMISproSession.GetOption(umid, code)); a missing row reads as "".
create table MODULEOPTION (
  MOMDID  int not null,
  MOCODE  varchar(20) not null,
  MOVALUE varchar(2000),
  primary key (MOMDID, MOCODE)
);

-- Users (UserUtils.GetUser): department and whether the account is open ('Y').
create table SYSUSER (
  SUUSERID   varchar(20) not null primary key,
  SUUSERNAME varchar(50),
  SURZBMID   varchar(20),
  SUOPEN     char(1)
);

-- The installation (SystemInfoUtils.GetSystem): system id and the responsible person's 工号. One row.
create table SYSTEMINFO (
  SIID    varchar(20) not null primary key,
  SIFZRGH varchar(20)
);

-- Custom grid column captions per form code (BQBMUtils.GetBQBMDic): field -> caption.
create table BQBM (
  BQBMBDBM varchar(50) not null,
  BQBMZD   varchar(50) not null,
  BQBMMC   varchar(100),
  primary key (BQBMBDBM, BQBMZD)
);

-- Workflow stand-in (stubs/Workflow): processes, their steps, and the running instances.
-- WFSTEP.WP_AWAITER: the user ids awaited at the step, comma-wrapped (',1001,'); blank = whoever started the instance.
-- WFSTEP.WP_BZSWID: the business state the step stands for (TWorkflow.Utils.WFGetBZSWID); the module reads
--   '0010' (quote being entered/submitted), '0030' (feedback) and 'ZZZZ' (finished).
-- WFSTEP.WP_EDIT 'Y': the awaiter may edit the document at that step. WP_TJ: 'PARAM=VALUE' condition, blank = always.
-- The last step by WP_XH is the stop step; reaching it ends the instance.
create table WFPROC (
    WF_ID         varchar(20)  not null primary key,
    WF_CODE       varchar(40)  not null unique,
    WF_NAME       varchar(100) not null,
    WF_QY         char(1)      not null default 'Y',
    WF_DISPATCHER varchar(40)  not null default ' '
);

create table WFSTEP (
    WF_ID      varchar(20)  not null,
    WP_ID      varchar(10)  not null,
    WP_NAME    varchar(100) not null,
    WP_XH      int          not null,
    WP_AWAITER varchar(250) not null default ' ',
    WP_BZSWID  varchar(10)  not null default ' ',
    WP_EDIT    char(1)      not null default 'N',
    WP_TJ      varchar(100) not null default ' ',
    primary key (WF_ID, WP_ID)
);

create table WFINST (
    WI_WFID    varchar(20)   not null,
    WI_INST    numeric(18,0) not null,
    WI_WPID    varchar(10)   not null,
    WI_AWAITER varchar(500)  not null default ' ',
    WI_HANDLER varchar(500)  not null default ' ',
    WI_STARTER varchar(40)   not null default ' ',
    WI_STATE   char(1)       not null default '0',
    WI_ACTNAME varchar(40)   not null default ' ',
    WI_OPINION varchar(500)  not null default ' ',
    WI_SJ      timestamp,
    primary key (WI_WFID, WI_INST)
);

-- The quote's process (registered by the module as "XLXSBJ_BJD"): entry/submit -> review -> finished.
insert into WFPROC (WF_ID, WF_CODE, WF_NAME, WF_QY, WF_DISPATCHER) values ('WF01', 'XLXSBJ_BJD', '销售报价单', 'Y', '1001');
insert into WFSTEP (WF_ID, WP_ID, WP_NAME, WP_XH, WP_AWAITER, WP_BZSWID, WP_EDIT, WP_TJ) values
    ('WF01', '1010', '报价提交', 10, ' ',      '0010', 'Y', ' '),
    ('WF01', '1020', '报价审核', 20, ',1001,', '0020', 'N', ' '),
    ('WF01', 'ZZZZ', '结束',     99, ' ',      'ZZZZ', 'N', ' ');
