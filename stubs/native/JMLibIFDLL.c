/* Stand-in for JMLibIFDLL.dll (the JMLib glue: job-info files left by the print path).
 *
 * The job-info files are the plain files in <dir>/JobInfo, where <dir> is $JMLIB_DATA or else the
 * folder "Data" beside this library. A file holds "key=value" lines ("#" starts a comment): first
 * the printer's FriendlyName, PortName, Owner, ParamType, GroupType; then one block a job, each
 * opened by a line "[Job]": JobId, JobName, OutputDest, RecipientName, RecipientNumber, JobType
 * (the number of JMLibJobType), Time, DelayedTime, Stapler (0/1), PortName, Password.
 * Text values are handed out as UTF-16, at most 255 characters with the NUL in 256. */
#include "standin.h"
#include <dirent.h>
#include <sys/stat.h>
#include <unistd.h>

#define TEXT_MAX 256

enum { J_ID, J_NAME, J_DEST, J_RNAME, J_RNUMBER, J_PORT, J_PASSWORD, J_TEXTS };
static const char *const job_keys[J_TEXTS] = { "JobId", "JobName", "OutputDest", "RecipientName", "RecipientNumber", "PortName", "Password" };
enum { P_NAME, P_PORT, P_OWNER, P_TEXTS };
static const char *const printer_keys[P_TEXTS] = { "FriendlyName", "PortName", "Owner" };

typedef struct
{
    uint16_t text[J_TEXTS][TEXT_MAX];
    int type;
    int32_t time;
    uint32_t delayed;
    int stapler;
} JobRecord;

typedef struct
{
    uint16_t text[P_TEXTS][TEXT_MAX];
    int paramType;
    int groupType;
    uint32_t count;
    JobRecord *jobs;
} PrinterRecord;

static void job_dir(char *out, size_t n)
{
    char dir[1024];
    standin_dir("JMLIB_DATA", dir, sizeof dir);
    snprintf(out, n, "%s/JobInfo", dir);
}

int JMLIBIF_Initialize(int monitor)
{
    char dir[1100];
    struct stat st;
    (void)monitor;
    job_dir(dir, sizeof dir);
    if (stat(dir, &st) != 0)
        mkdir(dir, 0777);
    return stat(dir, &st) == 0 && S_ISDIR(st.st_mode);
}

void JMLIBIF_Finalize(void)
{
}

/* Names the first job-info file waiting (file name only); FALSE when there is none. */
int JMLIBIF_FindFile(uint16_t *fileName, int count)
{
    char dir[1100], path[1400];
    struct dirent *d;
    struct stat st;
    int found = 0;
    DIR *dp;
    job_dir(dir, sizeof dir);
    if (!(dp = opendir(dir)))
        return 0;
    while (!found && (d = readdir(dp)) != NULL)
    {
        snprintf(path, sizeof path, "%s/%s", dir, d->d_name);
        if (d->d_name[0] != '.' && stat(path, &st) == 0 && S_ISREG(st.st_mode) && strlen(d->d_name) < (size_t)count)
        {
            utf8_to_u16(d->d_name, fileName, count);
            found = 1;
        }
    }
    closedir(dp);
    return found;
}

/* Reads and deletes the named file (deleted even when it cannot be read as a record). */
PrinterRecord *JMLIBIF_ReadAndDelete(const uint16_t *fileName)
{
    char dir[1100], name[512], path[1700];
    char *text, *line, *save = NULL;
    PrinterRecord *p;
    JobRecord *job = NULL;
    job_dir(dir, sizeof dir);
    u16_to_utf8(fileName, name, sizeof name);
    snprintf(path, sizeof path, "%s/%s", dir, name);
    text = read_all(path);
    unlink(path);
    if (!text || !(p = calloc(1, sizeof *p)))
    {
        free(text);
        return NULL;
    }
    for (line = strtok_r(text, "\r\n", &save); line; line = strtok_r(NULL, "\r\n", &save))
    {
        char *value = strchr(line, '=');
        int k;
        if (!strcmp(line, "[Job]"))
        {
            JobRecord *jobs = realloc(p->jobs, (p->count + 1) * sizeof *jobs);
            if (!jobs)
                break;
            p->jobs = jobs;
            job = &jobs[p->count++];
            memset(job, 0, sizeof *job);
            continue;
        }
        if (*line == '#' || !value)
            continue;
        *value++ = 0;
        if (job)
        {
            for (k = 0; k < J_TEXTS; k++)
                if (!strcmp(line, job_keys[k]))
                    utf8_to_u16(value, job->text[k], TEXT_MAX);
            if (!strcmp(line, "JobType"))
                job->type = atoi(value);
            else if (!strcmp(line, "Time"))
                job->time = (int32_t)strtol(value, NULL, 10);
            else if (!strcmp(line, "DelayedTime"))
                job->delayed = (uint32_t)strtoul(value, NULL, 10);
            else if (!strcmp(line, "Stapler"))
                job->stapler = atoi(value) != 0;
        }
        else
        {
            for (k = 0; k < P_TEXTS; k++)
                if (!strcmp(line, printer_keys[k]))
                    utf8_to_u16(value, p->text[k], TEXT_MAX);
            if (!strcmp(line, "ParamType"))
                p->paramType = atoi(value);
            else if (!strcmp(line, "GroupType"))
                p->groupType = atoi(value);
        }
    }
    free(text);
    return p;
}

/* Copies a text with its NUL (the caller's buffer holds TEXT_MAX characters). */
static void put_text(uint16_t *out, const uint16_t *text)
{
    size_t n = 0;
    while (text[n])
        n++;
    if (out)
        memcpy(out, text, (n + 1) * sizeof *text);
}

int JMLIBIF_GetPrinterInfo(PrinterRecord *p, uint16_t *friendlyName, uint16_t *portName, uint16_t *owner, int *paramType, int *groupType)
{
    if (!p)
        return 0;
    put_text(friendlyName, p->text[P_NAME]);
    put_text(portName, p->text[P_PORT]);
    put_text(owner, p->text[P_OWNER]);
    *paramType = p->paramType;
    *groupType = p->groupType;
    return 1;
}

uint32_t JMLIBIF_GetJobInfoNum(PrinterRecord *p)
{
    return p ? p->count : 0;
}

JobRecord *JMLIBIF_GetJobInfoPtr(PrinterRecord *p, int32_t index)
{
    return (p && index >= 0 && (uint32_t)index < p->count) ? &p->jobs[index] : NULL;
}

int JMLIBIF_GetJobInfo(JobRecord *j, uint16_t *jobId, uint16_t *jobName, uint16_t *outputDest, uint16_t *recipientName, uint16_t *recipientNumber,
                       int *jobType, int32_t *time, uint32_t *delayedTime, int *stapler, uint16_t *portName, uint16_t *password)
{
    if (!j)
        return 0;
    put_text(jobId, j->text[J_ID]);
    put_text(jobName, j->text[J_NAME]);
    put_text(outputDest, j->text[J_DEST]);
    put_text(recipientName, j->text[J_RNAME]);
    put_text(recipientNumber, j->text[J_RNUMBER]);
    put_text(portName, j->text[J_PORT]);
    put_text(password, j->text[J_PASSWORD]);
    *jobType = j->type;
    *time = j->time;
    *delayedTime = j->delayed;
    *stapler = j->stapler;
    return 1;
}

void JMLIBIF_FreePrinterInfo(PrinterRecord *p)
{
    if (p)
        free(p->jobs);
    free(p);
}
