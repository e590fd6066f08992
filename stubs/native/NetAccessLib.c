/* Stand-in for NetAccessLib.dll (the SNMP access library of 003 NetAccessLibrary and of
 * PiCheckConnectPrinter in 004) together with the network printer it talks to.
 *
 * The printer at address A is the plain file <dir>/A.mib, where <dir> is $NETACCESSLIB_MIB or
 * else the folder "Data" beside this library. Lines ("#" starts a comment):
 *   community <name>        the community it answers to (default "public")
 *   version <n>             the SNMP version it answers with (default 1)
 *   accesstype <n>          the device type PiCheckConnectPrinter reports (default 0)
 *   <oid> i <number>        INTEGER, returned as decimal text
 *   <oid> s <text>          OCTET STRING, returned as the bytes of the text
 *   <oid> x <hex bytes>     OCTET STRING given in hex ("07 E8 05 01"), returned as those bytes
 *   <oid> o <oid>           OBJECT IDENTIFIER, returned as dotted text
 *   on <oid> <oid2> <n>     the printer's reaction: a SET of <oid> also sets <oid2> to n
 * Results: 1 for success, 0 for no answer (no file, wrong community, no such object). */
#include "standin.h"
#include <unistd.h>

#define OUT_MAX 3099

typedef struct
{
    char oid[160];
    char type;
    char val[1024];
} Entry;

typedef struct
{
    char on[160];
    char oid[160];
    long val;
} Rule;

typedef struct
{
    Entry *e;
    int n;
    Rule *r;
    int nr;
    int version;
    int access;
} Table;

static const char *skipdot(const char *oid)
{
    return (oid && *oid == '.') ? oid + 1 : (oid ? oid : "");
}

/* Compares two dotted OIDs arc by arc. */
static int oidcmp(const char *a, const char *b)
{
    while (*a && *b)
    {
        char *ea, *eb;
        unsigned long x = strtoul(a, &ea, 10), y = strtoul(b, &eb, 10);
        if (x != y)
            return x < y ? -1 : 1;
        a = (*ea == '.') ? ea + 1 : ea;
        b = (*eb == '.') ? eb + 1 : eb;
    }
    return (*a != 0) - (*b != 0);
}

static int entrycmp(const void *a, const void *b)
{
    return oidcmp(((const Entry *)a)->oid, ((const Entry *)b)->oid);
}

static void mib_path(const char *addr, char *path, size_t n)
{
    char dir[1024];
    standin_dir("NETACCESSLIB_MIB", dir, sizeof dir);
    snprintf(path, n, "%s/%s.mib", dir, addr);
}

static void free_table(Table *t)
{
    free(t->e);
    free(t->r);
}

/* Reads the printer at addr; fails when there is none or it does not answer to community. */
static int load(const char *addr, const char *community, Table *t)
{
    char path[1200], comm[128] = "public";
    char *text, *line, *save = NULL;
    memset(t, 0, sizeof *t);
    t->version = 1;
    if (!addr || !*addr)
        return 0;
    mib_path(addr, path, sizeof path);
    if (!(text = read_all(path)))
        return 0;
    for (line = strtok_r(text, "\n", &save); line; line = strtok_r(NULL, "\n", &save))
    {
        char key[160], a[160], rest[1024] = "";
        line[strcspn(line, "\r")] = 0;
        if (*line == '#' || sscanf(line, "%159s", key) != 1)
            continue;
        if (!strcmp(key, "community"))
            sscanf(line, "%*s %127s", comm);
        else if (!strcmp(key, "version"))
            sscanf(line, "%*s %d", &t->version);
        else if (!strcmp(key, "accesstype"))
            sscanf(line, "%*s %d", &t->access);
        else if (!strcmp(key, "on"))
        {
            Rule *r = realloc(t->r, (t->nr + 1) * sizeof *r);
            if (!r)
                break;
            t->r = r;
            r += t->nr;
            if (sscanf(line, "%*s %159s %159s %ld", a, r->oid, &r->val) == 3)
            {
                snprintf(r->on, sizeof r->on, "%s", skipdot(a));
                memmove(r->oid, skipdot(r->oid), strlen(skipdot(r->oid)) + 1);
                t->nr++;
            }
        }
        else
        {
            Entry *e = realloc(t->e, (t->n + 1) * sizeof *e);
            int off = 0;
            if (!e)
                break;
            t->e = e;
            e += t->n;
            if (sscanf(line, "%*s %c %n", &e->type, &off) != 1 || !off)
                continue;
            snprintf(rest, sizeof rest, "%s", line + off);
            snprintf(e->oid, sizeof e->oid, "%s", skipdot(key));
            snprintf(e->val, sizeof e->val, "%s", rest);
            t->n++;
        }
    }
    free(text);
    qsort(t->e, t->n, sizeof *t->e, entrycmp);
    if (strcmp(comm, community ? community : ""))
    {
        free_table(t);
        return 0;
    }
    return 1;
}

