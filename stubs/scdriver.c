/*
 * Stand-in for scdriver.dll, the Obbetec database server's native client driver, together with
 * the server it talks to. The "server" runs in this process and hands the SQL to SQLite; its data
 * lives in $SCDRIVER_DATA (else ./scdriver-data), the catalog "main" in main.db there.
 * Only the driver members that Obbetec.Data calls are here; Obbetec.Data.dll.config maps the
 * driver's decorated entry point names onto these functions.
 */
#include <ctype.h>
#include <pthread.h>
#include <sqlite3.h>
#include <stdarg.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>
#include <sys/stat.h>

/* DATA_TYPE: ObbetecDbType's numbers */
enum {
    T_NULL = 1, T_SMALLINT = 2, T_INT = 3, T_FLOAT = 4, T_DOUBLE = 5, T_DATETIME = 7,
    T_VARCHAR = 8, T_NVARCHAR = 0x19, T_GUID = 0x48, T_UNIQUEID = 0x8000, T_BIGINT = 0x8001,
    T_TEXT = 0x8002, T_BLOB = 0x8003, T_NTEXT = 0x8004, T_DATETIMEOFFSET = 0x8005, T_TIMESTAMP = 0x8006
};

#define FIELD_INFO_SIZE 172
#define OLE_EPOCH_JULIAN 2415018.5

/* ---- errors: the node registered for the calling thread ---- */

static __thread char *exception_node;

void SetExceptionHandler(char *node) { exception_node = node; }

static void fail(const char *format, ...)
{
    va_list args;
    if (!exception_node)
        return;
    va_start(args, format);
    vsnprintf(exception_node, 512, format, args);
    va_end(args);
}

/* ---- values, each type in its own encoding ---- */

typedef struct value {
    int type, is_null, size;
    unsigned char *data;
} value;

typedef struct named {
    char name[128];
    value v;
    struct named *next;
} named;

static int is_text_type(int type)
{
    return type == T_VARCHAR || type == T_NVARCHAR || type == T_TEXT || type == T_NTEXT
        || type == T_TIMESTAMP || type == T_DATETIMEOFFSET;
}

static void set_bytes(value *v, const void *data, int size)
{
    v->data = malloc(size > 0 ? size : 1);
    memcpy(v->data, data, size);
    v->size = size;
    v->is_null = 0;
}

static void free_named(named *list)
{
    while (list) {
        named *next = list->next;
        free(list->v.data);
        free(list);
        list = next;
    }
}

static named *find_named(named *list, const char *name)
{
    if (*name == '@' || *name == ':' || *name == '$')
        name++;
    for (; list; list = list->next)
        if (strcasecmp(list->name, name) == 0)
            return list;
    return NULL;
}

static named *add_named(named **list, const char *name, int type)
{
    named *n = calloc(1, sizeof *n);
    snprintf(n->name, sizeof n->name, "%s", *name == '@' ? name + 1 : name);
    n->v.type = type;
    n->v.is_null = 1;
    n->next = *list;
    *list = n;
    return n;
}

/* The type a declared column type stands for; 0 when it names none of them. */
static int type_from_declaration(const char *declared, int integer_primary_key)
{
    char d[64];
    int i;
    if (!declared)
        return 0;
    for (i = 0; declared[i] && i < 63; i++)
        d[i] = (char)(declared[i] >= 'a' && declared[i] <= 'z' ? declared[i] - 32 : declared[i]);
    d[i] = 0;
    if (integer_primary_key && strcmp(d, "INTEGER") == 0) return T_UNIQUEID;
    if (strstr(d, "BIGINT")) return T_BIGINT;
    if (strstr(d, "SMALLINT") || strstr(d, "TINYINT")) return T_SMALLINT;
    if (strstr(d, "INT")) return T_INT;
    if (strstr(d, "NCHAR") || strstr(d, "NVARCHAR") || strstr(d, "NTEXT")) return T_NVARCHAR;
    if (strstr(d, "CHAR") || strstr(d, "TEXT") || strstr(d, "CLOB")) return T_VARCHAR;
    if (strstr(d, "BLOB")) return T_BLOB;
    if (strstr(d, "FLOAT")) return T_FLOAT;
    if (strstr(d, "REAL") || strstr(d, "DOUBLE")) return T_DOUBLE;
    if (strstr(d, "DATETIMEOFFSET")) return T_DATETIMEOFFSET;
    if (strstr(d, "DATETIME") || strstr(d, "DATE")) return T_DATETIME;
    if (strstr(d, "GUID")) return T_GUID;
    if (strstr(d, "TIMESTAMP")) return T_TIMESTAMP;
    return 0;
}

