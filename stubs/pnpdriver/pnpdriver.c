/*
 * Stand-in for the PnP fiscal printer driver library, which is not served. Built with gcc under the
 * names that PnPDriver32 and PnPDriver64 import (libpnpdll.so, libpnpdll64.so). A plain device: each
 * PF* function answers "OK" when it succeeds, "NP" while the port is closed and "ER" when the
 * printer's state refuses it, and writes one line per call to the journal file that the environment
 * setting PNP_JOURNAL names (else pnpdriver-journal.txt). It counts the documents and Z closings
 * made. PFestatus("N") then PFultimo gives the status as comma-separated fields:
 *   0 request, 1 serial, 2 date, 3 status (0 ready, 1 fiscal document open), 4 time,
 *   5 lines of the last document, 6 non-fiscal documents, 7 X reports, 8 cancelled documents,
 *   9 last invoice, 10 last credit memo, 11 Z closings.
 */
#include <stdarg.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <time.h>

#define SERIAL_NO "EPP0000001"
#define VERSION "PnP stand-in 1.0"

static int port_open, document_open, lines, non_fiscal, x_reports, cancelled, invoices, credit_memos, closings;
static char last[256] = "";

/* Writes "name(arg1,arg2,...) result" to the journal and returns the result. */
static const char *journal(const char *result, const char *name, int argc, ...)
{
    const char *path = getenv("PNP_JOURNAL");
    FILE *file = fopen(path ? path : "pnpdriver-journal.txt", "a");
    va_list args;
    if (!file)
        return result;
    fprintf(file, "%s(", name);
    va_start(args, argc);
    for (int i = 0; i < argc; i++)
        fprintf(file, i ? ",%s" : "%s", va_arg(args, const char *));
    va_end(args);
    fprintf(file, ") %s\n", result);
    fclose(file);
    return result;
}

/* "NP" while the port is closed, else "OK" when the condition holds and "ER" when it does not. */
static const char *answer(int condition)
{
    return !port_open ? "NP" : condition ? "OK" : "ER";
}


#define PLAIN0(f) const char *f(void) { return journal(answer(1), #f, 0); }
#define PLAIN1(f) const char *f(const char *a) { return journal(answer(1), #f, 1, a); }
#define PLAIN2(f) const char *f(const char *a, const char *b) { return journal(answer(1), #f, 2, a, b); }
#define PLAIN3(f) const char *f(const char *a, const char *b, const char *c) { return journal(answer(1), #f, 3, a, b, c); }
#define PLAIN4(f) const char *f(const char *a, const char *b, const char *c, const char *d) { return journal(answer(1), #f, 4, a, b, c, d); }

PLAIN0(PFCierraNF) PLAIN0(PFCortar) PLAIN0(PFGaveta) PLAIN0(PFLeereloj) PLAIN0(PFLogoClick)
PLAIN0(PFSLIPOFF) PLAIN0(PFSlipON) PLAIN0(PFtoteconomico) PLAIN0(PFVoltea)
PLAIN1(PFBarra) PLAIN1(PFCambtipoContrib) PLAIN1(PFDisplay950) PLAIN1(PFLineaNF) PLAIN1(PFTipoImp)
PLAIN2(PFcambiofecha) PLAIN3(PFcambiatasa) PLAIN3(PFrepMemNF) PLAIN3(PFRepMemoriaNumero)
PLAIN4(PFendoso) PLAIN4(PFvalida675)

const char *PFCheque2(const char *a, const char *b, const char *c, const char *d, const char *e,
                      const char *f, const char *g, const char *h, const char *i)
{
    return journal(answer(1), "PFCheque2", 9, a, b, c, d, e, f, g, h, i);
}

/* Opens the port given by its number, as "3" for COM3. */
const char *PFabrepuerto(const char *port)
{
    port_open = port && *port && strspn(port, "0123456789") == strlen(port);
    return journal(port_open ? "OK" : "NP", "PFabrepuerto", 1, port);
}