/* Writes an entry's value as the callers read it; returns the byte count. */
static int encode(const Entry *e, unsigned char *out)
{
    int n = 0;
    const char *p;
    switch (e->type)
    {
    case 'i':
        return snprintf((char *)out, OUT_MAX, "%ld", strtol(e->val, NULL, 10));
    case 'x':
        for (p = e->val; *p && n < OUT_MAX;)
        {
            unsigned int b;
            int used = 0;
            while (*p == ' ' || *p == ':')
                p++;
            if (sscanf(p, "%2x%n", &b, &used) != 1)
                break;
            out[n++] = (unsigned char)b;
            p += used;
        }
        return n;
    case 'o':
        return snprintf((char *)out, OUT_MAX, "%s", skipdot(e->val));
    default:
        return snprintf((char *)out, OUT_MAX, "%s", e->val);
    }
}

static const Entry *find(const Table *t, const char *oid)
{
    int i;
    for (i = 0; i < t->n; i++)
        if (!strcmp(t->e[i].oid, oid))
            return &t->e[i];
    return NULL;
}

/* Whether oid lies under the column root. */
static int under(const char *oid, const char *root)
{
    size_t n = strlen(root);
    return !strncmp(oid, root, n) && oid[n] == '.';
}

int PiCheckConnectPrinter(const char *addr, const char *community, int version, int *resultVersion, int *accessDeviceType)
{
    Table t;
    (void)version;
    if (!load(addr, community, &t))
        return 0;
    *resultVersion = t.version;
    *accessDeviceType = t.access;
    free_table(&t);
    return 1;
}

int PiGetMib_From_Address(const char *addr, const char *community, const char *oid, unsigned char *out, int *len, int version)
{
    Table t;
    const Entry *e;
    (void)version;
    *len = 0;
    if (!load(addr, community, &t))
        return 0;
    if ((e = find(&t, skipdot(oid))) != NULL)
        *len = encode(e, out);
    free_table(&t);
    return e ? 1 : 0;
}

/* A walk: the column is the OID of its first call; a call that passes back the OID the previous
 * call returned continues it. The walk ends (0) at the first object outside the column. */
static __thread char w_addr[128], w_root[160], w_last[160];

int PiGetNextMib_From_Address(const char *addr, const char *community, const char *oid, char *nextOid, unsigned char *out, int *len, int version)
{
    Table t;
    int i;
    (void)version;
    oid = skipdot(oid);
    if (!*w_last || strcmp(w_last, oid) || strcmp(w_addr, addr ? addr : ""))
    {
        snprintf(w_root, sizeof w_root, "%s", oid);
        snprintf(w_addr, sizeof w_addr, "%s", addr ? addr : "");
    }
    *w_last = 0;
    *nextOid = 0;
    *len = 0;
    if (!load(addr, community, &t))
        return 0;
    for (i = 0; i < t.n && oidcmp(t.e[i].oid, oid) <= 0; i++)
        ;
    if (i < t.n && under(t.e[i].oid, w_root))
    {
        strcpy(nextOid, t.e[i].oid);
        snprintf(w_last, sizeof w_last, "%s", t.e[i].oid);
        *len = encode(&t.e[i], out);
    }
    free_table(&t);
    return *w_last ? 1 : 0;
}