/* The type an expression column takes from a value. */
static int type_from_value(sqlite3_value *v)
{
    switch (sqlite3_value_type(v)) {
    case SQLITE_INTEGER: return T_BIGINT;
    case SQLITE_FLOAT: return T_DOUBLE;
    case SQLITE_BLOB: return T_BLOB;
    default: return T_VARCHAR;
    }
}

/* The type named in "DECLARE @name Type" (TypeConverter.GetObbetecDBType's names). */
static int type_from_name(const char *name)
{
    static const struct { const char *name; int type; } names[] = {
        {"SmallInt", T_SMALLINT}, {"Int", T_INT}, {"Float", T_FLOAT}, {"Double", T_DOUBLE},
        {"DateTime", T_DATETIME}, {"Char", T_VARCHAR}, {"NChar", T_NVARCHAR}, {"Guid", T_GUID},
        {"UniqueIdentifier", T_UNIQUEID}, {"BigInt", T_BIGINT}, {"Text", T_TEXT}, {"Blob", T_BLOB},
        {"NText", T_NTEXT}};
    size_t i;
    for (i = 0; i < sizeof names / sizeof names[0]; i++)
        if (strcasecmp(names[i].name, name) == 0)
            return names[i].type;
    return 0;
}

static double julian_day(sqlite3 *db, const char *text, int *ok)
{
    sqlite3_stmt *stmt;
    double day = 0;
    *ok = 0;
    if (sqlite3_prepare_v2(db, "SELECT julianday(?1)", -1, &stmt, NULL) != SQLITE_OK)
        return 0;
    sqlite3_bind_text(stmt, 1, text, -1, SQLITE_STATIC);
    if (sqlite3_step(stmt) == SQLITE_ROW && sqlite3_column_type(stmt, 0) != SQLITE_NULL) {
        day = sqlite3_column_double(stmt, 0);
        *ok = 1;
    }
    sqlite3_finalize(stmt);
    return day;
}

/* Encodes an SQLite value as the given type (0: the type the value itself has). */
static void encode(sqlite3 *db, sqlite3_value *from, int type, value *to)
{
    memset(to, 0, sizeof *to);
    to->type = type ? type : type_from_value(from);
    to->is_null = 1;
    if (sqlite3_value_type(from) == SQLITE_NULL)
        return;
    switch (to->type) {
    case T_SMALLINT: { int16_t x = (int16_t)sqlite3_value_int64(from); set_bytes(to, &x, 2); break; }
    case T_INT: { int32_t x = (int32_t)sqlite3_value_int64(from); set_bytes(to, &x, 4); break; }
    case T_BIGINT:
    case T_UNIQUEID: { int64_t x = sqlite3_value_int64(from); set_bytes(to, &x, 8); break; }
    case T_FLOAT: { float x = (float)sqlite3_value_double(from); set_bytes(to, &x, 4); break; }
    case T_DOUBLE: { double x = sqlite3_value_double(from); set_bytes(to, &x, 8); break; }
    case T_DATETIME: {
        double x = sqlite3_value_double(from);
        int ok = 1;
        if (sqlite3_value_type(from) == SQLITE_TEXT)
            x = julian_day(db, (const char *)sqlite3_value_text(from), &ok) - OLE_EPOCH_JULIAN;
        if (ok)
            set_bytes(to, &x, 8);
        break;
    }
    case T_GUID: {
        unsigned char g[16] = {0};
        if (sqlite3_value_type(from) == SQLITE_BLOB) {
            int n = sqlite3_value_bytes(from);
            memcpy(g, sqlite3_value_blob(from), n < 16 ? n : 16);
        } else {
            /* text form: the first three groups little-endian, as Guid.ToByteArray lays them */
            unsigned int a; unsigned short b, c; unsigned char *d = g + 8;
            sscanf((const char *)sqlite3_value_text(from), "%8x-%4hx-%4hx-%2hhx%2hhx-%2hhx%2hhx%2hhx%2hhx%2hhx%2hhx",
                   &a, &b, &c, d, d + 1, d + 2, d + 3, d + 4, d + 5, d + 6, d + 7);
            memcpy(g, &a, 4); memcpy(g + 4, &b, 2); memcpy(g + 6, &c, 2);
        }
        set_bytes(to, g, 16);
        break;
    }
    case T_BLOB:
        set_bytes(to, sqlite3_value_blob(from), sqlite3_value_bytes(from));
        break;
    default:
        set_bytes(to, sqlite3_value_text(from), sqlite3_value_bytes(from));
        break;
    }
}

