/* Stand-in for JMLib32.dll (the JMLib receiver: this client's job client IDs).
 *
 * The client IDs are the plain file <dir>/ClientIds.txt, where <dir> is $JMLIB_DATA or else the
 * folder "Data" beside this library: one ID a line, followed by " peruser" for a per-user ID
 * ("#" starts a comment). The list is handed out comma-separated; a job client ID is
 * "<client ID>.<rest>". */
#include "standin.h"

/* The IDs joined with commas (free it); with peruser, only those marked per-user. */
static char *client_ids(int peruser)
{
    char dir[1024], path[1100];
    char *text, *line, *save = NULL, *list;
    size_t used = 0;
    standin_dir("JMLIB_DATA", dir, sizeof dir);
    snprintf(path, sizeof path, "%s/ClientIds.txt", dir);
    if (!(text = read_all(path)) || !(list = calloc(strlen(text) + 1, 1)))
    {
        free(text);
        return NULL;
    }
    for (line = strtok_r(text, "\r\n", &save); line; line = strtok_r(NULL, "\r\n", &save))
    {
        char id[256], mark[16] = "";
        if (*line == '#' || sscanf(line, "%255s %15s", id, mark) < 1)
            continue;
        if (!peruser || !strcmp(mark, "peruser"))
            used += sprintf(list + used, "%s%s", used ? "," : "", id);
    }
    free(text);
    return list;
}

int JMLibReceiver_GetClientIdListSize(void)
{
    char *list = client_ids(0);
    int n = list && *list ? (int)strlen(list) + 1 : 0;
    free(list);
    return n;
}

/* Writes the list into buf (size characters with the NUL); returns its length, 0 if it does not fit. */
int JMLibReceiver_GetClientIdListW(uint16_t *buf, int size)
{
    char *list = client_ids(0);
    int n = 0;
    if (list && *list && (int)strlen(list) < size)
        n = (int)utf8_to_u16(list, buf, size);
    free(list);
    return n;
}

static unsigned char is_per_user(const char *cid)
{
    char *list = client_ids(1), *p;
    size_t n = strlen(cid);
    unsigned char found = 0;
    for (p = list; p && *cid && (p = strstr(p, cid)) != NULL; p += n)
        if ((p == list || p[-1] == ',') && (p[n] == ',' || !p[n]))
            found = 1;
    free(list);
    return found;
}

unsigned char JMLibReceiver_IsClientIdPerUserW(const uint16_t *cid)
{
    char id[256];
    u16_to_utf8(cid, id, sizeof id);
    return is_per_user(id);
}

/* A job client ID is per user when its client ID (the part before the first dot) is. */
unsigned char JMLibReceiver_IsJobClientIdPerUserW(const uint16_t *jcid)
{
    char id[256];
    u16_to_utf8(jcid, id, sizeof id);
    id[strcspn(id, ".")] = 0;
    return is_per_user(id);
}