/* Rewrites the file with each oids[k] set to the INTEGER vals[k] (appended when absent). */
static int write_ints(const char *addr, const char **oids, const long *vals, int n)
{
    char path[1200], tmp[1300];
    char *text, *line, *next;
    int k, *done = calloc(n, sizeof *done);
    FILE *f;
    mib_path(addr, path, sizeof path);
    snprintf(tmp, sizeof tmp, "%s.%d.tmp", path, (int)getpid());
    if (!done || !(text = read_all(path)))
    {
        free(done);
        return 0;
    }
    if (!(f = fopen(tmp, "w")))
    {
        free(text);
        free(done);
        return 0;
    }
    for (line = text; *line; line = next)
    {
        char key[160] = "";
        size_t len = strcspn(line, "\n");
        next = line + len + (line[len] ? 1 : 0);
        sscanf(line, "%159s", key);
        for (k = 0; k < n && strcmp(skipdot(key), oids[k]); k++)
            ;
        if (*line != '#' && k < n)
        {
            fprintf(f, "%s i %ld\n", oids[k], vals[k]);
            done[k] = 1;
        }
        else
            fprintf(f, "%.*s\n", (int)len, line);
    }
    for (k = 0; k < n; k++)
        if (!done[k])
            fprintf(f, "%s i %ld\n", oids[k], vals[k]);
    free(text);
    free(done);
    if (fclose(f) != 0 || rename(tmp, path) != 0)
    {
        unlink(tmp);
        return 0;
    }
    return 1;
}

int PiSetOperation_To_Device(const char *addr, const char *community, const char *oid, const unsigned char *data, int len, const char *type, int version, int accessDeviceType)
{
    Table t;
    const char **oids;
    long *vals;
    int i, n = 1, ok;
    (void)version;
    (void)accessDeviceType;
    if (!data || len != 4 || !type || strcmp(type, "Int32") || !load(addr, community, &t))
        return 0;
    oids = malloc((t.nr + 1) * sizeof *oids);
    vals = malloc((t.nr + 1) * sizeof *vals);
    oids[0] = skipdot(oid);
    vals[0] = (int32_t)(data[0] | data[1] << 8 | data[2] << 16 | (uint32_t)data[3] << 24);
    for (i = 0; i < t.nr; i++)
        if (!strcmp(t.r[i].on, oids[0]))
        {
            oids[n] = t.r[i].oid;
            vals[n++] = t.r[i].val;
        }
    ok = write_ints(addr, oids, vals, n);
    free(oids);
    free(vals);
    free_table(&t);
    return ok;
}

/* The printer's alert descriptions (prtAlertDescription), one a line, or "Ready/Stanby" when it
 * has no alerts; written as UTF-16 into out (3100 characters). */
int PiGetListStatus(const uint16_t *addr, const uint16_t *community, uint16_t *out, int version)
{
    static const char root[] = "1.3.6.1.2.1.43.18.1.1.8";
    char a[128], c[128], text[OUT_MAX + 1] = "";
    size_t used = 0;
    Table t;
    int i;
    (void)version;
    u16_to_utf8(addr, a, sizeof a);
    u16_to_utf8(community, c, sizeof c);
    if (!load(a, c, &t))
    {
        out[0] = 0;
        return 0;
    }
    for (i = 0; i < t.n; i++)
        if (under(t.e[i].oid, root) && used < sizeof text - 1)
            used += snprintf(text + used, sizeof text - used, "%s%s", used ? "\n" : "", t.e[i].val);
    utf8_to_u16(used ? text : "Ready/Stanby", out, OUT_MAX + 1);
    free_table(&t);
    return 1;
}