static void bind(sqlite3_stmt *stmt, int index, const value *v)
{
    if (v->is_null) {
        sqlite3_bind_null(stmt, index);
        return;
    }
    switch (v->type) {
    case T_SMALLINT: sqlite3_bind_int64(stmt, index, *(int16_t *)v->data); break;
    case T_INT: sqlite3_bind_int64(stmt, index, *(int32_t *)v->data); break;
    case T_BIGINT:
    case T_UNIQUEID: sqlite3_bind_int64(stmt, index, *(int64_t *)v->data); break;
    case T_FLOAT: sqlite3_bind_double(stmt, index, *(float *)v->data); break;
    case T_DOUBLE:
    case T_DATETIME: sqlite3_bind_double(stmt, index, *(double *)v->data); break;
    case T_GUID:
    case T_BLOB: sqlite3_bind_blob(stmt, index, v->data, v->size, SQLITE_TRANSIENT); break;
    default: sqlite3_bind_text(stmt, index, (const char *)v->data, v->size, SQLITE_TRANSIENT); break;
    }
}

/* ---- the data directory ---- */

static const char *data_directory(void)
{
    const char *dir = getenv("SCDRIVER_DATA");
    if (!dir || !*dir)
        dir = "scdriver-data";
    mkdir(dir, 0777);
    return dir;
}

static int server_port(void)
{
    const char *port = getenv("SCDRIVER_PORT");
    return port && *port ? atoi(port) : 999;
}

/* ---- objects ---- */

typedef void (*connection_state_callback)(void *connection, void *user_data);

struct batch;

typedef struct connection {
    sqlite3 *db;
    connection_state_callback callback;
    void *user_data;
    pthread_t worker;
    int has_worker;
    struct batch *current;
    char async_error[512];
} connection;

typedef struct command {
    connection *conn;
    char *text;
    named *params;
    named *vars;
} command;

typedef struct recordset {
    int ncols, nrows, cur;
    unsigned char *fields; /* ncols FIELD_INFO records */
    value *cells;          /* nrows * ncols */
    long long affected;
    int allow;
} recordset;

/* CFieldStream, inside a FIELD_INFO at offset 136 (28 bytes) */
typedef struct field_stream {
    recordset *rs;
    int col;
} field_stream;

typedef struct batch {
    connection *conn;
    named *params;
    named **vars;
    recordset *rs;
    int has_insert, has_last;
    long long inserted_rowid, last_rowid;
    char last_table[256];
} batch;

int CConnection_get_class_size(void) { return sizeof(connection); }
int CCommand_get_class_size(void) { return sizeof(command); }
int CRecordset_get_class_size(void) { return sizeof(recordset); }

void CConnection_ctor(connection *c) { memset(c, 0, sizeof *c); }
void CCommand_ctor(command *c) { memset(c, 0, sizeof *c); }
void CRecordset_ctor(recordset *r) { memset(r, 0, sizeof *r); }

static void recordset_clear(recordset *r)
{
    int i;
    for (i = 0; i < r->nrows * r->ncols; i++)
        free(r->cells[i].data);
    free(r->cells);
    free(r->fields);
    r->cells = NULL;
    r->fields = NULL;
    r->ncols = r->nrows = r->cur = 0;
}

void CRecordset_dtor(recordset *r) { recordset_clear(r); }

void CCommand_dtor(command *c)
{
    free(c->text);
    free_named(c->params);
    free_named(c->vars);
    memset(c, 0, sizeof *c);
}

/* ---- the system catalog ---- */

static void sql_type_function(sqlite3_context *context, int argc, sqlite3_value **argv)
{
    (void)argc;
    sqlite3_result_int(context, type_from_declaration((const char *)sqlite3_value_text(argv[0]),
                                                      sqlite3_value_int(argv[1])));
}

static const char *catalog_setup =
    "ATTACH ':memory:' AS system;"
    "CREATE TABLE system.syscatalogs(id INTEGER, name TEXT);"
    "CREATE TABLE system.systables(id INTEGER, name TEXT, catalog_id INTEGER);"
    "CREATE TABLE system.syscolumns(id INTEGER, table_id INTEGER, name TEXT, type INTEGER,"
    " nullable INTEGER, [default] TEXT, default_func INTEGER);"
    "CREATE TABLE system.sysindexes(table_id INTEGER, keys TEXT);"
    "CREATE TEMP VIEW [system.syscatalogs] AS SELECT * FROM system.syscatalogs;"
    "CREATE TEMP VIEW [system.systables] AS SELECT * FROM system.systables;"
    "CREATE TEMP VIEW [system.syscolumns] AS SELECT * FROM system.syscolumns;"
    "CREATE TEMP VIEW [system.sysindexes] AS SELECT * FROM system.sysindexes;";

