// Stand-in for The Factory HKA SDK (TfhkaNet), which is not served: a plain fiscal printer with only
// the members that HKA_80 and PP9_Plus call. It keeps the port it was opened on, writes every command
// it receives to a journal, one line each, in the file that the environment setting TFHKA_JOURNAL
// names (else TfhkaNet-journal.txt in the working folder), counts the invoices, credit notes, debit
// notes and Z closings those commands made, keeps the flags that "PJ" commands set, and has its own
// serial number. SendCmd fails, and a read of printer data throws, while no port is open.
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace TfhkaNet.IF
{
    public class PrinterException : Exception
    {
        public PrinterException(string message) : base(message) { }
    }

    /// <summary>
    /// What GetPrinterStatus returns; the project reads none of its members.
    /// </summary>
    public class PrinterStatus
    {
    }
}

namespace TfhkaNet.IF.VE
{
    using TfhkaNet.IF;

    public class S1PrinterData
    {
        public int LastInvoiceNumber { get; internal set; }
        public int LastCreditNoteNumber { get; internal set; }
        public int LastDebitNoteNumber { get; internal set; }
        public int LastNonFiscalDocNumber { get; internal set; }
        public int DailyClosureCounter { get; internal set; }
        public string RegisteredMachineNumber { get; internal set; }
    }

    public class S3PrinterData
    {
        public double Tax1 { get; internal set; }
        public double Tax2 { get; internal set; }
        public double Tax3 { get; internal set; }
        public int TypeTax1 { get; internal set; }
        public int TypeTax2 { get; internal set; }
        public int TypeTax3 { get; internal set; }
        public int[] AllSystemFlags { get; internal set; }
    }

    public class Tfhka
    {
        private const string SERIAL_NO = "ZPA0000001";
        // The item prefixes of each document type, as the printer's tax rates 0, 16, 8 and 22 take them.
        private static readonly Regex INVOICE_ITEM = new Regex("^[ !\"#]");
        private static readonly Regex CREDIT_NOTE_ITEM = new Regex("^d[0-3]");
        private static readonly Regex DEBIT_NOTE_ITEM = new Regex("^`[0-3]");
        // "1" + code pays the rest, "2" + code + amount pays part; "199" closes an IGTF document.
        private static readonly Regex PAYMENT = new Regex("^[12][0-9][0-9]");

        private string port;
        private Regex openDocument;
        private int invoices, creditNotes, debitNotes, nonFiscalDocs, closings;
        private int[] flags = new int[64];

        public string Estado { get; private set; } = "";
        public string Status_Error { get; private set; } = "";

        public bool OpenFpCtrl(string portName)
        {
            port = string.IsNullOrEmpty(portName) ? null : portName;
            return port != null;
        }

        public bool CloseFpCtrl()
        {
            port = null;
            return true;
        }

        public bool CheckFPrinter()
        {
            return port != null;
        }

        /// <summary>
        /// The drawer is there whenever the printer is.
        /// </summary>
        public bool CheckDrawer()
        {
            return port != null;
        }

        public bool SendCmd(string cmd)
        {
            if (port == null)
            {
                Estado = "Puerto cerrado";
                Status_Error = "No port is open";
                return false;
            }
            File.AppendAllText(Environment.GetEnvironmentVariable("TFHKA_JOURNAL") ?? "TfhkaNet-journal.txt", cmd + "\n");
            Estado = "OK " + port;
            Status_Error = "";

            if (cmd.StartsWith("PJ") && cmd.Length >= 6)
            {
                flags[int.Parse(cmd.Substring(2, 2))] = int.Parse(cmd.Substring(4, 2));
            }
            else if (openDocument == null && INVOICE_ITEM.IsMatch(cmd))
            {
                openDocument = INVOICE_ITEM;
                invoices++;
            }
            else if (openDocument == null && CREDIT_NOTE_ITEM.IsMatch(cmd))
            {
                openDocument = CREDIT_NOTE_ITEM;
                creditNotes++;
            }
            else if (openDocument == null && DEBIT_NOTE_ITEM.IsMatch(cmd))
            {
                openDocument = DEBIT_NOTE_ITEM;
                debitNotes++;
            }
            else if (PAYMENT.IsMatch(cmd) || cmd == "7")
            {
                openDocument = null;
            }
            else if (cmd == "I0X")
            {
                nonFiscalDocs++;
            }
            else if (cmd == "I0Z")
            {
                closings++;
            }
            return true;
        }

        public bool PrintXReport()
        {
            return SendCmd("I0X");
        }

        public bool PrintZReport()
        {
            return SendCmd("I0Z");
        }

        public S1PrinterData GetS1PrinterData()
        {
            RequirePort();
            return new S1PrinterData
            {
                LastInvoiceNumber = invoices,
                LastCreditNoteNumber = creditNotes,
                LastDebitNoteNumber = debitNotes,
                LastNonFiscalDocNumber = nonFiscalDocs,
                DailyClosureCounter = closings,
                RegisteredMachineNumber = SERIAL_NO
            };
        }

        public S3PrinterData GetS3PrinterData()
        {
            RequirePort();
            return new S3PrinterData
            {
                Tax1 = 16,
                Tax2 = 8,
                Tax3 = 22,
                TypeTax1 = 2,
                TypeTax2 = 2,
                TypeTax3 = 2,
                AllSystemFlags = (int[])flags.Clone()
            };
        }

        /// <summary>
        /// Sends the status command and writes the printer's answer to the file.
        /// </summary>
        public bool UploadReportCmd(string cmd, string file)
        {
            if (cmd != "S3" || !SendCmd(cmd))
            {
                return false;
            }
            S3PrinterData data = GetS3PrinterData();
            File.WriteAllText(file, data.Tax1 + " " + data.Tax2 + " " + data.Tax3 + " " + string.Join("", data.AllSystemFlags.Select(flag => flag.ToString("00"))));
            return true;
        }

        public PrinterStatus GetPrinterStatus()
        {
            RequirePort();
            return new PrinterStatus();
        }

        private void RequirePort()
        {
            if (port == null)
            {
                Status_Error = "No port is open";
                throw new PrinterException("No port is open");
            }
        }
    }
}
