/*
 * Stand-in for winspool.drv, the Windows print spooler, for machines without a receipt printer.
 * Built by gcc into libwinspool.drv.so, which Mono loads for DllImport("winspool.drv") through
 * LD_LIBRARY_PATH. It lists one printer, "ReceiptPrinter", and appends the raw bytes of each
 * job to ReceiptPrinter.prn in the folder named by the environment variable WINSPOOL_DIR.
 */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

#define PRINTER_NAME "ReceiptPrinter"

typedef struct { char *pPrinterName; char *pServerName; int Attributes; } PRINTER_INFO_4A;
typedef struct { FILE *job; } PRINTER;

int OpenPrinterA(const char *name, void **handle, void *defaults)
{
    if (name == NULL || strcmp(name, PRINTER_NAME) != 0)
        return 0;
    *handle = calloc(1, sizeof(PRINTER));
    return 1;
}

int ClosePrinter(PRINTER *p)
{
    if (p->job != NULL)
        fclose(p->job);
    free(p);
    return 1;
}

int StartDocPrinterA(PRINTER *p, int level, void *docInfo)
{
    const char *dir = getenv("WINSPOOL_DIR");
    char path[4096];
    snprintf(path, sizeof path, "%s/%s.prn", dir != NULL ? dir : ".", PRINTER_NAME);
    p->job = fopen(path, "ab");
    return p->job != NULL ? 1 : 0;
}

int StartPagePrinter(PRINTER *p) { return 1; }
int EndPagePrinter(PRINTER *p) { return 1; }

int WritePrinter(PRINTER *p, const void *bytes, int count, int *written)
{
    *written = (int)fwrite(bytes, 1, (size_t)count, p->job);
    return *written == count;
}

int EndDocPrinter(PRINTER *p)
{
    int ok = fclose(p->job) == 0;
    p->job = NULL;
    return ok;
}

int EnumPrintersA(int flags, const char *name, int level, unsigned char *buf, int size, int *needed, int *returned)
{
    int total = (int)(sizeof(PRINTER_INFO_4A) + sizeof PRINTER_NAME);
    *needed = total;
    *returned = 0;
    if (level != 4 || buf == NULL || size < total)
        return 0;
    PRINTER_INFO_4A *info = (PRINTER_INFO_4A *)buf;
    info->pPrinterName = (char *)(buf + sizeof(PRINTER_INFO_4A));
    strcpy(info->pPrinterName, PRINTER_NAME);
    info->pServerName = NULL;
    info->Attributes = 0;
    *returned = 1;
    return 1;
}