/* System tables have ids below 20; a user table's id is 20 + its schema row's rowid. */
static const char *catalog_refresh =
    "DELETE FROM system.syscatalogs; DELETE FROM system.systables;"
    "DELETE FROM system.syscolumns; DELETE FROM system.sysindexes;"
    "INSERT INTO system.syscatalogs VALUES(1, 'system'), (2, 'main');"
    "INSERT INTO system.systables VALUES(1, 'syscatalogs', 1), (2, 'systables', 1),"
    " (3, 'syscolumns', 1), (4, 'sysindexes', 1);"
    "INSERT INTO system.systables SELECT 20 + rowid, name, 2 FROM main.sqlite_master"
    " WHERE type = 'table' AND name NOT LIKE 'sqlite%';"
    "INSERT INTO system.syscolumns SELECT c.cid + 1, 20 + m.rowid, c.name,"
    " scdriver_type(c.type, c.pk = 1 AND (SELECT count(*) FROM pragma_table_info(m.name) WHERE pk > 0) = 1),"
    " NOT c.\"notnull\", coalesce(c.dflt_value, ''), -1"
    " FROM main.sqlite_master m, pragma_table_info(m.name) c WHERE m.type = 'table' AND m.name NOT LIKE 'sqlite%';"
    "INSERT INTO system.sysindexes SELECT 20 + m.rowid, coalesce((SELECT group_concat(cid + 1, '|')"
    " FROM (SELECT cid FROM pragma_table_info(m.name) WHERE pk > 0 ORDER BY pk)), '')"
    " FROM main.sqlite_master m WHERE m.type = 'table' AND m.name NOT LIKE 'sqlite%';";

/* Base table id, column ordinal and vtype of a result column. */
static void column_origin(sqlite3 *db, sqlite3_stmt *stmt, int col, uint64_t *table_id, int16_t *col_id, int16_t *vtype, int *integer_pk)
{
    const char *schema = sqlite3_column_database_name(stmt, col);
    const char *table = sqlite3_column_table_name(stmt, col);
    const char *column = sqlite3_column_origin_name(stmt, col);
    sqlite3_stmt *q;
    *table_id = UINT64_MAX;
    *col_id = -1;
    *vtype = 0;
    *integer_pk = 0;
    if (!table || !column)
        return;
    if (sqlite3_prepare_v2(db, strcmp(schema, "system") == 0
            ? "SELECT id FROM system.systables WHERE catalog_id = 1 AND name = ?1"
            : "SELECT 20 + rowid FROM main.sqlite_master WHERE type = 'table' AND name = ?1", -1, &q, NULL) == SQLITE_OK) {
        sqlite3_bind_text(q, 1, table, -1, SQLITE_STATIC);
        if (sqlite3_step(q) == SQLITE_ROW)
            *table_id = (uint64_t)sqlite3_column_int64(q, 0);
        sqlite3_finalize(q);
    }
    if (sqlite3_prepare_v2(db, "SELECT cid + 1, pk, (SELECT count(*) FROM pragma_table_info(?1, ?2) WHERE pk > 0)"
                               " FROM pragma_table_info(?1, ?2) WHERE name = ?3", -1, &q, NULL) == SQLITE_OK) {
        sqlite3_bind_text(q, 1, table, -1, SQLITE_STATIC);
        sqlite3_bind_text(q, 2, schema, -1, SQLITE_STATIC);
        sqlite3_bind_text(q, 3, column, -1, SQLITE_STATIC);
        if (sqlite3_step(q) == SQLITE_ROW) {
            *col_id = (int16_t)sqlite3_column_int(q, 0);
            if (sqlite3_column_int(q, 1) > 0)
                *vtype = 4;
            *integer_pk = sqlite3_column_int(q, 1) == 1 && sqlite3_column_int(q, 2) == 1;
        }
        sqlite3_finalize(q);
    }
}

/* ---- batches ---- */

static void update_hook(void *context, int op, const char *schema, const char *table, sqlite3_int64 rowid)
{
    connection *conn = context;
    batch *b = conn->current;
    if (!b || strcmp(schema, "main") != 0 || op == SQLITE_DELETE)
        return;
    if (op == SQLITE_INSERT) {
        b->has_insert = 1;
        b->inserted_rowid = rowid;
    }
    b->has_last = 1;
    b->last_rowid = rowid;
    snprintf(b->last_table, sizeof b->last_table, "%s", table);
}

static void bind_all(batch *b, sqlite3_stmt *stmt)
{
    int i;
    for (i = 1; i <= sqlite3_bind_parameter_count(stmt); i++) {
        const char *name = sqlite3_bind_parameter_name(stmt, i);
        named *n = name ? find_named(*b->vars, name) : NULL;
        if (!n && name)
            n = find_named(b->params, name);
        if (n)
            bind(stmt, i, &n->v);
    }
}

