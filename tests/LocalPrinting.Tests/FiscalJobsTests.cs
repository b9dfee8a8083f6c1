/*
 * Drives the service over HTTP against both printer models. For each job, the tests check the
 * commands journaled into tfhka.txt, the reply fields, and the rows read back through
 * Service.Query. Most tests call Service.Setup first, because a printer that was never set up is
 * refused before any command is sent. Document builds the shared job for the document tests,
 * varying only the model, printer name and type.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using Xunit;

namespace LocalPrinting.Tests
{
    /// <summary>
    /// Setup, document and report jobs over HTTP on the two TfhkaNet models.
    /// </summary>
    public class FiscalJobsTests
    {
        /// <summary>
        /// The file from which Service.Journal collects the stub printer's commands.
        /// </summary>
        private const string TFHKA = "tfhka.txt";

        /// <summary>
        /// An invoice of 34.94: 2 x 12.50 at 16% shown with its 20% discount, and 5.50 at 8%, paid
        /// 20.00 in bolivars and 14.94 in dollars.
        /// </summary>
        public static JObject Document(string model, string serial, string type)
        {
            // The tax rows use the undiscounted base. That is 2 × 12.50 = 25.00 with 4.00 at 16%,
            // plus 5.50 with 0.44 at 8%, which sum to 34.94 and match the payments 20.00 + 14.94.
            // The printer name doubles as the serial that Setup registers.
            return JObject.FromObject(new
            {
                printer_name = serial,
                printer_model = model,
                port_name = "COM3",
                invoice = new
                {
                    document_uuid = Guid.NewGuid().ToString(),
                    document_type = type,
                    document_no = "F-1",
                    business_partner_name = "Cliente Uno",
                    business_partner_tax_id = "J-12345678",
                    region_name = "Miranda",
                    city_name = "Caracas",
                    address_1 = "Calle 1",
                    document_note = "Entregar en la puerta trasera del edificio azul",
                    pos_name = "CAJA1",
                    discount_printed = true,
                    reversal_document_no = "00000001",
                    reversal_document_date = "01122026",
                    reversal_fiscal_printer_no = "ZPA0000001"
                },
                lines = new[]
                {
                    new { product_value = "P1", product_name = "Uno", product_price = 10.0, product_price_list = 12.5, discount = 20.0, tax_rate = 16.0, quantity = 2.0 },
                    new { product_value = "P2", product_name = "Dos", product_price = 5.5, product_price_list = 0.0, discount = 0.0, tax_rate = 8.0, quantity = 1.0 }
                },
                taxes = new[]
                {
                    new { tax_value = "IVA16", tax_rate = 16.0, tax_base_amount = 25.0, tax_amount = 4.0 },
                    new { tax_value = "IVA8", tax_rate = 8.0, tax_base_amount = 5.5, tax_amount = 0.44 }
                },
                payments = new[]
                {
                    new { currency_code = "VES", tender_type_value = "X", payment_method_value = "EF", amount = 20.0, converted_amount = 20.0 },
                    new { currency_code = "USD", tender_type_value = "K", payment_method_value = "ZL", amount = 1.0, converted_amount = 14.94 }
                }
            });
        }

        [Theory]
        [InlineData("hka_80")]
        [InlineData("pp9_plus")]
        public void SetupSendsTheFirmwareTablesAndRegistersThePrinter(string model)
        {
            string serial = "SET-" + model;
            List<string> v01 = Service.Journal(TFHKA, () => Service.Setup(model, serial, "V01"));
            // V01 sends 42 PJ flag commands, then 24 PE payment entries, then D, for 67 in all;
            // the next line checks the first and last of each block.
            Assert.Equal(42 + 24 + 1, v01.Count);
            Assert.Equal(new[] { "PJ0000", "PJ2130", "PJ3200", "PJ6319", "PE01EFECTIVO", "PE24TICKET 6", "D" }, new[] { v01[0], v01[14], v01[23], v01[41], v01[42], v01[65], v01[66] });
            Assert.Equal("V01", Service.Query("SELECT firmware_version FROM Printer WHERE serial_no = $uuid", serial).Single()[0]);

            // Setting up the same serial again with V02 sends a single PJ command before the
            // 24-entry table and D. It also updates the stored row in place, since Single would
            // throw if a second row had been added.
            List<string> v02 = Service.Journal(TFHKA, () => Service.Setup(model, serial, "V02"));
            Assert.Equal(new[] { "PJ5001", "PE01EFECTIVO", "D" }, new[] { v02[0], v02[1], v02[25] });
            Assert.Equal("V02", Service.Query("SELECT firmware_version FROM Printer WHERE serial_no = $uuid", serial).Single()[0]);

            // Each setup type must journal exactly its one command, and each reply names the
            // local_printing-response topic.
            var commands = new Dictionary<string, string> { ["get_status"] = "S3", ["firmware_information"] = "D", ["memory_status"] = "E", ["open_drawer"] = "0", ["reverse_invoice"] = "7" };
            foreach (var setup in commands)
            {
                JObject reply = null;
                List<string> journal = Service.Journal(TFHKA, () => reply = Service.Post("fiscal_printer_setup", new { printer_name = serial, printer_model = model, type = setup.Key }));
                Assert.Equal(new[] { setup.Value }, journal);
                Assert.Equal("local_printing-response", (string)reply["topic_name"]);
            }
        }

        [Fact]
        public void APaymentValueIsLookedUpInThePaymentTableGiven()
        {
            Dictionary<string, string> payments = new Dictionary<string, string> { ["01"] = "PE01EFECTIVO" };
            // Both firmware versions must take the value from the table passed in, looked up by
            // the payment code.
            Assert.Equal("PE01EFECTIVO", new Printers.HKA_80.FirmwareVersion01().getPaymentValue("01", payments));
            Assert.Equal("PE01EFECTIVO", new Printers.HKA_80.FirmwareVersion02().getPaymentValue("01", payments));
        }

        [Theory]
        [InlineData("hka_80")]
        [InlineData("pp9_plus")]
        public void DocumentIsPrintedAndStored(string model)
        {
            // Without this setup the job would be refused before any command is sent.
            Service.Setup(model, "DOC-" + model, "V01");
            JObject document = Document(model, "DOC-" + model, "invoice");
            string uuid = (string)document["invoice"]["document_uuid"];
            JObject reply = null;
            List<string> journal = Service.Journal(TFHKA, () => reply = Service.Post("fiscal_printer_document", document));

            Assert.Matches("^[0-9]{8}$", (string)reply["document_no"]);
            Assert.Matches("^[0-9]{4}$", (string)reply["closing_no"]);
            // printer_no is the stub's own serial, not the DOC- name the printer was set up under.
            Assert.Equal("ZPA0000001", (string)reply["printer_no"]);
            Assert.Matches("^[0-9]{4}-[0-9]{2}-[0-9]{2} [0-9]{2}:[0-9]{2}:[0-9]{2}$", (string)reply["print_date"]);
            // Header texts are upper-cased and split at 40 characters, with "- " before the rest.
            // Each payment is "2", a two-digit code and the amount with two decimals, and the
            // 14.94 in dollars goes before the 20.00 in bolivars.
            Assert.Equal(new[]
            {
                "iR*J-12345678", "iS*CLIENTE UNO", "i01DIRECCION: MIRANDA - CARACAS", "i02- CALLE 1",
                "!000000000000125000000000000002000|P1||UNO|", "p-2000", "\"000000000000055000000000000001000|P2||DOS|",
                "i01TERMINAL: CAJA1", "i02ENTREGAR EN LA PUERTA TRASERA DEL EDIFIC", "i03- IO AZUL", "3", "w",
                "21600000000000001494", "20100000000000002000"
            }, journal);

            // Both lines, both tax rows and both payments must be stored for the uuid, with the
            // response marked N.
            Assert.Equal(new object[] { 2L, 2L, 2L, "N" }, Service.Query(
                "SELECT (SELECT COUNT(*) FROM InvoiceLine l WHERE l.invoice_id = i.invoice_id), (SELECT COUNT(*) FROM InvoiceTax t WHERE t.invoice_id = i.invoice_id),"
                + " (SELECT COUNT(*) FROM InvoicePayment p WHERE p.invoice_id = i.invoice_id), r.is_error"
                + " FROM Invoice i JOIN PrinterResponse r ON r.invoice_id = i.invoice_id WHERE i.document_uuid = $uuid", uuid).Single());
        }

        [Theory]
        [InlineData("hka_80")]
        [InlineData("pp9_plus")]
        public void ADocumentPrintsOnceUnlessForced(string model)
        {
            Service.Setup(model, "TWICE-" + model, "V01");
            JObject document = Document(model, "TWICE-" + model, "credit_memo");
            int first = int.Parse((string)Service.Post("fiscal_printer_document", document)["document_no"]);

            // A second post of the same uuid must be refused without any command reaching the
            // printer.
            Assert.Empty(Service.Journal(TFHKA, () =>
                Assert.Equal("Document " + document["invoice"]["document_uuid"] + " already printed", (string)Service.Post("fiscal_printer_document", document)["error"])));

            document["invoice"]["force_printing"] = true;
            // force_printing lifts the refusal, and the new number is the first plus one in eight
            // digits, for example 5 becomes 00000006.
            Assert.Equal((first + 1).ToString("00000000"), (string)Service.Post("fiscal_printer_document", document)["document_no"]);
        }

        [Theory]
        [InlineData("hka_80")]
        [InlineData("pp9_plus")]
        public void APrinterNeverSetUpIsRefused(string model)
        {
            JObject document = Document(model, "NEVER-" + model, "invoice");
            // No setup here, so the job is refused before any command is sent.
            Assert.Empty(Service.Journal(TFHKA, () =>
                Assert.Equal("Unknow printer \"NEVER-" + model + "\", please setup this using firmware setup", (string)Service.Post("fiscal_printer_document", document)["error"])));
            // The invoice and a response marked Y are still stored under the refused job's uuid.
            Assert.Equal("Y", Service.Query("SELECT r.is_error FROM Invoice i JOIN PrinterResponse r ON r.invoice_id = i.invoice_id WHERE i.document_uuid = $uuid",
                (string)document["invoice"]["document_uuid"]).Single()[0]);
        }

        [Theory]
        [InlineData("hka_80")]
        [InlineData("pp9_plus")]
        public void ReportsSendTheirCommandAndAnswerTheCounters(string model)
        {
            Service.Setup(model, "REP-" + model, "V01");
            Func<object, JObject> report = values =>
            {
                JObject body = JObject.FromObject(values);
                body["printer_name"] = "REP-" + model;
                body["printer_model"] = model;
                return Service.Post("fiscal_printer_report", body);
            };
            // The X report's reply gives the closing number that the Z report is compared against.
            JObject before = report(new { document_type = "x_report" });
            JObject after = null;
            // A Z report sends I0Z and then S1 to read the counters back, and the closing number
            // must rise by exactly one.
            Assert.Equal(new[] { "I0Z", "S1" }, Service.Journal(TFHKA, () => after = report(new { document_type = "z_report" })));
            Assert.Equal(int.Parse((string)before["last_closing_no"]) + 1, int.Parse((string)after["last_closing_no"]));
            foreach (string counter in new[] { "last_invoice_no", "last_credit_memo_no", "last_debit_memo_no", "last_non_fiscal_no" })
            {
                Assert.Matches("^[0-9]{8}$", (string)after[counter]);
            }

            // Range reports send one command with each bound in seven digits: 12 and 150 give
            // RX0000012 then 0000150, and 1 and 3 give RF0000001 then 0000003. The tax-id report
            // sends RK followed by the id unchanged, and S1 follows each.
            var commands = new Dictionary<string, object>
            {
                ["Rz00112260031226"] = new { document_type = "z_report_date_range", z_report_date_from = "2026-12-01", z_report_date_to = "2026-12-03" },
                ["RX00000120000150"] = new { document_type = "x_report_number_range", x_report_number_from = 12, x_report_number_to = 150 },
                ["RF00000010000003"] = new { document_type = "reprint_invoice_report_number_range", reprint_invoice_report_number_from = 1, reprint_invoice_report_number_to = 3 },
                ["RKJ-12345678"] = new { document_type = "report_reprint_document_by_taxid", report_reprint_document_taxid = "J-12345678" }
            };
            foreach (var command in commands)
            {
                Assert.Equal(new[] { command.Key, "S1" }, Service.Journal(TFHKA, () => report(command.Value)));
            }
        }

        [Theory]
        [InlineData("hka_80")]
        [InlineData("pp9_plus")]
        public void AV02PrinterPaysForeignCurrencyWithTheFbttCodesAndCloses(string model)
        {
            Service.Setup(model, "FBTT-" + model, "V02");
            List<string> journal = Service.Journal(TFHKA, () => Service.Post("fiscal_printer_document", Document(model, "FBTT-" + model, "invoice")));
            // On V02 the dollars use code 22 instead of 16, and a third payment of 0.45 with code
            // 10 follows the bolivars. The command 199 ends the document, and only these last four
            // commands are checked.
            Assert.Equal(new[] { "22200000000000001494", "20100000000000002000", "21000000000000000045", "199" }, journal.Skip(journal.Count - 4));
        }
    }
}
