/*
 * Prints documents over HTTP on both TfhkaNet models and checks the raw commands the stub printer
 * journals. The tests cover the item prefix chosen for each tax rate and document type, the
 * fixed-width amounts, and the footer's cap of nine lines. One test calls the padding helper
 * directly.
 */
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using System.Linq;
using Xunit;

namespace LocalPrinting.Tests
{
    /// <summary>
    /// How HKA_80 and PP9_Plus write a document's lines and texts as printer commands.
    /// </summary>
    public class CommandTests
    {
        /// <summary>
        /// Sets the printer up first so the job is not refused, then swaps in the given lines and
        /// note. Returns only the commands journaled while the post runs, and fails if the reply
        /// carries an error.
        /// </summary>
        private static List<string> Print(string model, string type, object lines, string note = null)
        {
            Service.Setup(model, "CMD-" + model, "V01");
            JObject document = FiscalJobsTests.Document(model, "CMD-" + model, type);
            document["lines"] = JArray.FromObject(lines);
            document["invoice"]["document_note"] = note;
            return Service.Journal("tfhka.txt", () => Assert.Null(Service.Post("fiscal_printer_document", document)["error"]));
        }

        [Theory]
        [InlineData("hka_80")]
        [InlineData("pp9_plus")]
        public void EachTaxRateHasItsPrefixPerDocumentType(string model)
        {
            object lines = new[] { 0.0, 8.0, 16.0, 22.0 }.Select(rate => new { product_value = "P", product_name = "N", product_price = 1.0, quantity = 1.0, tax_rate = rate });
            // Keyed in the order of the rates 0, 8, 16, 22 above. Invoices use a space, a double
            // quote, '!' and '#'. The notes use their letter plus 0, 2, 1, 3, so 8% takes digit 2
            // and 16% takes digit 1.
            var prefixes = new Dictionary<string, string[]>
            {
                ["invoice"] = new[] { " ", "\"", "!", "#" },
                ["credit_memo"] = new[] { "d0", "d2", "d1", "d3" },
                ["debit_memo"] = new[] { "`0", "`2", "`1", "`3" }
            };
            foreach (var type in prefixes)
            {
                // Only item commands end in |P||N|, so the filter keeps the items, in line order,
                // and drops everything else.
                Assert.Equal(type.Value.Select(prefix => prefix + "000000000000010000000000000001000|P||N|"), Print(model, type.Key, lines).Where(command => command.EndsWith("|P||N|")));
            }
        }

        [Theory]
        [InlineData("hka_80")]
        [InlineData("pp9_plus")]
        public void AmountsAndQuantitiesAreWrittenInFixedWidthDigits(string model)
        {
            List<string> journal = Print(model, "invoice", new object[]
            {
                new { product_value = "P", product_name = "N", product_price = 1200.0, product_price_list = 1234.5, discount = 0.5, quantity = 0.25, tax_rate = 16.0 },
                new { product_value = "R", product_name = "Return", product_price = -1.5, product_price_list = 0.0, discount = 0.0, quantity = 3.0, tax_rate = 16.0 }
            });
            // The item must carry the list price 1234.5 rather than the price 1200, followed by
            // the discount 0.5 as p-0050, four digits with two decimals.
            Assert.Equal(new[] { "!000000000012345000000000000000250|P||N|", "p-0050" }, journal.Skip(journal.IndexOf("!000000000012345000000000000000250|P||N|")).Take(2));
            // The negative line's total, 1.5 × 3 = 4.50, is expected as q+...450 directly after
            // the first "3".
            Assert.Equal("q+0000000000000450", journal[journal.IndexOf("3") + 1]);
        }

        [Fact]
        public void PaddingGoesOnTheAskedSide()
        {
            // true pads on the left and false on the right, up to the given width.
            Assert.Equal("00012", Utils.PrinterUtils.AddPadding("12", 5, "0", true));
            Assert.Equal("12000", Utils.PrinterUtils.AddPadding("12", 5, "0", false));
        }

        [Theory]
        [InlineData("hka_80")]
        [InlineData("pp9_plus")]
        public void TheFooterStopsAtNineLines(string model)
        {
            // 400 characters would fill ten note lines at the 40 per line seen in
            // DocumentIsPrintedAndStored.
            List<string> journal = Print(model, "invoice", FiscalJobsTests.Document(model, "", "invoice")["lines"], new string('x', 400));
            // The footer runs from after the last item, which ends with the sample line DOS, up to
            // the "3"; it must stop at i09.
            List<string> footer = journal.Skip(journal.FindLastIndex(command => command.EndsWith("||DOS|")) + 1).TakeWhile(command => command != "3").ToList();
            Assert.Equal(Enumerable.Range(1, 9).Select(line => "i0" + line), footer.Select(command => command.Substring(0, 3)));
        }
    }
}