/* Keeps the rows of a statement that returns columns in the batch's recordset. */
static int collect_rows(batch *b, sqlite3_stmt *stmt)
{
    sqlite3 *db = b->conn->db;
    recordset *rs = b->rs;
    int ncols = sqlite3_column_count(stmt), capacity = 0, nrows = 0, rc, i, r;
    sqlite3_value **rows = NULL;
    int *types = calloc(ncols, sizeof(int));
    long long affected = rs->affected;

    recordset_clear(rs);
    rs->affected = affected;
    rs->allow = 0;
    rs->ncols = ncols;
    rs->fields = calloc(ncols ? ncols : 1, FIELD_INFO_SIZE);
    for (i = 0; i < ncols; i++) {
        unsigned char *info = rs->fields + i * FIELD_INFO_SIZE;
        field_stream stream = {rs, i};
        uint64_t table_id;
        int16_t col_id, vtype;
        int integer_pk;
        snprintf((char *)info, 128, "%s", sqlite3_column_name(stmt, i));
        column_origin(db, stmt, i, &table_id, &col_id, &vtype, &integer_pk);
        memcpy(info + 128, &table_id, 8);
        memcpy(info + 136, &stream, sizeof stream);
        memcpy(info + 168, &col_id, 2);
        memcpy(info + 170, &vtype, 2);
        types[i] = type_from_declaration(sqlite3_column_decltype(stmt, i), integer_pk);
        if (table_id != UINT64_MAX && table_id >= 20 && (vtype & 4))
            rs->allow = 1;
    }
    while ((rc = sqlite3_step(stmt)) == SQLITE_ROW) {
        if (nrows == capacity) {
            capacity = capacity ? capacity * 2 : 16;
            rows = realloc(rows, (size_t)capacity * (ncols ? ncols : 1) * sizeof *rows);
        }
        for (i = 0; i < ncols; i++)
            rows[nrows * ncols + i] = sqlite3_value_dup(sqlite3_column_value(stmt, i));
        nrows++;
    }
    /* an expression column takes the type of its first non-NULL value */
    for (i = 0; i < ncols; i++) {
        for (r = 0; !types[i] && r < nrows; r++)
            if (sqlite3_value_type(rows[r * ncols + i]) != SQLITE_NULL)
                types[i] = type_from_value(rows[r * ncols + i]);
        if (!types[i])
            types[i] = T_VARCHAR;
        memcpy(rs->fields + i * FIELD_INFO_SIZE + 164, &types[i], 4);
    }
    rs->cells = calloc((size_t)nrows * ncols + 1, sizeof(value));
    for (r = 0; r < nrows * ncols; r++) {
        encode(db, rows[r], types[r % ncols], &rs->cells[r]);
        sqlite3_value_free(rows[r]);
    }
    rs->nrows = nrows;
    free(rows);
    free(types);
    return rc;
}

static int is_name_char(char c)
{
    return c == '_' || c == '@' || c == '$' || c == '#' || isalnum((unsigned char)c);
}

/* The statement's text with each bare use of a column name that several of its tables share
 * qualified by the first table of FROM. */
static char *qualify_ambiguous(const char *sql, const char *column)
{
    size_t n = strlen(column), length = strlen(sql);
    char alias[256] = "", *out;
    const char *p, *from = NULL;
    size_t used = 0;

    for (p = sql; *p; p++)
        if (strncasecmp(p, "FROM", 4) == 0 && (p == sql || strchr(" \t\r\n)", p[-1])) && strchr(" \t\r\n", p[4])) {
            from = p + 4;
            break;
        }
    if (from) {
        char table[256] = "", second[256] = "", third[256] = "";
        sscanf(from, "%255s %255s %255s", table, second, third);
        if (strcasecmp(second, "AS") == 0)
            snprintf(alias, sizeof alias, "%s", third);
        else if (*second && strchr("0123456789;(", *second) == NULL && strcasecmp(second, "JOIN") && strcasecmp(second, "WHERE")
                 && strcasecmp(second, "INNER") && strcasecmp(second, "LEFT") && strcasecmp(second, "CROSS")
                 && strcasecmp(second, "ORDER") && strcasecmp(second, "GROUP") && strcasecmp(second, "ON"))
            snprintf(alias, sizeof alias, "%s", second);
        else
            snprintf(alias, sizeof alias, "%s", table);
    }
    out = malloc(length * (strlen(alias) + 2) + 1);
    for (p = sql; *p;) {
        if (*p == '\'' || *p == '"' || *p == '[') {
            char close = *p == '[' ? ']' : *p;
            const char *end = strchr(p + 1, close);
            size_t span = end ? (size_t)(end - p + 1) : strlen(p);
            memcpy(out + used, p, span);
            used += span;
            p += span;
        } else if (is_name_char(*p) && !isdigit((unsigned char)*p)) {
            const char *start = p;
            while (is_name_char(*p))
                p++;
            if ((size_t)(p - start) == n && strncasecmp(start, column, n) == 0 && *alias
                && (start == sql || start[-1] != '.') && *p != '.') {
                used += sprintf(out + used, "%s.", alias);
            }
            memcpy(out + used, start, p - start);
            used += p - start;
        } else
            out[used++] = *p++;
    }
    out[used] = 0;
    return out;
}

