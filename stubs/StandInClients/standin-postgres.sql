-- Stand-in dictionary views for the Oracle, DM and DB2 client stand-ins: loaded into the
-- PostgreSQL database those stand-ins reach, they show that database's own tables and columns in
-- the shape the services query (Oracle/DM user_tables and user_tab_columns, DB2 syscat.tables and
-- syscat.columns).
CREATE OR REPLACE VIEW user_tables AS
    SELECT table_name::varchar AS table_name
    FROM information_schema.tables
    WHERE table_schema = current_schema() AND table_type = 'BASE TABLE';

CREATE OR REPLACE VIEW user_tab_columns AS
    SELECT c.table_name::varchar AS table_name, c.column_name::varchar AS column_name,
        (CASE c.data_type WHEN 'character varying' THEN 'VARCHAR2' WHEN 'numeric' THEN 'NUMBER'
            WHEN 'timestamp without time zone' THEN 'DATE' ELSE upper(c.data_type) END)::varchar AS data_type,
        c.character_maximum_length::int AS char_length, c.character_octet_length::int AS data_length,
        (CASE c.is_nullable WHEN 'NO' THEN 'N' ELSE 'Y' END)::varchar AS nullable,
        c.numeric_precision::int AS data_precision, c.numeric_scale::int AS data_scale, c.ordinal_position::int AS column_id
    FROM information_schema.columns c JOIN user_tables t ON t.table_name = c.table_name
    WHERE c.table_schema = current_schema();

CREATE SCHEMA IF NOT EXISTS syscat;

CREATE OR REPLACE VIEW syscat.tables AS
    SELECT table_schema::varchar AS tabschema, table_name::varchar AS tabname, 'T'::varchar AS type
    FROM information_schema.tables
    WHERE table_type = 'BASE TABLE' AND table_schema NOT IN ('pg_catalog', 'information_schema');

CREATE OR REPLACE VIEW syscat.columns AS
    SELECT c.table_schema::varchar AS tabschema, c.table_name::varchar AS tabname, c.column_name::varchar AS colname,
        (CASE c.data_type WHEN 'character varying' THEN 'VARCHAR' WHEN 'numeric' THEN 'DECIMAL'
            WHEN 'timestamp without time zone' THEN 'TIMESTAMP' ELSE upper(c.data_type) END)::varchar AS typename,
        coalesce(c.character_maximum_length, c.numeric_precision)::int AS length, c.numeric_scale::int AS scale,
        (CASE c.is_nullable WHEN 'NO' THEN 'N' ELSE 'Y' END)::varchar AS nulls, c.ordinal_position::int AS colno
    FROM information_schema.columns c JOIN syscat.tables t ON t.tabschema = c.table_schema AND t.tabname = c.table_name;
