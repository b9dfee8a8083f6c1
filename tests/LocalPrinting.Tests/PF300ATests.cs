/*
 * These tests send pf_300a jobs over HTTP and check the calls written to the pnp.txt journal:
 * status reads, a full invoice, a Z report and a failing port. Most start with Status, which
 * registers the printer and reads its counters so later asserts can compare against them.
 */
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using System.Linq;
using Xunit;

namespace LocalPrinting.Tests
{
    /// <summary>
    /// pf_300a jobs over HTTP, through PnPDriverLoader to the driver's stand-in.
    /// </summary>
    public class PF300ATests
    {
        /// <summary>
        /// The file name the PNP_JOURNAL variable points to inside Service.Folder.
        /// </summary>
        private const string PNP = "pnp.txt";

        private static JObject Status()
        {
            Service.Setup("pf_300a", "PF-1", "V01");
            return Service.Post("fiscal_printer_setup", new { printer_name = "PF-1", printer_model = "pf_300a", port_name = "COM3", type = "get_status" });
        }

        [Fact]
        public void GetStatusReadsTheDriversStatus()
        {
            JObject status = null;
            List<string> journal = Service.Journal(PNP, () => status = Status());
            // "PFultimo() " is 11 characters, so Substring(11) keeps only its comma-separated
            // answer.
            string[] fields = journal.Single(call => call.StartsWith("PFultimo() ")).Substring(11).Split(',');
            // Fields 9, 10 and 11 give the last invoice, credit memo and closing numbers, and the
            // status must be "0".
            Assert.Equal(new[] { fields[9], fields[10], fields[11], "0" }, new[] { "last_invoice_no", "last_credit_memo_no", "last_closing_no", "printer_status" }.Select(key => (string)status[key]));
            Assert.StartsWith("Impresora lista", (string)status["printer_status_message"]);
            // The fourth and third lines from the end must be opening port 3 (from "COM3") and the
            // N status read.
            Assert.Equal(new[] { "PFabrepuerto(3) OK", "PFestatus(N) OK" }, journal.Skip(journal.Count - 4).Take(2));

            // The PF 220A is driven by the same PnP driver.
            Assert.Equal((string)status["last_closing_no"], (string)Service.Post("fiscal_printer_setup", new { printer_name = "PF-1", printer_model = "pnp_220a", port_name = "COM3", type = "get_status" })["last_closing_no"]);
        }

        [Fact]
        public void AnInvoiceIsOpenedFilledAndClosed()
        {
            int last = int.Parse((string)Status()["last_invoice_no"]);
            JObject reply = null;
            List<string> journal = Service.Journal(PNP, () => reply = Service.Post("fiscal_printer_document", FiscalJobsTests.Document("pf_300a", "PF-1", "invoice")));
            // The new number is the old one plus one, padded to 8 digits: 41 gives "00000042".
            Assert.Equal((last + 1).ToString("00000000"), (string)reply["document_no"]);
            Assert.Matches("^[0-9]{4}$", (string)reply["closing_no"]);
            // Quantities have 2 decimals and the tax rate is four digits (16% as 1600, 8% as
            // 0800); the delivery note is cut at 40 characters and goes on in a line that starts
            // with "- ".
            Assert.Equal(new[]
            {
                "PFabrepuerto(3) OK", "PFabrefiscal(CLIENTE UNO,J-12345678) OK", "PFrenglon(P1 UNO,2.00,10.00,1600) OK", "PFrenglon(P2 DOS,1.00,5.50,0800) OK",
                "PFparcial() OK", "PFTfiscal(DIRECCION: MIRANDA - CARACAS) OK", "PFTfiscal(- CALLE 1) OK", "PFTfiscal(TERMINAL: CAJA1) OK",
                "PFTfiscal(ENTREGAR EN LA PUERTA TRASERA DEL EDIFIC) OK", "PFTfiscal(- IO AZUL) OK", "PFtotal() OK", "PFestatus(N) OK"
            }, journal.Take(12));
        }

        [Fact]
        public void AZReportClosesTheDay()
        {
            int closings = int.Parse((string)Status()["last_closing_no"]);
            JObject reply = null;
            Assert.Contains("PFrepz() OK", Service.Journal(PNP, () => reply = Service.Post("fiscal_printer_report", new { printer_name = "PF-1", printer_model = "pf_300a", port_name = "COM3", document_type = "z_report" })));
            Assert.Equal("local_printing-response", (string)reply["topic_name"]);
            // The Z report must raise the closing count by exactly one.
            Assert.Equal(closings + 1, int.Parse((string)Status()["last_closing_no"]));
        }

        [Fact]
        public void ADriverAnswerOtherThanOkIsTheErrorReply()
        {
            Service.Setup("pf_300a", "PF-1", "V01");
            JObject reply = null;
            // Port "NONE" opens with an empty argument and the driver answers NP, the first
            // journal line.
            Assert.Equal("PFabrepuerto() NP", Service.Journal(PNP, () => reply = Service.Post("fiscal_printer_setup", new { printer_name = "PF-1", printer_model = "pf_300a", port_name = "NONE", type = "get_status" }))[0]);
            // The error reply wraps the step name with the driver's answer code and its text.
            Assert.Equal("Error Executing [Openning Port : NP Puerto No Abierto]", (string)reply["error"]);
        }
    }
}