/* Runs the SQL statements of one stretch of a batch. */
static int run_sql(batch *b, const char *sql)
{
    sqlite3 *db = b->conn->db;
    char *owned = NULL;
    const char *tail = sql;
    int retries = 0;

    while (tail && *tail) {
        sqlite3_stmt *stmt = NULL;
        const char *next;
        int changes, rc;
        if (sqlite3_prepare_v2(db, tail, -1, &stmt, &next) != SQLITE_OK) {
            const char *message = sqlite3_errmsg(db);
            const char *prefix = "ambiguous column name: ";
            if (strncmp(message, prefix, strlen(prefix)) == 0 && retries++ < 8) {
                char *rewritten = qualify_ambiguous(tail, message + strlen(prefix));
                free(owned);
                tail = owned = rewritten;
                continue;
            }
            fail("%s", message);
            free(owned);
            return -1;
        }
        tail = next;
        if (!stmt)
            continue;
        bind_all(b, stmt);
        changes = sqlite3_total_changes(db);
        if (sqlite3_column_count(stmt) > 0)
            rc = collect_rows(b, stmt);
        else
            while ((rc = sqlite3_step(stmt)) == SQLITE_ROW)
                ;
        b->rs->affected += sqlite3_total_changes(db) - changes;
        sqlite3_finalize(stmt);
        if (rc != SQLITE_DONE) {
            fail("%s", sqlite3_errmsg(db));
            free(owned);
            return -1;
        }
    }
    free(owned);
    return 0;
}

/* SET @name=expr */
static int set_variable(batch *b, const char *name, const char *expr)
{
    sqlite3 *db = b->conn->db;
    named *var = find_named(*b->vars, name);
    sqlite3_stmt *stmt;
    char *sql;
    char column[256];
    int rc;

    if (!var)
        var = add_named(b->vars, name, 0);
    free(var->v.data);
    if (strncasecmp(expr, "scope_identity()", 16) == 0)
        sql = sqlite3_mprintf(b->has_insert ? "SELECT %lld" : "SELECT NULL", b->inserted_rowid);
    else if (sscanf(expr, "last_row(%255[^)])", column) == 1)
        sql = b->has_last ? sqlite3_mprintf("SELECT \"%w\" FROM main.\"%w\" WHERE rowid = %lld", column, b->last_table, b->last_rowid)
                          : sqlite3_mprintf("SELECT NULL");
    else
        sql = sqlite3_mprintf("SELECT %s", expr);
    rc = sqlite3_prepare_v2(db, sql, -1, &stmt, NULL);
    sqlite3_free(sql);
    if (rc != SQLITE_OK) {
        fail("%s", sqlite3_errmsg(db));
        var->v.is_null = 1, var->v.data = NULL;
        return -1;
    }
    bind_all(b, stmt);
    rc = sqlite3_step(stmt);
    if (rc == SQLITE_ROW)
        encode(db, sqlite3_column_value(stmt, 0), var->v.type, &var->v);
    else
        var->v.is_null = 1, var->v.data = NULL;
    sqlite3_finalize(stmt);
    if (rc != SQLITE_ROW && rc != SQLITE_DONE) {
        fail("%s", sqlite3_errmsg(db));
        return -1;
    }
    return 0;
}

/* Runs a whole batch: DECLARE and SET lines, and SQL between them. */
static int run_batch(batch *b, const char *text)
{
    sqlite3 *db = b->conn->db;
    char *copy = strdup(text), *sql = calloc(strlen(text) + 2, 1), *line, *save = NULL;
    char name[128], type[64], *error = NULL;
    int result = 0;

    b->rs->affected = 0;
    if (sqlite3_exec(db, catalog_refresh, NULL, NULL, &error) != SQLITE_OK) {
        fail("%s", error);
        sqlite3_free(error);
        result = -1;
    }
    b->conn->current = b;
    for (line = strtok_r(copy, "\n", &save); line && result == 0; line = strtok_r(NULL, "\n", &save)) {
        const char *start = line + strspn(line, " \t");
        int offset = 0;
        *type = 0;
        if (strncasecmp(start, "DECLARE", 7) == 0 && sscanf(start + 7, " @%127[A-Za-z0-9_#$] %63s", name, type) >= 1) {
            result = run_sql(b, sql);
            *sql = 0;
            if (!find_named(*b->vars, name))
                add_named(b->vars, name, type_from_name(type));
        } else if (strncasecmp(start, "SET", 3) == 0 && sscanf(start + 3, " @%127[A-Za-z0-9_#$] =%n", name, &offset) >= 1 && offset > 0) {
            result = run_sql(b, sql);
            *sql = 0;
            if (result == 0)
                result = set_variable(b, name, start + 3 + offset + strspn(start + 3 + offset, " \t"));
        } else {
            strcat(sql, line);
            strcat(sql, "\n");
        }
    }
    if (result == 0)
        result = run_sql(b, sql);
    b->conn->current = NULL;
    free(copy);
    free(sql);
    return result;
}