const char *PFcierrapuerto(void)
{
    const char *result = answer(1);
    port_open = 0;
    return journal(result, "PFcierrapuerto", 0);
}

const char *PFabrefiscal(const char *name, const char *tax_id)
{
    const char *result = answer(!document_open);
    if (!strcmp(result, "OK"))
        document_open = 1, lines = 0, invoices++;
    return journal(result, "PFabrefiscal", 2, name, tax_id);
}

const char *PFDevolucion(const char *name, const char *tax_id, const char *invoice_no, const char *printer_no,
                         const char *date, const char *hour)
{
    const char *result = answer(!document_open);
    if (!strcmp(result, "OK"))
        document_open = 1, lines = 0, credit_memos++;
    return journal(result, "PFDevolucion", 6, name, tax_id, invoice_no, printer_no, date, hour);
}

const char *PFAbreNF(void)
{
    const char *result = answer(!document_open);
    if (!strcmp(result, "OK"))
        non_fiscal++;
    return journal(result, "PFAbreNF", 0);
}

const char *PFrenglon(const char *description, const char *quantity, const char *amount, const char *rate)
{
    const char *result = answer(document_open);
    if (!strcmp(result, "OK"))
        lines++;
    return journal(result, "PFrenglon", 4, description, quantity, amount, rate);
}

const char *PFparcial(void) { return journal(answer(document_open), "PFparcial", 0); }

const char *PFTfiscal(const char *text) { return journal(answer(document_open), "PFTfiscal", 1, text); }

const char *PFtotal(void)
{
    const char *result = answer(document_open);
    if (!strcmp(result, "OK"))
        document_open = 0;
    return journal(result, "PFtotal", 0);
}

/* Raw commands: "E|U" closes the open document. */
const char *PFComando(const char *command)
{
    int closes = command && !strcmp(command, "E|U");
    const char *result = answer(!closes || document_open);
    if (!strcmp(result, "OK") && closes)
        document_open = 0;
    return journal(result, "PFComando", 1, command);
}

const char *PFCancelaDoc(const char *mode, const char *amount)
{
    const char *result = answer(document_open);
    if (!strcmp(result, "OK"))
        document_open = 0, cancelled++;
    return journal(result, "PFCancelaDoc", 2, mode, amount);
}

const char *PFreset(void)
{
    const char *result = answer(1);
    if (port_open)
        document_open = 0;
    return journal(result, "PFreset", 0);
}

const char *PFrepx(void)
{
    const char *result = answer(!document_open);
    if (!strcmp(result, "OK"))
        x_reports++;
    return journal(result, "PFrepx", 0);
}

const char *PFrepz(void)
{
    const char *result = answer(!document_open);
    if (!strcmp(result, "OK"))
        closings++;
    return journal(result, "PFrepz", 0);
}

/* Keeps the requested status for PFultimo: "N" the printer's state, "V" the driver version. */
const char *PFestatus(const char *request)
{
    const char *result = answer(1);
    char date[8], hour[8];
    time_t now = time(NULL);
    strftime(date, sizeof date, "%y%m%d", localtime(&now));
    strftime(hour, sizeof hour, "%H%M", localtime(&now));
    if (port_open && request && !strcmp(request, "V"))
        snprintf(last, sizeof last, "V,%s,%s", SERIAL_NO, VERSION);
    else if (port_open)
        snprintf(last, sizeof last, "%s,%s,%s,%d,%s,%d,%d,%d,%d,%08d,%08d,%04d", request ? request : "",
                 SERIAL_NO, date, document_open, hour, lines, non_fiscal, x_reports, cancelled,
                 invoices, credit_memos, closings);
    return journal(result, "PFestatus", 1, request);
}

const char *PFSerial(void)
{
    const char *result = answer(1);
    if (port_open)
        snprintf(last, sizeof last, "%s", SERIAL_NO);
    return journal(result, "PFSerial", 0);
}

const char *PFversion(void) { return journal(VERSION, "PFversion", 0); }

const char *PFultimo(void) { return journal(last, "PFultimo", 0); }