/* "CREATE PROCEDURE name AS batch": the batch is kept in the data directory. */
static char *procedure_path(const char *name)
{
    return sqlite3_mprintf("%s/%s.proc", data_directory(), name);
}

static int create_procedure(const char *text)
{
    char name[128] = "", as[8] = "";
    int offset = 0;
    char *path;
    FILE *file;
    sscanf(text, " %*s %*s %127[A-Za-z0-9_] %7s%n", name, as, &offset);
    if (!*name || strcasecmp(as, "AS") != 0 || offset == 0) {
        fail("Syntax error in CREATE PROCEDURE");
        return -1;
    }
    path = procedure_path(name);
    file = fopen(path, "w");
    sqlite3_free(path);
    if (!file) {
        fail("Cannot store procedure %s", name);
        return -1;
    }
    fputs(text + offset, file);
    fclose(file);
    return 0;
}

static int is_create_procedure(const char *text)
{
    char first[16] = "", second[16] = "";
    sscanf(text, "%15s %15s", first, second);
    return strcasecmp(first, "CREATE") == 0 && strcasecmp(second, "PROCEDURE") == 0;
}

/* ---- CConnection ---- */

static void join_worker(connection *c)
{
    if (c->has_worker) {
        pthread_join(c->worker, NULL);
        c->has_worker = 0;
    }
}

void CConnection_Close(connection *c)
{
    join_worker(c);
    if (c->db)
        sqlite3_close_v2(c->db);
    c->db = NULL;
}

void CConnection_dtor(connection *c) { CConnection_Close(c); }

void CConnection_Connect(connection *c, const char *host, int port, int instance)
{
    char *path, *error = NULL;
    (void)instance;
    if ((strcmp(host, "localhost") != 0 && strcmp(host, "127.0.0.1") != 0) || port != server_port()) {
        fail("Cannot connect to server %s:%d", host, port);
        return;
    }
    CConnection_Close(c);
    path = sqlite3_mprintf("%s/main.db", data_directory());
    if (sqlite3_open(path, &c->db) != SQLITE_OK) {
        fail("%s", sqlite3_errmsg(c->db));
        sqlite3_close(c->db);
        c->db = NULL;
    } else {
        sqlite3_busy_timeout(c->db, 10000);
        sqlite3_create_function(c->db, "scdriver_type", 2, SQLITE_UTF8, NULL, sql_type_function, NULL, NULL);
        sqlite3_update_hook(c->db, update_hook, c);
        if (sqlite3_exec(c->db, catalog_setup, NULL, NULL, &error) != SQLITE_OK) {
            fail("%s", error);
            sqlite3_free(error);
        }
    }
    sqlite3_free(path);
}

static void exec_on(connection *c, const char *sql)
{
    if (!c->db) {
        fail("Not connected");
        return;
    }
    if (sqlite3_exec(c->db, sql, NULL, NULL, NULL) != SQLITE_OK)
        fail("%s", sqlite3_errmsg(c->db));
}

/* SQLite is serializable whatever the level asked for. */
void CConnection_BeginTransaction(connection *c, int level) { (void)level; exec_on(c, "BEGIN"); }
void CConnection_CommitTransaction(connection *c) { exec_on(c, "COMMIT"); }
void CConnection_AbortTransaction(connection *c) { exec_on(c, "ROLLBACK"); }

void CConnection_Cancel(connection *c)
{
    if (c->db)
        sqlite3_interrupt(c->db);
}

void CConnection_GetCompletionStatus(connection *c)
{
    if (c->async_error[0])
        fail("%s", c->async_error);
}

void CConnection_SetConnectionStateCallback(connection *c, int event, connection_state_callback callback, void *user_data)
{
    (void)event;
    c->callback = callback;
    c->user_data = user_data;
}

void CConnection_ResetConnectionStateCallback(connection *c, int event)
{
    (void)event;
    c->callback = NULL;
    c->user_data = NULL;
}

/* ---- CCommand ---- */

static void prepare(command *c, connection *conn, char *text)
{
    free(c->text);
    free_named(c->params);
    free_named(c->vars);
    c->params = c->vars = NULL;
    c->conn = conn;
    c->text = text;
}

void CCommand_PrepareText(command *c, connection *conn, const char *text)
{
    prepare(c, conn, strdup(text));
}

void CCommand_PrepareProcedure(command *c, connection *conn, const char *name)
{
    char *path = procedure_path(name), *text = NULL;
    FILE *file = fopen(path, "r");
    sqlite3_free(path);
    if (file) {
        long size;
        fseek(file, 0, SEEK_END);
        size = ftell(file);
        rewind(file);
        text = calloc(size + 1, 1);
        if (fread(text, 1, size, file) != (size_t)size)
            size = 0;
        fclose(file);
    } else
        fail("Unknown procedure name");
    prepare(c, conn, text);
}

void CCommand_AddParameterValue(command *c, const char *name, int direction, int type, const void *data, int size)
{
    named *n = add_named(&c->params, name, type);
    (void)direction;
    if (data)
        set_bytes(&n->v, data, size);
}

void CCommand_AddParameter(command *c, const char *name, int direction, int type)
{
    CCommand_AddParameterValue(c, name, direction, type, NULL, 0);
}

signed char CCommand_GetParameter(command *c, const char *name, int *type, void *data, int size)
{
    named *n = find_named(c->vars, name);
    int length;
    if (!n)
        n = find_named(c->params, name);
    if (!n || n->v.is_null)
        return 0;
    *type = n->v.type;
    length = n->v.size;
    if (is_text_type(n->v.type)) {
        length = length < size - 1 ? length : size - 1;
        ((char *)data)[length] = 0;
    } else if (length > size)
        length = size;
    memcpy(data, n->v.data, length);
    return 1;
}

typedef struct job {
    batch b;
    named *vars;
    char *text;
    connection_state_callback callback;
    void *user_data;
} job;

static named *copy_named(named *list)
{
    named *copy = NULL;
    for (; list; list = list->next) {
        named *n = add_named(&copy, list->name, list->v.type);
        if (!list->v.is_null)
            set_bytes(&n->v, list->v.data, list->v.size);
    }
    return copy;
}

static void *run_job(void *argument)
{
    job *j = argument;
    connection *conn = j->b.conn;
    exception_node = conn->async_error;
    run_batch(&j->b, j->text);
    exception_node = NULL;
    j->callback(conn, j->user_data);
    free_named(j->b.params);
    free_named(j->vars);
    free(j->text);
    free(j);
    return NULL;
}

void CCommand_Open(command *c, recordset *rs)
{
    batch b = {0};
    if (!c->conn || !c->conn->db) {
        fail("Not connected");
        return;
    }
    if (!c->text)
        return;
    recordset_clear(rs);
    if (is_create_procedure(c->text)) {
        create_procedure(c->text);
        return;
    }
    b.conn = c->conn;
    b.rs = rs;
    if (c->conn->callback) {
        /* asynchronous: the batch runs on a worker that owns copies of what it needs */
        job *j = calloc(1, sizeof *j);
        j->b = b;
        j->b.params = copy_named(c->params);
        j->b.vars = &j->vars;
        j->text = strdup(c->text);
        j->callback = c->conn->callback;
        j->user_data = c->conn->user_data;
        join_worker(c->conn);
        c->conn->async_error[0] = 0;
        c->conn->has_worker = pthread_create(&c->conn->worker, NULL, run_job, j) == 0;
        return;
    }
    b.params = c->params;
    b.vars = &c->vars;
    run_batch(&b, c->text);
}

/* ---- CRecordset and CFieldStream ---- */

void CRecordset_Next(recordset *r)
{
    if (r->cur < r->nrows)
        r->cur++;
}

signed char CRecordset_IsEOF(recordset *r) { return r->cur >= r->nrows; }
int CRecordset_GetFieldCount(recordset *r) { return r->ncols; }
void *CRecordset_GetFieldInfo(recordset *r, int index) { return r->fields + index * FIELD_INFO_SIZE; }

void CRecordset_GetSchemaInfo(recordset *r, int *rows, long long *affected, signed char *allow_add, signed char *allow_edit, signed char *allow_delete)
{
    *rows = r->nrows;
    *affected = r->affected;
    *allow_add = *allow_edit = *allow_delete = (signed char)r->allow;
}

static value *current_value(field_stream *s)
{
    recordset *r = s->rs;
    return r->cur < r->nrows ? &r->cells[r->cur * r->ncols + s->col] : NULL;
}

signed char CFieldStream_IsNull(field_stream *s)
{
    value *v = current_value(s);
    return !v || v->is_null;
}

int CFieldStream_GetFieldSize(field_stream *s)
{
    value *v = current_value(s);
    return v && !v->is_null ? v->size : 0;
}

signed char CFieldStream_ReadField(field_stream *s, void *data, int *size)
{
    value *v = current_value(s);
    if (!v || v->is_null)
        return 0;
    memcpy(data, v->data, v->size);
    *size = v->size;
    return 1;
}

/* ---- CEmbeddedDB: only made and freed here ---- */

typedef struct embedded_db {
    int max_locks, memory_pages, max_connections;
} embedded_db;

int CEmbeddedDB_get_class_size(void) { return sizeof(embedded_db); }
void CEmbeddedDB_ctor(embedded_db *e) { memset(e, 0, sizeof *e); }
